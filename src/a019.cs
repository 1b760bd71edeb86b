/*
 * When Escape is released, hides the Target canvas. On a later frame it shows the canvas again
 * once the top screen on the stack is not the one named "BacktomapQuitWarning".
 */
using UnityEngine;
using System.Collections;

public class a019 : MonoBehaviour {
    public Canvas Target;

    void Update () {
        if (Input.GetKeyUp (KeyCode.Escape)) {
            Target.enabled = false;
            StopAllCoroutines ();
            // Stopping earlier checks first keeps a single CheckTop running per key press.
            StartCoroutine (CheckTop ());
        }
    }

    private IEnumerator CheckTop() {
        while (!Target.enabled) {
            // The first check happens a frame after the key press, not in the same frame.
            yield return null;
            ScreenBehaviour top = ScreenStackManager.Instance.GetTopScreen ();
            if (top.gameObject.name != "BacktomapQuitWarning") {
                Target.enabled = true;
            }
        }
    }

    private void OnDisable() {
        StopAllCoroutines ();
    }
}
