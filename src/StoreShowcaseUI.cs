/*
 * Shows one store item with a localized name key, an icon at native size and a quantity; turning
 * it off also clears all three.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreShowcaseUI : MonoBehaviour {
	[SerializeField]
	private LangTextCtrl itemName;
	[SerializeField]
	private Image itemIcon;
	[SerializeField]
	private Text buyNum;

	public void SetShowcase(string name, Sprite icon, int num) {
		itemName.SetKey(name);
		itemIcon.sprite = icon;
		itemIcon.SetNativeSize();
		buyNum.text = num.ToString();
		gameObject.SetActive(true);
	}

	public void SetShowcaseOff() {
		gameObject.SetActive(false);
		itemName.SetKey(string.Empty);
		itemIcon.sprite = null;
		buyNum.text = string.Empty;
	}
}
