/*
 * Base class for store back ends. CreateStore picks a subclass by PlatformType, keeps it in a
 * static field and calls Initial. The base form of Initial parses a JSON asset into a version and
 * two StoreItem lists. Subclasses override the service methods and report outcomes through the
 * events here, via protected helpers. Callers read the parsed data back with GetVersion and
 * GetStoreItems.
 */
using System.Collections.Generic;
using MiniJSON;
using ArabicSupport;
using TouchScript.Gestures;
using TouchScript;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


namespace Quark
{
    public class Store {
        #region Properties

        protected int version;
        /// <summary>
        /// Holds the most recent store from CreateStore; each call replaces it.
        /// </summary>
        protected static Store store;
        /// <summary>
        /// baseItems lists what can be granted; storeItems lists what can be bought, each naming a
        /// base item through its baseid.
        /// </summary>
        protected List<StoreItem> baseItems;
        protected List<StoreItem> storeItems;

        #endregion


        #region Store APIs
        #region Getter

        public int GetVersion()
        {
            return version;
        }

        public List<StoreItem> GetStoreItems()
        {
            return storeItems;
        }

        #endregion

        #region Factory Method for Businesses' items

        public static Store CreateStore(PlatformType type, TextAsset textAsset)
        {
            switch (type)
            {
                case PlatformType.Soomla:
                    store = new QuarkSoomlaStore();
                    break;
                case PlatformType.Reign:
                    store = new QuarkReignStore();
                    break;
            }
            // Any exception from Initial, such as a missing JSON key or a bad number, is
            // discarded, and the store is returned with whatever was set before the failure.
            try
            {
                store.Initial(textAsset);
            }
            catch{}

            return store;
        }
        protected virtual void Initial(TextAsset textAsset)
        {
            // Expects an object with a version, a baseitem array and a storeitem array; a missing
            // key throws KeyNotFoundException, and a non-numeric version makes int.Parse throw.
            Dictionary<string, object> sourceItems = Json.Deserialize(textAsset.ToString()) as Dictionary<string, object>;

            version = int.Parse(sourceItems["version"].ToString());

            baseItems = new List<StoreItem>();
            List<object> sourceList = sourceItems["baseitem"] as List<object>;
            foreach (object item in sourceList)
            {
                Dictionary<string, object> itemValue = item as Dictionary<string, object>;
                StoreItem sItem = new StoreItem();
                sItem.baseid = itemValue["baseid"].ToString();
                sItem.name = itemValue["name"].ToString();
                sItem.description = itemValue["description"].ToString();

                baseItems.Add(sItem);
            }

            storeItems = new List<StoreItem>();
            sourceList = sourceItems["storeitem"] as List<object>;
            foreach (object item in sourceList)
            {
                Dictionary<string, object> itemValue = item as Dictionary<string, object>;
                StoreItem sItem = new StoreItem();

                // Every parsed item starts online; QuarkSoomlaStore's market refresh can later
                // mark it offline.
                sItem.online = true;
                sItem.consumable = bool.Parse(itemValue["consumable"].ToString());
                sItem.amount = int.Parse(itemValue["amount"].ToString());
                sItem.price = double.Parse(itemValue["price"].ToString());
                sItem.storeid = itemValue["storeid"].ToString();
                sItem.baseid = itemValue["baseid"].ToString();
                sItem.name = itemValue["name"].ToString();
                sItem.description = itemValue["description"].ToString();
                // A price of 1.99 gives "US 1.99"; F2 always writes two decimals, so 2 gives "US
                // 2.00".
                sItem.priceStr = "US " + sItem.price.ToString("F2");

                storeItems.Add(sItem);
            }
        }

        #endregion
        #region Interface

        public virtual void StartStoreService(bool on)
        {
        }

        public virtual void BuyItem(string storeid, string payload)
        {
        }

        public virtual void RefreshStoreItems()
        {
        }

        public virtual void Restore()
        {
        }

        public void StoreMessage(string msg)
        {
        }

        #endregion
        #region Event Manager

        /// <summary>
        /// Each event is raised by the lower-case helper of the same name, which does nothing when
        /// no handler is attached.
        /// </summary>
        public event StringHandler OnStoreError;
        public event PurchaseStateHandler OnPurchaseStarted;
        public event PurchaseStateHandler OnPurchaseCancelled;
        public event PurchaseFinishHandler OnPurchaseFinished;
        public event StringHandler OnRestoreFinished;
        public event RefreshStoreItemFinishHandler OnRefreshStoreItemFinished;
        protected void onStoreError(string errorMsg)
        {
            if (OnStoreError != null)
            {
                OnStoreError(errorMsg);
            }
        }
        protected void onPurchaseStarted()
        {
            if (OnPurchaseStarted != null)
            {
                OnPurchaseStarted();
            }
        }
        protected void onPurchaseCancelled()
        {
            if (OnPurchaseCancelled != null)
            {
                OnPurchaseCancelled();
            }
        }
        protected void onPurchaseFinished(string itemid, int amount, string payload)
        {
            if (OnPurchaseFinished != null)
            {
                OnPurchaseFinished(itemid, amount, payload);
            }
        }
        protected void onRestoreFinished(string itemid)
        {
            if (OnRestoreFinished != null)
            {
                OnRestoreFinished(itemid);
            }
        }
        protected void onRefreshStoreItemFinished()
        {
            if (OnRefreshStoreItemFinished != null)
            {
                OnRefreshStoreItemFinished();
            }
        }

        #endregion
        #endregion
    }
}
