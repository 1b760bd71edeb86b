/*
 * Shares a screenshot. Without storage write permission it opens the permission dialog instead.
 * Otherwise it shrinks the listed objects, optionally hides the banner, captures the rendered
 * screen, passes it to the share utility, then restores everything.
 */
using System.Collections;
using UnityEngine;

public class ShareButton : MonoBehaviour {
	public string caption;
	public string message;
	public GameObject[] objectsToHide;
	public bool hideBanner;
	public void Share() {
		if(!PermissionsManager.IsPermissionGranted(
			AN_ManifestPermission.WRITE_EXTERNAL_STORAGE)) {
			OptionUI.Instance.OpenPermissionDialog();
			return;
		}
		StartCoroutine(DoShare());
	}

	private IEnumerator DoShare() {
		foreach(var obj in objectsToHide) {
			obj.transform.localScale = Vector3.zero;
		}
		if(hideBanner) {
			Base.Instance.GetComponent<AdManager>().HideBanner();
		}
		Texture2D tex = new Texture2D(Screen.width, Screen.height);
		// ReadPixels must run after the frame is rendered so that the shrunk objects are absent
		// from the capture.
		yield return new WaitForEndOfFrame();
		tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		tex.Apply();
		UM_ShareUtility.ShareMedia(caption, message, tex);
		Destroy(tex);

		foreach(var obj in objectsToHide) {
			obj.transform.localScale = Vector3.one;
		}
		if(hideBanner) {
			Base.Instance.GetComponent<AdManager>().ShowBanner();
		}
	}
}
