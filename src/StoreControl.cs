/*
 * Drives in-app purchases through a Quark store on the Soomla platform, along with the dialogs
 * around them. Start creates the store, hooks its events, and makes opening either pack dialog
 * start the store service and closing it stop the service. OpenPackDialog or OpenMultiPackDialog
 * fills showcases from Iaps data and records the open dialog in dialogType. Buy passes the store
 * id as both id and payload, and OnPurchaseFinished uses the payload to find the item, grant its
 * contents through AddStuff, close the open dialog and show success. The dialogs refuse to open
 * until StoreActive is set by a finished item refresh.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Soomla;
using Soomla.Store;

public class StoreControl : MonoBehaviour {
    /// <summary>
    /// PlayerData key for the once-only packs bought so far, kept as one semicolon-separated
    /// string.
    /// </summary>
    public static string OnceOnlyPackBuyListKey = "pack.onceonly";

    private Quark.Store qstore;

    /// <summary>
    /// Set in Awake. The object survives scene loads.
    /// </summary>
    public static StoreControl Instance { get; private set; }
    public bool StoreActive { get; private set; }

    [ReadOnly, SerializeField]
    private StoreDialogType dialogType;

    [Header("Buy Pack Dialog"),
    SerializeField]
    DialogController packDialog;

    [SerializeField]
    LangTextCtrl packTitleText;

    [SerializeField]
    Text packPriceText;

    [SerializeField]
    Transform packShowcaseRoot;

    [SerializeField]
    GameObject packShowcaseModel;

    [Header("Buy Multi-Pack Dialog")]
    [SerializeField]
    DialogController multiPackDialog;

    [SerializeField]
    LangTextCtrl multiPackTitleText;

    [SerializeField]
    Transform multiPackShowcaseRoot;

    [SerializeField]
    GameObject multiPackShowcaseModel;

    [Header("Other Panels")]
    [SerializeField]
    DialogController processingPanel;

    [SerializeField]
    DialogController purchaseSucceedPanel;

    [SerializeField]
    DialogController purchaseErrorPanel;

    public DialogController NoHeartDialog;

    /// <summary>
    /// Name and sprite pairs filled in the editor and copied into IconDict in Start. If a name
    /// repeats, the later sprite wins.
    /// </summary>
    public List<StringSprite> IconList = new List<StringSprite>();

    public Dictionary<string, Sprite> IconDict = new Dictionary<string, Sprite>();

    [Header("Events")]
    public UnityEvent PurchaseFinished = new UnityEvent();
    public UnityEvent BuyPanelStart = new UnityEvent();
    public UnityEvent BuyPanelEnd = new UnityEvent();

    [ReadOnly, SerializeField, Header("")]
    private IapItem targetIapItem;

    [Serializable]
    public class StringSprite {
        public string Name;

        public Sprite Img;
    }

    private enum StoreDialogType {
        NoDialog,
        SinglePackDialog,
        MultiPackDialog,
    }

    private void Awake() {
        DontDestroyOnLoad(gameObject);

        Instance = this;
    }

    private void Start() {
        StoreActive = false;

        qstore = Quark.Store.CreateStore(Quark.PlatformType.Soomla, null);
        qstore.OnStoreError += OnStoreError;
        qstore.OnPurchaseStarted += OnPurchaseStarted;
        qstore.OnPurchaseCancelled += OnPurchaseCancelled;
        qstore.OnPurchaseFinished += OnPurchaseFinished;
        qstore.OnRefreshStoreItemFinished += OnRefreshStoreItemFinished;

        packDialog.OnDialogStart.AddListener(() => {
            qstore.StartStoreService(true);

            BuyPanelStart.Invoke();
        });
        packDialog.OnDialogEnd.AddListener(() => {
            qstore.StartStoreService(false);

            BuyPanelEnd.Invoke();
        });

        multiPackDialog.OnDialogStart.AddListener(() => {
            qstore.StartStoreService(true);

            BuyPanelStart.Invoke();
        });
        multiPackDialog.OnDialogEnd.AddListener(() => {
            qstore.StartStoreService(false);

            BuyPanelEnd.Invoke();
        });

        foreach (var stringSprite in IconList) {
            IconDict[stringSprite.Name] = stringSprite.Img;
        }
    }

    public void OnStoreError(string errorMsg) {
        ScreenStackManager.SetEnableEscapeKey(true);

        processingPanel.Close();
        purchaseErrorPanel.Open();
    }

    public void OnPurchaseStarted() {
        // Escape stays off while the processing panel is up. Error, cancel and finish each turn it
        // back on and close the panel.
        ScreenStackManager.SetEnableEscapeKey(false);

        processingPanel.Open();
    }

    public void OnPurchaseCancelled() {
        ScreenStackManager.SetEnableEscapeKey(true);

        processingPanel.Close();
    }

    /// <summary>
    /// Grants a given amount of one base item. Hearts go through the heart manager, and the rest
    /// are added to PlayerData counters that default to 0 and are saved at once. An unknown id
    /// changes nothing and returns false.
    /// </summary>
    public static bool AddStuff(string id, int amount) {
        bool ret = true;
        PlayerData playerData = Base.Instance.PlayerData;

        switch (id) {
            case "heart":
                Base.Instance.HeartMgr.AddHeart(amount);
            break;

            case "shuffle":
                playerData.SetInt(GameToolType.Shuffle.ToString(), playerData.GetInt(GameToolType.Shuffle.ToString(), 0) + amount);
                playerData.Save();
            break;

            case "hammer":
                playerData.SetInt(GameToolType.Hammer.ToString(), playerData.GetInt(GameToolType.Hammer.ToString(), 0) + amount);
                playerData.Save();
            break;

            case "boost":
                playerData.SetInt("Boost", playerData.GetInt("Boost", 0) + amount);
                playerData.Save();
            break;

            case "continue":
                playerData.SetInt("Continue", playerData.GetInt("Continue", 0) + amount);
                playerData.Save();
            break;

            default:
                ret = false;
            break;
        }

        return ret;
    }

    public void OnPurchaseFinished(string itemid, int amount, string payload) {
        // payload is the store id that Buy passed, so it indexes Iaps.IapItems directly.
        var iapItem = Iaps.IapItems[payload];
        // LimitType 1 marks a once-only pack, and its id is added to the stored list before the
        // contents are granted.
        if (iapItem.LimitType == 1) {
          SyncOnceOnly(payload);
        }
        foreach (var content in iapItem.Contents) {
            // A content id that AddStuff does not know is only logged. The other contents are
            // still granted.
            bool succeed = AddStuff(content.Baseid, content.Amount);
            if (!succeed) {
                Debug.LogWarning("OnPurchaseFinished No Case! " + itemid + ": " + amount.ToString() + ". " + payload);
            }
        }

        ScreenStackManager.SetEnableEscapeKey(true);

        processingPanel.Close();

        // dialogType is NoDialog when Buy was called without an open dialog or the last open
        // attempt failed, and then no dialog is closed.
        switch (dialogType) {
            case StoreDialogType.NoDialog:
            default: {}
            break;

            case StoreDialogType.SinglePackDialog: {
                packDialog.Close();
            }
            break;

            case StoreDialogType.MultiPackDialog: {
                multiPackDialog.Close();
            }
            break;
        }

        PurchaseFinished.Invoke();

        purchaseSucceedPanel.Open();
    }

    public void OnRefreshStoreItemFinished() {
        // Only this sets StoreActive, so the dialogs stay closed until the first refresh finishes.
        StoreActive = true;
    }

    public void RefreshStoreItems() {
        qstore.RefreshStoreItems();
    }

    public void OnBuyClick() {
        Buy(targetIapItem.Storeid);
    }

    public void Buy(string storeid) {
        if (!Base.Instance.Settings.EnableIAP) {
            Debug.LogWarning("Disable IAP!");
            return;
        }

        // The store id doubles as the payload that OnPurchaseFinished reads back.
        qstore.BuyItem(storeid, storeid);
    }

    public void OpenPackDialog(string storeid) {
        if (!Base.Instance.Settings.EnableIAP) {
            Debug.LogWarning("Disable IAP!");
            return;
        }

        dialogType = StoreDialogType.NoDialog;

        targetIapItem = null;
        // The pack needs both a config entry in Iaps and an online store item. If either is
        // missing, the error panel opens instead.
        if (StoreActive && Iaps.IapItems.TryGetValue(storeid, out targetIapItem)) {
            var storeItem = GetStoreItem(storeid);
            if (storeItem != null && storeItem.online) {
                packTitleText.SetKey(targetIapItem.Name);
                packPriceText.text = storeItem.priceStr;

                // The true argument includes inactive children, so showcases switched off earlier
                // are reused. For example, 2 existing showcases and 3 contents instantiate one
                // more, which stays under the root for later calls. With 4 existing and 3
                // contents, the fourth is switched off.
                var showcaseUis = packShowcaseRoot.GetComponentsInChildren<StoreShowcaseUI>(true);
                int i = 0;
                for (; i < targetIapItem.Contents.Count; i++) {
                    StoreShowcaseUI showcase;
                    if (i < showcaseUis.Length) {
                        showcase = showcaseUis[i];
                    } else {
                        var iconRect = UnityEngine.Object.Instantiate(packShowcaseModel).GetComponent<RectTransform>();
                        iconRect.SetParent(packShowcaseRoot);
                        iconRect.SetDefaultScale();

                        showcase = iconRect.GetComponent<StoreShowcaseUI>();
                    }

                    var iapBaseItem = GetIapBaseItem(targetIapItem.Contents[i].Baseid);
                    if (iapBaseItem != null) {
                        // A content whose base id is missing from Iaps hides its showcase but
                        // keeps its slot.
                        showcase.SetShowcase(iapBaseItem.Name, GetIcon(iapBaseItem.Baseid), targetIapItem.Contents[i].Amount);
                    } else {
                        showcase.SetShowcaseOff();
                    }
                }
                for (; i < showcaseUis.Length; i++) {
                    showcaseUis[i].SetShowcaseOff();
                }

                dialogType = StoreDialogType.SinglePackDialog;
                packDialog.Open();
            } else {
                Debug.LogWarning("storeitem == null. storeid: " + storeid);

                purchaseErrorPanel.Open();
            }
        }
        else {
            Debug.LogWarning("StoreActive: " + StoreActive + " or targetIapItem == null");

            purchaseErrorPanel.Open();
        }
    }

    public void OpenMultiPackDialog(string storeidPrefix) {
        if (!Base.Instance.Settings.EnableIAP) {
            Debug.LogWarning("Disable IAP!");
            return;
        }

        dialogType = StoreDialogType.NoDialog;

        targetIapItem = null;
        if (StoreActive) {
            var iapItems = new List<IapItem>();
            // Collects prefix1, prefix2 and so on, stopping at the first gap. For example, with
            // pack1, pack2 and pack4 defined, the prefix "pack" yields two items.
            int i = 1;
            while (true) {
                IapItem iapItem;
                if (Iaps.IapItems.TryGetValue(storeidPrefix + i, out iapItem)) {
                    iapItems.Add(iapItem);
                } else {
                    break;
                }

                i++;
            }

            if (iapItems.Count > 0) {
                // The dialog title comes from the first pack.
                multiPackTitleText.SetKey(iapItems[0].Name);

                var showcaseUis = multiPackShowcaseRoot.GetComponentsInChildren<StoreShowcase2UI>(true);
                int j = 0;
                for (; j < iapItems.Count; j++) {
                    StoreShowcase2UI showcase;
                    if (j < showcaseUis.Length) {
                        showcase = showcaseUis[j];
                    } else {
                        var iconRect = UnityEngine.Object.Instantiate(multiPackShowcaseModel).GetComponent<RectTransform>();
                        iconRect.SetParent(multiPackShowcaseRoot);
                        iconRect.SetDefaultScale();

                        showcase = iconRect.GetComponent<StoreShowcase2UI>();
                    }

                    var storeItem = GetStoreItem(iapItems[j].Storeid);
                    if (storeItem != null && storeItem.online) {
                        // The flag is true for every pack except the last. The controller itself
                        // is also handed to the showcase.
                        showcase.SetShowcase(GetIcon(storeItem.baseid), storeItem.amount, storeItem.priceStr, storeItem.storeid, j < iapItems.Count - 1, this);
                    } else {
                        showcase.SetShowcaseOff();
                    }
                }
                for (; j < showcaseUis.Length; j++) {
                    showcaseUis[j].SetShowcaseOff();
                }

                dialogType = StoreDialogType.MultiPackDialog;
                multiPackDialog.Open();
            } else {
                Debug.LogWarning("no valid pack. storeidPrefix: " + storeidPrefix);

                purchaseErrorPanel.Open();
            }
        }
        else {
            Debug.LogWarning("StoreActive: false");

            purchaseErrorPanel.Open();
        }
    }

    private IapBaseItem GetIapBaseItem(string baseid) {
        IapBaseItem iapBaseItem;
        if (Iaps.IapBaseItems.TryGetValue(baseid, out iapBaseItem)) {
            return iapBaseItem;
        }
        return null;
    }

    public Quark.StoreItem GetStoreItem(string storeid) {
        // A linear search over the store's current items. It returns null when no item has this
        // id.
        var storeitems = qstore.GetStoreItems();
        for (int i = 0; i < storeitems.Count; i++) {
            if (storeitems[i].storeid == storeid) {
                return storeitems[i];
            }
        }
        return null;
    }

    private Sprite GetIcon(string baseid) {
        Sprite ret = null;
        // TryGetValue leaves null when the id has no icon.
        IconDict.TryGetValue(baseid, out ret);
        return ret;
    }

    public void SyncOnceOnly(string syncString) {
      var playerData = Base.Instance.PlayerData;
      // Both lists are split on ';' with empty entries dropped, so a missing key gives an empty
      // set. The union removes duplicates: stored "a;b" plus "b;c" saves a, b and c, in the set's
      // order rather than the original one.
      var storedIds = new HashSet<string>(playerData.GetString(StoreControl.OnceOnlyPackBuyListKey, string.Empty).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
      var syncIds = new HashSet<string>(syncString.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
      storedIds.UnionWith (syncIds);
      playerData.SetString(StoreControl.OnceOnlyPackBuyListKey, Common.StringJoin(";", new List<string>(storedIds)));
      playerData.Save();
    }
}
