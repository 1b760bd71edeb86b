/*
 * Connects the game's store to the Soomla store library. Initial loads item lists either from a
 * JSON asset or from the Iaps tables, subscribes to the library's store events and registers the
 * items. Later, a market refresh rewrites prices and availability and registers the items again.
 * Purchase events are turned into the base Store events and tracker logs. The inherited lists
 * baseItems and storeItems are shared state that both loading and refresh modify.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using ArabicSupport;
using TouchScript.Gestures;
using TouchScript;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Soomla.Store;

namespace Quark
{
    public class QuarkSoomlaStore : Store
    {
        #region Properties

        private IAPItemAsset itemAsset;

        #endregion


        public QuarkSoomlaStore()
        {
        }

        protected override void Initial(TextAsset textAsset)
        {
            // Unity's null check also treats a destroyed asset as null.
            if(textAsset != null)
            {
                base.Initial(textAsset);
            }
            else
            {
                // Without an asset, the tables filled by Iaps.Read are used, so Read must run
                // first; Iaps.Version has to be an integer string or int.Parse throws.
                this.version = int.Parse(Iaps.Version);

                this.baseItems = new List<StoreItem>();
                foreach (IapBaseItem sourceItem in Iaps.IapBaseItems.Values) {
                    StoreItem sItem = new StoreItem();
                    sItem.baseid = sourceItem.Baseid;
                    sItem.name = sourceItem.Name;
                    sItem.description = sourceItem.Description;

                    this.baseItems.Add(sItem);
                }

                this.storeItems = new List<StoreItem>();
                foreach (IapItem sourceItem in Iaps.IapItems.Values) {
                    StoreItem sItem = new StoreItem();

                    sItem.online = true;
                    sItem.consumable = true;
                    // A store id with exactly one content is a pack of that currency, so one
                    // content of 100 with baseid gem gives amount 100; with no contents or with
                    // several it becomes one unit of Iaps.ComboPack.
                    if(sourceItem.Contents.Count == 1) {
                        sItem.baseid = sourceItem.Contents[0].Baseid;
                        sItem.amount = sourceItem.Contents[0].Amount;
                    }
                    else {
                        sItem.baseid = Iaps.ComboPack;
                        sItem.amount = 1;
                    }
                    // Price starts at 0 and is formatted with two decimals, until a market refresh
                    // replaces both the price and its text.
                    sItem.price = 0;
                    sItem.storeid = sourceItem.Storeid;
                    sItem.name = sourceItem.Name;
                    sItem.description = sourceItem.Description;
                    sItem.priceStr = "US " + sItem.price.ToString("F2");

                    this.storeItems.Add(sItem);
                }
            }

            // Handlers are attached on every Initial call, before the library is initialized, so
            // events raised during Initialize reach them.
            StoreEvents.OnSoomlaStoreInitialized += OnSoomlaStoreInitialized;
            StoreEvents.OnMarketItemsRefreshFinished += OnMarketItemsRefreshFinished;
            StoreEvents.OnMarketPurchaseStarted += OnMarketPurchaseStarted;
            StoreEvents.OnMarketPurchase += OnMarketPurchase;
            StoreEvents.OnMarketPurchaseCancelled += OnMarketPurchaseCancelled;
            StoreEvents.OnUnexpectedStoreError += OnUnexpectedStoreError;

            itemAsset = new IAPItemAsset(baseItems, storeItems, version);
            SoomlaStore.Initialize(itemAsset);
        }

        #region Store APIs

        public override void StartStoreService(bool on)
        {
            // true starts the library's background service and false stops it.
            if(on == true)
                SoomlaStore.StartIabServiceInBg();
            else
                SoomlaStore.StopIabServiceInBg();
        }

        public override void BuyItem(string storeid, string payload)
        {
            SoomlaStore.BuyMarketItem(storeid, payload);
        }

        public override void RefreshStoreItems()
        {
            SoomlaStore.RefreshMarketItemsDetails();
        }

        private void OnSoomlaStoreInitialized()
        {
        }

        private void OnMarketItemsRefreshFinished(List<MarketItem> items)
        {
            // Market results are keyed by product id, which matches each StoreItem's storeid.
            Dictionary<string, MarketItem> itemDict = new Dictionary<string, MarketItem>();
            foreach (MarketItem item in items) {
                itemDict[item.ProductId] = item;
            }
            foreach (StoreItem item in storeItems) {
                string id = item.storeid;
                // Found items take the market price and its localized price text; items the market
                // did not return are marked offline.
                if (itemDict.ContainsKey(id))
                {
                    item.price = itemDict[id].Price;
                    item.priceStr = itemDict[id].MarketPriceAndCurrency;
                }
                else
                {
                    item.online = false;
                }
            }

            // The rebuilt asset leaves out the offline items, and StoreInfo saves the new set
            // before listeners learn that the refresh finished.
            itemAsset = new IAPItemAsset(baseItems, storeItems, version);
            StoreInfo.SetStoreAssets(itemAsset);
            StoreInfo.Save();

            onRefreshStoreItemFinished();
        }

        private void OnMarketPurchaseStarted(PurchasableVirtualItem pvi) {
            StoreMessage("Purchase started...");
            onPurchaseStarted();

            // pvi is read as a VirtualCurrencyPack to get the currency id for the log.
            VirtualCurrencyPack vcp = pvi as VirtualCurrencyPack;
            Tracker.LogEvent("Buy Button Click",
                new Dictionary<string, string> () { 
                    {"Store", "Soomla"},
                    {"Item", vcp.CurrencyItemId} 
                });
        }

        private void OnMarketPurchase(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra) {
            VirtualCurrencyPack vcp = pvi as VirtualCurrencyPack;
            // Only a currency pack with a positive amount counts as a purchase; anything else gets
            // a message and raises no event.
            if (vcp != null && vcp.CurrencyAmount > 0) {
                StoreMessage("Soomla purchased.");

                // The pack's amount is taken out of the library's inventory, and the same id,
                // amount and payload go to the OnPurchaseFinished subscribers.
                StoreInventory.TakeItem(vcp.CurrencyItemId, vcp.CurrencyAmount);
                onPurchaseFinished(vcp.CurrencyItemId, vcp.CurrencyAmount, payload);

                Tracker.LogEvent("Buy Success",
                    new Dictionary<string, string>() { 
                        {"Store", "Soomla"},
                        {"Item", vcp.CurrencyItemId} 
                    });
            }
            else
                StoreMessage("Something error!");
        }

        private void OnMarketPurchaseCancelled(PurchasableVirtualItem pvi) {
            StoreMessage("Purchase cancelled");
            onPurchaseCancelled();
        }

        private void OnUnexpectedStoreError(int errorCode) {
            StoreMessage("Purchase Error.");
            // The numeric error code reaches OnStoreError as text.
            onStoreError(errorCode.ToString());
        }
        

        #endregion
    }
}
