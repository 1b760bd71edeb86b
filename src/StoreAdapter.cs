/*
 * Lets objects in a scene reach the store control found by the Store tag and re-raises its
 * purchase and buy-panel events as its own UnityEvents. Init looks the control up lazily and is
 * retried by each dialog request, so calls made before the store object exists are silently
 * ignored. Listeners are removed in OnDestroy so the store control stops calling into a destroyed
 * adapter.
 */
using UnityEngine;
using UnityEngine.Events;

public class StoreAdapter : MonoBehaviour {
	StoreControl storeCtrl = null;

	public UnityEvent PurchaseFinished = new UnityEvent();
	public UnityEvent BuyPanelStart = new UnityEvent();
	public UnityEvent BuyPanelEnd = new UnityEvent();

	// Use this for initialization
	void Start () {
		Init();
	}

	void OnDestroy() {
		if (storeCtrl != null) {
			storeCtrl.PurchaseFinished.RemoveListener(OnPurchaseFinished);
			storeCtrl.BuyPanelStart.RemoveListener(OnBuyPanelStart);
			storeCtrl.BuyPanelEnd.RemoveListener(OnBuyPanelEnd);
		}
	}

	/// <summary>
	/// Returns false only when no Store-tagged object exists yet; the listeners are added once, on
	/// the first successful lookup.
	/// </summary>
	bool Init() {
		if (storeCtrl == null) {
			GameObject go = GameObject.FindWithTag("Store");
			if (go != null) {
				storeCtrl = go.GetComponent<StoreControl>();
				storeCtrl.PurchaseFinished.AddListener(OnPurchaseFinished);
				storeCtrl.BuyPanelStart.AddListener(OnBuyPanelStart);
				storeCtrl.BuyPanelEnd.AddListener(OnBuyPanelEnd);
				return true;
			}
		} else {
			return true;
		}
		return false;
	}

	public void OpenPackDialog(string storeid) {
		if (Init()) {
			storeCtrl.OpenPackDialog(storeid);
		}
	}

	public void OpenMultiPackDialog(string storeidPrefix) {
		if (Init()) {
			storeCtrl.OpenMultiPackDialog(storeidPrefix);
		}
	}

	public void OnPurchaseFinished() {
		PurchaseFinished.Invoke();
	}

	public void OnBuyPanelStart() {
		BuyPanelStart.Invoke();
	}

	public void OnBuyPanelEnd() {
		BuyPanelEnd.Invoke();
	}
}
