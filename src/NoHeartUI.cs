/*
 * When the EnableWhite setting is on at start, replaces the buy and cancel buttons with a single
 * OK button.
 */
using UnityEngine;

public class NoHeartUI : MonoBehaviour {
	[SerializeField]
	private GameObject buyButton;
	[SerializeField]
	private GameObject cancelButton;
	[SerializeField]
	private GameObject okButton;

	// Use this for initialization
	void Start () {
		if(Base.Instance.Settings.EnableWhite) {
			buyButton.SetActive(false);
			cancelButton.SetActive(false);
			okButton.SetActive(true);
		}
	}
}
