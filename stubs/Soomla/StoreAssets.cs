// Stand-in for Soomla Store's catalogue types (billing stand-in): the items, their market purchase type and the IStoreAssets a game gives the store.
using System.Globalization;

namespace Soomla.Store
{
    public interface IStoreAssets
    {
        int GetVersion();
        VirtualCurrency[] GetCurrencies();
        VirtualGood[] GetGoods();
        VirtualCurrencyPack[] GetCurrencyPacks();
        VirtualCategory[] GetCategories();
    }

    public abstract class VirtualItem
    {
        internal readonly string ItemId;

        protected VirtualItem(string name, string description, string itemId)
        {
            // The name and description are dropped here, while Soomla's VirtualItem keeps them as
            // its Name and Description.
            ItemId = itemId;
        }
    }

    public class VirtualCurrency : VirtualItem
    {
        public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId)
        {
        }
    }

    public abstract class PurchasableVirtualItem : VirtualItem
    {
        internal readonly PurchaseType PurchaseType;

        protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId)
        {
            PurchaseType = purchaseType;
        }
    }

    public class VirtualCurrencyPack : PurchasableVirtualItem
    {
        public readonly int CurrencyAmount;
        public readonly string CurrencyItemId;

        public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId,
            PurchaseType purchaseType) : base(name, description, itemId, purchaseType)
        {
            CurrencyAmount = currencyAmount;
            CurrencyItemId = currencyItemId;
        }
    }

    public abstract class VirtualGood : PurchasableVirtualItem
    {
        protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
        }
    }

    /// <summary>A good bought once and owned for ever.</summary>
    public class LifetimeVG : VirtualGood
    {
        public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
        }
    }

    public class VirtualCategory
    {
    }

    public abstract class PurchaseType
    {
    }

    /// <summary>Bought with real money on the market, as the product id at the catalogue's price.</summary>
    public class PurchaseWithMarket : PurchaseType
    {
        internal readonly MarketItem MarketItem;

        public PurchaseWithMarket(string productId, double price)
        {
            MarketItem = new MarketItem(productId, price);
        }
    }

    /// <summary>A product as the market lists it.</summary>
    public class MarketItem
    {
        public readonly string ProductId;
        public readonly double Price;
        public readonly string MarketPriceAndCurrency;

        internal MarketItem(string productId, double price)
        {
            ProductId = productId;
            Price = price;
            // Soomla fills MarketPriceAndCurrency with the market's own localized price. This stub
            // always formats the catalogue price in dollars, so 4.5 gives $4.50.
            MarketPriceAndCurrency = "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
        }
    }
}
