/*
 * Animates a loading indicator by appending repeatString every duration seconds, then wrapping
 * back to minCount copies after maxCount steps. With ".", minCount 0 and maxCount 3, the text
 * cycles through ".", "..", "...", "" and repeats.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadingTextUI : MonoBehaviour {
    [SerializeField]
    private Text targetText;
    [SerializeField]
    private int minCount;
    private int nowCount = 0;
    [SerializeField]
    private float duration = 0.3f;
    [SerializeField]
    private string repeatString = ".";
    [SerializeField]
    private int maxCount = 3;

    private System.Text.StringBuilder sb = new System.Text.StringBuilder ();

    void OnEnable() {
        // The count and the built string are kept across disables, so the animation resumes where
        // it stopped.
        StartCoroutine (UpdateUI ());
    }

    private IEnumerator UpdateUI() {
        while (true) {
            if (nowCount >= maxCount) {
                // Clears the builder and rebuilds up to the minimum, so after the first wrap the
                // text never has fewer than minCount copies.
                sb.Remove (0, sb.Length);
                nowCount = 0;
                while (nowCount < minCount) {
                    sb.Append (repeatString);
                    nowCount++;
                }
            } else {
                nowCount++;
                sb.Append (repeatString);
            }
            targetText.text = sb.ToString ();
            yield return StartCoroutine (CoroutineUtil.WaitForRealSeconds (duration));
        }
    }
}
