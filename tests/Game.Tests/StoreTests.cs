/*
 * Tests the store's purchase flow. The pack dialog shows a pack's title and items. An unpaid
 * purchase grants nothing, while a paid one adds hearts and tools and records a once-only pack by
 * its product id. An unknown product opens the error panel. StoreScene builds the store object
 * inactive, wires its serialized fields with Set, and activates it only afterwards. Each purchase
 * meant to succeed is armed first with SoomlaStore.PayNextPurchaseForTests.
 */
using System.Linq;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StoreTests : GameTest
{
    /// <summary>
    /// The product id that the once-only list holds after the starter pack is bought.
    /// </summary>
    const string Starter = "com.brirenix.ralterel.starterpack";
    Text packTitle, multiPackTitle;
    Transform showcases, multiPackShowcases;
    DialogController succeeded, failed;

    /// <summary>Scenes/store: StoreControl tagged "Store", with its dialogs and the pack dialog's title, price and showcases.</summary>
    void StoreScene()
    {
        GameObject root = new GameObject("StoreControl");
        root.tag = "Store";
        root.SetActive(false);
        root.AddComponent<ScreenStackManager>();
        StoreControl store = root.AddComponent<StoreControl>();
        DialogController packDialog = Dialog(root, "packDialog");
        Set(store, "packDialog", packDialog);
        GameObject pack = packDialog.gameObject;
        Set(store, "processingPanel", Dialog(root, "processingPanel"));
        DialogController multiPack = Dialog(root, "multiPackDialog");
        Set(store, "multiPackDialog", multiPack);
        LangTextCtrl multiTitle = Child(multiPack.gameObject, "Title").AddComponent<LangTextCtrl>();
        multiPackTitle = multiTitle.GetComponent<Text>();
        Set(store, "multiPackTitleText", multiTitle);
        Set(store, "multiPackShowcaseRoot", multiPackShowcases = Child(multiPack.gameObject, "Showcases").transform);
        GameObject model2 = Child(root, "Showcase2Model");
        model2.AddComponent<RectTransform>();
        GameScene.Fill(model2.AddComponent<StoreShowcase2UI>());
        Set(store, "multiPackShowcaseModel", model2);
        Set(store, "purchaseSucceedPanel", succeeded = Dialog(root, "succeeded"));
        Set(store, "purchaseErrorPanel", failed = Dialog(root, "failed"));
        LangTextCtrl title = Child(pack, "Title").AddComponent<LangTextCtrl>();
        packTitle = title.GetComponent<Text>();
        Set(store, "packTitleText", title);
        Set(store, "packPriceText", Child(pack, "Price").AddComponent<Text>());
        Set(store, "packShowcaseRoot", showcases = Child(pack, "Showcases").transform);
        // The item template the pack dialog copies for each item; the test reads the copy's Text
        // children as name, then count.
        GameObject model = Child(root, "ShowcaseModel");
        model.AddComponent<RectTransform>();
        StoreShowcaseUI showcase = model.AddComponent<StoreShowcaseUI>();
        Set(showcase, "itemName", Child(model, "Name").AddComponent<LangTextCtrl>());
        Set(showcase, "itemIcon", model.AddComponent<Image>());
        Set(showcase, "buyNum", Child(model, "Num").AddComponent<Text>());
        Set(store, "packShowcaseModel", model);
        // Activating last means the store's start-up code runs only after every field above has
        // been set.
        root.SetActive(true);
    }

    [Fact]
    public void APaidPackGrantsItsContentsAndAOnceOnlyPackIsRecorded()
    {
        Base game = Launch(StoreScene);
        GameObject main = new GameObject("EventPackManager");
        // Kept inactive until its fields are set, for the same reason as the store root.
        main.SetActive(false);
        StoreAdapter adapter = main.AddComponent<StoreAdapter>();
        EventPackManager packs = main.AddComponent<EventPackManager>();
        Set(packs, "storeAdapter", adapter);
        GameObject starterButton = Child(main, "starterPack");
        Set(packs, "starterPack", starterButton);
        foreach (string name in new[] { "eventPack", "DailyBonus", "Xmas16Pack" })
            Set(packs, name, Child(main, name));
        // Refreshing the pack buttons after each purchase is what hides the starter button once it
        // has been bought.
        adapter.PurchaseFinished.AddListener(packs.UpdateUI);
        main.SetActive(true);
        // Two frames let the start-up code run; the starter button shows because it has never been
        // bought.
        PlayerLoop.Run(2);
        Assert.True(starterButton.activeSelf);

        packs.OnBuyStarterPack();
        Assert.Equal("Starter pack", packTitle.text);
        Assert.Equal(3, showcases.childCount);
        // The dialog holds three items, and the first one is 5 hearts.
        Assert.Equal(new[] { "Heart", "5" }, showcases.GetChild(0).GetComponentsInChildren<Text>().Select(t => t.text));

        string shuffle = GameToolType.Shuffle.ToString();
        // Nothing is armed, so hearts stay at 5, no shuffles are given, the once-only list stays
        // empty and no success panel opens.
        StoreControl.Instance.OnBuyClick();
        PlayerLoop.Run(5);
        Assert.Equal(5, HeartManager.HeartCount);
        Assert.Equal(0, game.PlayerData.GetInt(shuffle));
        Assert.Equal("", game.PlayerData.GetString(StoreControl.OnceOnlyPackBuyListKey));
        Assert.False(succeeded.gameObject.activeSelf);

        SoomlaStore.PayNextPurchaseForTests();
        StoreControl.Instance.OnBuyClick();
        PlayerLoop.Run(5);
        // Paid this time: hearts rise from 5 to 10, 3 shuffles and 3 hammers are added, the
        // starter pack is recorded, and the refresh hides its button.
        Assert.Equal(10, HeartManager.HeartCount);
        Assert.Equal(3, game.PlayerData.GetInt(shuffle));
        Assert.Equal(3, game.PlayerData.GetInt(GameToolType.Hammer.ToString()));
        Assert.Equal(Starter, game.PlayerData.GetString(StoreControl.OnceOnlyPackBuyListKey));
        Assert.True(succeeded.gameObject.activeSelf);
        Assert.False(starterButton.activeSelf);

        // The extra-moves pack AddMovesUI sells is not once-only; an unknown product ends in the error panel.
        SoomlaStore.PayNextPurchaseForTests();
        // Buy takes a product id directly, without going through the pack dialog.
        StoreControl.Instance.Buy("com.example.game.continue");
        PlayerLoop.Run(5);
        Assert.Equal(1, game.PlayerData.GetInt("Continue"));
        // Continue is granted once, and the once-only list still holds only the starter pack.
        Assert.Equal(Starter, game.PlayerData.GetString(StoreControl.OnceOnlyPackBuyListKey));
        // An id that matches no product ends in the failure panel.
        StoreControl.Instance.Buy("no.such.pack");
        PlayerLoop.Run(5);
        Assert.True(failed.gameObject.activeSelf);
    }

    [Fact]
    public void TheMultiPackDialogListsTheHeartPacksAndAnUnpaidOneGrantsNothing()
    {
        Launch(StoreScene);
        StoreAdapter adapter = Child(null, "StoreAdapter").AddComponent<StoreAdapter>();
        PlayerLoop.Run(2);
        int hearts = HeartManager.HeartCount;

        // The heart product opens the multi-pack dialog, titled Hearts, with packs of 5, 10 and
        // 20.
        adapter.OpenMultiPackDialog("com.example.game.heart");
        Assert.Equal("Hearts", multiPackTitle.text);
        StoreShowcase2UI[] packs = multiPackShowcases.GetComponentsInChildren<StoreShowcase2UI>();
        Assert.Equal(new[] { "5", "10", "20" }, packs.Select(p => p.transform.Find("buyNum").GetComponent<Text>().text));

        // Buying the middle pack with no payment armed leaves the heart count unchanged and opens
        // no success panel.
        packs[1].Buy();
        PlayerLoop.Run(5);
        Assert.Equal(hearts, HeartManager.HeartCount);
        Assert.False(succeeded.gameObject.activeSelf);
    }
}
