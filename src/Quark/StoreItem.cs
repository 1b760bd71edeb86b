using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;

namespace Quark
{
    ///<summary>
    /// Connect information between iab in server and application.
    ///</summary>
    public class StoreItem{
        /// <summary>
        /// Is this item online
        /// </summary>
        public bool online;
        /// <summary>
        /// Is this item consumable
        /// </summary>
        public bool consumable;
        /// <summary>
        /// How many items will players get
        /// </summary>
        public int amount;
        /// <summary>
        /// Money of the item
        /// </summary>
        public double price; 
        /// <summary>
        /// ID of this item for identify among store system 
        /// </summary>
        public string storeid; 
        /// <summary>
        /// the item player will get after purchase done
        /// </summary>
        public string baseid; 
        /// <summary>
        /// the name of the item on store
        /// </summary>
        public string name; 
        /// <summary>
        /// the description of the item on store
        /// </summary>
        public string description;
        /// <summary>
        /// Display price text: "US" plus two decimals from config, or the market's localized price
        /// after a refresh.
        /// </summary>
        public string priceStr;

        public StoreItem() {
        }
        
        public StoreItem(string itemid, string itempricestr) {
            storeid = itemid;
            priceStr = itempricestr;
        }
    }
}
