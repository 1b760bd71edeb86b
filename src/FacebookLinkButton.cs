/*
 * Shows this button only when settings hold a Facebook link, and opens that link when clicked.
 */
using UnityEngine;

public class FacebookLinkButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
		if (string.IsNullOrEmpty (Base.Instance.Settings.FacebookLink)) {
			gameObject.SetActive (false);
		} else {
			gameObject.SetActive (true);
		}
	}

	public void OpenUrl() {
		Application.OpenURL (Base.Instance.Settings.FacebookLink);
	}
}
