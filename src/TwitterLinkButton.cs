/*
 * Shows the button only when a Twitter link is configured, and opens that link when clicked.
 */
using UnityEngine;

public class TwitterLinkButton : MonoBehaviour {
    private void Start() {
        if (string.IsNullOrEmpty(Base.Instance.Settings.TwitterLink)) {
            gameObject.SetActive(false);
        }
        else {
            gameObject.SetActive(true);
        }
    }

    public void OpenUrl() {
        Application.OpenURL(Base.Instance.Settings.TwitterLink);
    }
}
