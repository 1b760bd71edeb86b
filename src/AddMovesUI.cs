/*
 * Sells extra moves through the store and applies them once a purchase finishes. While enabled it
 * listens to the store's PurchaseFinished event. CheckMoves then spends one saved "Continue"
 * credit to extend the game, and closes the dialog if the game has moves left. UpdatePrice shows
 * the price only for items reported online.
 */
using UnityEngine;
using Quark;
using UnityEngine.UI;

public class AddMovesUI : MonoBehaviour {
    [SerializeField]
    private string storeid;
    [Header("UI")]
    [SerializeField]
    private GameView gameView;
    [SerializeField]
    private DialogController dialog;
    [SerializeField]
    private Text priceText;

    private void OnEnable() {
        StoreControl.Instance.PurchaseFinished.AddListener (CheckMoves);
    }

    private void OnDisable() {
        StoreControl.Instance.PurchaseFinished.RemoveListener (CheckMoves);
    }

    public void UpdatePrice() {
        StoreItem item = StoreControl.Instance.GetStoreItem (storeid);
        if (item != null && item.online) {
			if(priceText != null)
				priceText.text = item.priceStr;
        }
    }

    public void OnBuyClick() {
        StoreControl.Instance.Buy (storeid);
    }

    private void CheckMoves() {
        PlayerData data = Base.Instance.PlayerData;
        // The purchase is read back as a counter in player data, not from the event. Any credit
        // already stored is therefore also spent here, one per call, and the new count is saved at
        // once.
        if (data.GetInt ("Continue", 0) > 0) {
            gameView.ContinueExtend ();
            data.SetInt ("Continue", data.GetInt ("Continue", 0) - 1);
            data.Save ();
        }

        if (gameView.GetStepLeft () > 0) {
            dialog.Close ();
        }
    }
}
