// Stand-in for Soomla Store's StoreEvents (billing stand-in): the store's answers arrive as these events, one per frame, on a hidden "StoreEvents" object as the store's native messages would.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
    public class StoreEvents : MonoBehaviour
    {
        /// <summary>
        /// These are C# events, so other code can only add or remove handlers. Soomla declares them
        /// as assignable static delegate fields that start with an empty handler.
        /// </summary>
        public static event Action OnSoomlaStoreInitialized;
        public static event Action<List<MarketItem>> OnMarketItemsRefreshFinished;
        public static event Action<PurchasableVirtualItem> OnMarketPurchaseStarted;
        public static event Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
        public static event Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;
        public static event Action<int> OnUnexpectedStoreError;

        static readonly Queue<Action> pending = new Queue<Action>();
        static StoreEvents instance;

        void Update()
        {
            if (pending.Count > 0)
                pending.Dequeue()();
        }

        void OnDestroy()
        {
            // The store's answers and listeners die with the app (or with PlayerLoop.Reset).
            if (instance == this)
            {
                pending.Clear();
                OnSoomlaStoreInitialized = null;
                OnMarketItemsRefreshFinished = null;
                OnMarketPurchaseStarted = null;
                OnMarketPurchase = null;
                OnMarketPurchaseCancelled = null;
                OnUnexpectedStoreError = null;
            }
        }

        static void Post(Action answer)
        {
            if (instance == null)
            {
                GameObject go = new GameObject("StoreEvents");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<StoreEvents>();
            }
            pending.Enqueue(answer);
        }

        internal static void PostInitialized()
        {
            Post(() => OnSoomlaStoreInitialized?.Invoke());
        }

        internal static void PostMarketItemsRefreshFinished(Func<List<MarketItem>> list)
        {
            Post(() => OnMarketItemsRefreshFinished?.Invoke(list()));
        }

        internal static void PostMarketPurchaseStarted(PurchasableVirtualItem item)
        {
            Post(() => OnMarketPurchaseStarted?.Invoke(item));
        }

        internal static void PostMarketPurchase(PurchasableVirtualItem item, string payload, Dictionary<string, string> extra)
        {
            Post(() =>
            {
                StoreInventory.Give(item);
                OnMarketPurchase?.Invoke(item, payload, extra);
            });
        }

        internal static void PostMarketPurchaseCancelled(PurchasableVirtualItem item)
        {
            Post(() => OnMarketPurchaseCancelled?.Invoke(item));
        }

        internal static void PostUnexpectedStoreError(int errorCode)
        {
            Post(() => OnUnexpectedStoreError?.Invoke(errorCode));
        }
    }
}
