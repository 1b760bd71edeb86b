/*
 * Exposes a parameterless method that deactivates this GameObject when called.
 */
using UnityEngine;

public class AnimationCommonEvents : MonoBehaviour {

	public void SetActiveFalse(){
		gameObject.SetActive (false);
	}

}
