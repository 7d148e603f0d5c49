// Stand-in for the Soomla Unity3D store (Soomla.Store), the billing service. It holds the
// catalogue that IStoreAssets gives it and a market price string per item. It answers unpaid: a
// market purchase starts and never completes, unless a test calls CompletePurchaseForTest.
using System;
using System.Collections.Generic;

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
        public string Name;
        public string Description;
        public string ItemId;

        protected VirtualItem(string name, string description, string itemId)
        {
            Name = name; Description = description; ItemId = itemId;
        }
    }

    public abstract class PurchasableVirtualItem : VirtualItem
    {
        public PurchaseType PurchaseType;

        protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId)
        {
            PurchaseType = purchaseType;
        }
    }

    public class VirtualCurrency : VirtualItem
    {
        public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId) { }
    }

    public class VirtualCurrencyPack : PurchasableVirtualItem
    {
        public int CurrencyAmount;
        public string CurrencyItemId;

        public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
            CurrencyAmount = currencyAmount; CurrencyItemId = currencyItemId;
        }
    }

    public abstract class VirtualGood : PurchasableVirtualItem
    {
        protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) { }
    }

    public class LifetimeVG : VirtualGood
    {
        public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) { }
    }

    public class VirtualCategory { }

    public abstract class PurchaseType { }

    public class PurchaseWithMarket : PurchaseType
    {
        public MarketItem MarketItem;

        public PurchaseWithMarket(string productId, double price) : this(new MarketItem(productId, MarketItem.Consumable.CONSUMABLE, price)) { }
        public PurchaseWithMarket(MarketItem marketItem) { MarketItem = marketItem; }
    }

    public class MarketItem
    {
        public enum Consumable { NONCONSUMABLE, CONSUMABLE, SUBSCRIPTION }

        public Consumable consumable;
        public double Price;
        /// <summary>The market's price text, filled when the market's item details are refreshed.</summary>
        public string MarketPriceAndCurrency;

        /// <summary>
        /// The product id is dropped here, unlike Soomla's MarketItem, which keeps it as the item's
        /// ProductId.
        /// </summary>
        public MarketItem(string productId, Consumable consumable, double price)
        {
            this.consumable = consumable; Price = price;
        }
    }

    public static class StoreEvents
    {
        public static Action OnSoomlaStoreInitialized;
        public static Action<List<MarketItem>> OnMarketItemsRefreshFinished;
        public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
    }

    public static class StoreInventory
    {
        /// <summary>Starts the market purchase of an item. The stand-in answers unpaid: it never completes by itself.</summary>
        public static void BuyItem(string itemId) { SoomlaStore.BuyMarketItem(itemId); }
    }

    public static class SoomlaStore
    {
        static readonly Dictionary<string, PurchasableVirtualItem> s_items = new Dictionary<string, PurchasableVirtualItem>();
        static readonly List<PurchasableVirtualItem> s_pending = new List<PurchasableVirtualItem>();

        /// <summary>Takes the catalogue, then reports the market's items with their price texts.</summary>
        public static bool Initialize(IStoreAssets storeAssets)
        {
            s_items.Clear();
            s_pending.Clear();
            List<MarketItem> market = new List<MarketItem>();
            foreach (PurchasableVirtualItem item in storeAssets.GetCurrencyPacks()) Add(item, market);
            foreach (PurchasableVirtualItem item in storeAssets.GetGoods()) Add(item, market);
            if (StoreEvents.OnSoomlaStoreInitialized != null) StoreEvents.OnSoomlaStoreInitialized();
            // The market refresh finishes inside Initialize, before it returns, while Soomla's
            // refresh answers later from the billing service.
            if (StoreEvents.OnMarketItemsRefreshFinished != null) StoreEvents.OnMarketItemsRefreshFinished(market);
            return true;
        }

        static void Add(PurchasableVirtualItem item, List<MarketItem> market)
        {
            s_items[item.ItemId] = item;
            PurchaseWithMarket pwm = item.PurchaseType as PurchaseWithMarket;
            if (pwm == null) return;
            // The price text is built from the set price as a dollar sign and two decimals, where
            // Soomla takes the market's own localized text.
            pwm.MarketItem.MarketPriceAndCurrency = "$" + pwm.MarketItem.Price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            market.Add(pwm.MarketItem);
        }

        /// <summary>
        /// Empty in this stub: Soomla's versions start and stop the billing service in the
        /// background, and here there is no service to run.
        /// </summary>
        public static void StartIabServiceInBg() { }
        public static void StopIabServiceInBg() { }

        internal static void BuyMarketItem(string itemId)
        {
            PurchasableVirtualItem item;
            if (!s_items.TryGetValue(itemId, out item)) throw new ArgumentException("unknown item " + itemId);
            s_pending.Add(item);
        }

        /// <summary>For tests only: the market pays the oldest pending purchase.</summary>
        public static void CompletePurchaseForTest()
        {
            PurchasableVirtualItem item = s_pending[0];
            s_pending.RemoveAt(0);
            if (StoreEvents.OnMarketPurchase != null) StoreEvents.OnMarketPurchase(item, "", new Dictionary<string, string>());
        }
    }
}
