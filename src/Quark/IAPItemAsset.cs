/*
 * Converts the game's store item lists into the item definitions that the Soomla store library
 * reads through IStoreAssets. The constructor does all the work: base items become virtual
 * currencies, and each online store item becomes either a currency pack or a lifetime good bought
 * through the market. The getters then return these fixed arrays.
 */
using System.Collections.Generic;
using System.Linq;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;

namespace Quark
{
    public class IAPItemAsset : IStoreAssets {
        #region Properties

        [SerializeField]
        [ReadOnly]
        private int version;
        private VirtualCurrency[] currencies;
        private VirtualCurrencyPack[] currencyPacks;
        private VirtualGood[] goods;

        #endregion


        public IAPItemAsset(List<StoreItem> baseItems, List<StoreItem> storeItems, int iapVersion) {
            version = iapVersion;

            /** 虛擬幣 */
            List<VirtualCurrency> vcs = new List<VirtualCurrency> ();
            // Each base item becomes a currency whose item id is its baseid, the id that currency
            // packs refer to.
            foreach (StoreItem item in baseItems) {
                VirtualCurrency virtualCurrencyItem = new VirtualCurrency (
                    item.name,
                    item.description,
                    item.baseid
                );
                vcs.Add(virtualCurrencyItem);
            }
            currencies = vcs.ToArray ();

            /** 購買項目 */
            List<VirtualCurrencyPack> vcps = new List<VirtualCurrencyPack> ();
            List<VirtualGood> vgs = new List<VirtualGood> ();
            foreach (StoreItem item in storeItems) {
                // Offline items are left out, so rebuilding after a market refresh drops the
                // products the market did not return.
                if(item.online == false) continue;

                // A consumable grants amount units of the currency named by baseid, so amount 100
                // with baseid gem adds 100 gem per purchase, and storeid serves as both item id
                // and market product id. Any other item becomes a lifetime good with no amount.
                if(item.consumable == true)
                    vcps.Add(new VirtualCurrencyPack(
                        item.name,
                        item.description,
                        item.storeid,
                        item.amount,
                        item.baseid,
                        new PurchaseWithMarket(item.storeid, item.price)
                    ));
                else
                    vgs.Add(new LifetimeVG(
                        item.name,
                        item.description,
                        item.storeid,
                        new PurchaseWithMarket(item.storeid, item.price)
                    ));
            };
            currencyPacks = vcps.ToArray ();
            goods = vgs.ToArray ();
        }

        #region IStoreAssets Members

        /**
         * 版本，一個IStoreAssets物件擁有多少版本
         */
        public int GetVersion () {
            return version;
        }

        /**
         * 虛擬幣
         */
        public VirtualCurrency[] GetCurrencies () {
            return currencies;
        }
        
        /**
         * 購買項目
         */
        public VirtualCurrencyPack[] GetCurrencyPacks () {
            return currencyPacks;
        }

        /**
         * 群組，之現金購買，暫不使用
         */
        public VirtualCategory[] GetCategories () {
            // Returns a new empty array on each call, so no categories are defined.
            return new VirtualCategory[]{};
        }

        public VirtualGood[] GetGoods () {
            return goods;
        }

        #endregion
    }
}
