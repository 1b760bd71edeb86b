/*
 * Displays one store offer with its icon, quantity, price and optional divider. It remembers the
 * store id and controller so Buy can forward the purchase. SetShowcaseOff hides it and clears the
 * texts and id.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreShowcase2UI : MonoBehaviour {
	[SerializeField]
	private Image itemIcon;
	[SerializeField]
	private Text buyNum;
	[SerializeField]
	private Text priceText;
	[SerializeField]
	private GameObject divider;
	[ReadOnly]
	[SerializeField]
	private string targetStoreid;

	private StoreControl storeCtrl;

	public void SetShowcase(Sprite icon, int num, string priceStr,
		string storeid, bool hasDivider, StoreControl ctrl) {

		itemIcon.sprite = icon;
		itemIcon.SetNativeSize();
		buyNum.text = num.ToString();
		priceText.text = priceStr;
		targetStoreid = storeid;

		divider.SetActive(hasDivider);
		storeCtrl = ctrl;
		gameObject.SetActive(true);
	}

	public void SetShowcaseOff() {
		gameObject.SetActive(false);
		itemIcon.sprite = null;
		buyNum.text = string.Empty;
		priceText.text = string.Empty;
		targetStoreid = string.Empty;
	}

	public void Buy() {
		// SetShowcase must be called before Buy, since storeCtrl is assigned only there.
		storeCtrl.Buy(targetStoreid);
	}
}
