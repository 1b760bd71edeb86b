using UnityEngine;
using UnityEngine.UI;
using System;

public static class RalterelExtensionMethods {
	/// <summary>
	/// Does nothing when go is null.
	/// </summary>
	public static void SetActiveTrue(this GameObject go) {
		if (go != null) {
			go.SetActive (true);
		}
	}
	public static void SetActiveFalse(this GameObject go) {
		go.SetActive (false);
	}
	public static void SelfDestroy(this GameObject go) {
		// Unity destroys the object at the end of the frame, not immediately.
		UnityEngine.Object.Destroy (go);
	}
	/// <summary>
	/// Puts the scale back to one, as after SetParent under a scaled parent.
	/// </summary>
	public static void SetDefaultScale(this RectTransform rt) {
		rt.localScale = Vector3.one;
	}
}
