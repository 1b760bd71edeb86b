// Stand-in for Soomla Store's SoomlaStore, StoreInfo and StoreInventory (billing stand-in): no market is here, so a purchase starts and is cancelled unpaid; refreshing the market lists the catalogue's items at their prices; only a test's own call to PayNextPurchaseForTests makes one purchase pay.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
    public static class SoomlaStore
    {
        /// <summary>General store error, as Soomla numbers it.</summary>
        const int ErrorGeneral = 0;

        static int paidPurchasesLeft;
        static int orderCount;

        /// <summary>Takes the catalogue; the store then reports itself initialized and, once billing is up, refreshes the market.</summary>
        public static void Initialize(IStoreAssets storeAssets)
        {
            StoreInfo.SetStoreAssets(storeAssets);
            Debug.Log("SoomlaStore: initialized with catalogue version " + storeAssets.GetVersion());
            StoreEvents.PostInitialized();
            RefreshMarketItemsDetails();
        }

        public static void StartIabServiceInBg()
        {
            Debug.Log("SoomlaStore: billing service started");
        }

        public static void StopIabServiceInBg()
        {
            Debug.Log("SoomlaStore: billing service stopped");
        }

        /// <summary>For tests only: the next purchase is paid (one purchase per call). Nothing in the game or the stand-ins calls it.</summary>
        public static void PayNextPurchaseForTests()
        {
            paidPurchasesLeft++;
        }

        /// <summary>Starts a market purchase: started, then cancelled, or paid when a test asked for it.</summary>
        public static void BuyMarketItem(string productId, string payload)
        {
            PurchasableVirtualItem item = StoreInfo.FindByProductId(productId);
            if (item == null)
            {
                Debug.LogError("SoomlaStore: no item with product id " + productId);
                StoreEvents.PostUnexpectedStoreError(ErrorGeneral);
                return;
            }
            StoreEvents.PostMarketPurchaseStarted(item);
            if (paidPurchasesLeft > 0)
            {
                paidPurchasesLeft--;
                orderCount++;
                Debug.Log("SoomlaStore: " + productId + " paid (test)");
                StoreEvents.PostMarketPurchase(item, payload, new Dictionary<string, string> { { "orderId", "TEST." + orderCount } });
            }
            else
            {
                Debug.Log("SoomlaStore: " + productId + " cancelled, no market here");
                StoreEvents.PostMarketPurchaseCancelled(item);
            }
        }

        /// <summary>Lists the catalogue's market items (product id and price) through OnMarketItemsRefreshFinished.</summary>
        public static void RefreshMarketItemsDetails()
        {
            StoreEvents.PostMarketItemsRefreshFinished(StoreInfo.MarketItems);
        }
    }

    public static class StoreInfo
    {
        static IStoreAssets assets;

        public static void SetStoreAssets(IStoreAssets storeAssets)
        {
            assets = storeAssets;
        }

        /// <summary>The store keeps its catalogue on the device; here it stays in memory.</summary>
        public static void Save()
        {
            Debug.Log("StoreInfo: catalogue saved, " + Purchasables().Count + " items on the market");
        }

        internal static List<PurchasableVirtualItem> Purchasables()
        {
            List<PurchasableVirtualItem> items = new List<PurchasableVirtualItem>();
            if (assets != null)
            {
                items.AddRange(assets.GetCurrencyPacks() ?? new VirtualCurrencyPack[0]);
                items.AddRange(assets.GetGoods() ?? new VirtualGood[0]);
            }
            return items;
        }

        internal static PurchasableVirtualItem FindByProductId(string productId)
        {
            foreach (PurchasableVirtualItem item in Purchasables())
            {
                PurchaseWithMarket market = item.PurchaseType as PurchaseWithMarket;
                if (market != null && market.MarketItem.ProductId == productId)
                    return item;
            }
            return null;
        }

        internal static List<MarketItem> MarketItems()
        {
            List<MarketItem> list = new List<MarketItem>();
            foreach (PurchasableVirtualItem item in Purchasables())
            {
                PurchaseWithMarket market = item.PurchaseType as PurchaseWithMarket;
                if (market != null)
                    list.Add(new MarketItem(market.MarketItem.ProductId, market.MarketItem.Price));
            }
            return list;
        }
    }

    public static class StoreInventory
    {
        static readonly Dictionary<string, int> balances = new Dictionary<string, int>();

        /// <summary>A paid purchase gives its item: a pack its currency amount, a good one unit.</summary>
        internal static void Give(PurchasableVirtualItem item)
        {
            VirtualCurrencyPack pack = item as VirtualCurrencyPack;
            string id = pack != null ? pack.CurrencyItemId : item.ItemId;
            balances[id] = Balance(id) + (pack != null ? pack.CurrencyAmount : 1);
        }

        /// <summary>Takes items back; a balance does not go below zero.</summary>
        public static void TakeItem(string itemId, int amount)
        {
            balances[itemId] = Math.Max(0, Balance(itemId) - amount);
            Debug.Log("StoreInventory: took " + amount + " " + itemId + ", balance " + balances[itemId]);
        }

        static int Balance(string itemId)
        {
            int balance;
            return balances.TryGetValue(itemId, out balance) ? balance : 0;
        }
    }
}
