using UnityEngine;
using Soomla.Store;

/// <summary>
/// Soomla store asset list: one rice ball currency, five currency packs and a non-consumable ad
/// removal.
/// </summary>
public class SelsatiaIABAssets : IStoreAssets {

    /// <summary>
    /// IAP marketItem Index string
    /// </summary>
	public static string GlRA_RICEBLL_PACK1_MARKETID = "riceball.package.1";
	public static string GlRA_RICEBLL_PACK2_MARKETID = "riceball.package.2";
	public static string GlRA_RICEBLL_PACK3_MARKETID = "riceball.package.3";
	public static string GlRA_RICEBLL_PACK4_MARKETID = "riceball.package.4";
	public static string GlRA_RICEBLL_PACK5_MARKETID = "riceball.package.5";
    public static string SELSATIA_REMOVEAD_MARKETID = "remove.ad.test";

    /// <summary>
    /// IAB 虛擬貨幣
    /// </summary>
    public static VirtualCurrency RICEBALL = new VirtualCurrency(
        "RiceBall", // Name
        "a RiceBall", // Description
        IAPManager.SELSATIA_RICEBALL_COIN // Item ID
    );

    /// <summary>
    /// IAP Item 飯糰包
    /// </summary>
    public static VirtualCurrencyPack RICEBALL_PACK1 = new VirtualCurrencyPack(
        "1 RiceBall", // Name
        "Test refund of an item", // Description
        IAPManager.SELSATIA_RICEBALL_PACK1, // Item ID
        15, // Number of currencies in the pack
        IAPManager.SELSATIA_RICEBALL_COIN, // The currency associated with this pack
        new PurchaseWithMarket(GlRA_RICEBLL_PACK1_MARKETID, 30)
    );

    /// <summary>
    /// IAP Item 飯糰包
    /// </summary>
    public static VirtualCurrencyPack RICEBALL_PACK2 = new VirtualCurrencyPack(
        "1 RiceBall", // Name
        "Test refund of an item", // Description
        IAPManager.SELSATIA_RICEBALL_PACK2, // Item ID
        85, // Number of currencies in the pack
        IAPManager.SELSATIA_RICEBALL_COIN, // The currency associated with this pack
		new PurchaseWithMarket(GlRA_RICEBLL_PACK2_MARKETID, 30)
    );

    /// <summary>
    /// IAP Item 飯糰包
    /// </summary>
    public static VirtualCurrencyPack RICEBALL_PACK3 = new VirtualCurrencyPack(
        "1 RiceBall", // Name
        "Test refund of an item", // Description
        IAPManager.SELSATIA_RICEBALL_PACK3, // Item ID
        200, // Number of currencies in the pack
        IAPManager.SELSATIA_RICEBALL_COIN, // The currency associated with this pack
		new PurchaseWithMarket(GlRA_RICEBLL_PACK3_MARKETID, 30)
    );

    /// <summary>
    /// IAP Item 飯糰包
    /// </summary>
    public static VirtualCurrencyPack RICEBALL_PACK4 = new VirtualCurrencyPack(
        "1 RiceBall", // Name
        "Test refund of an item", // Description
        IAPManager.SELSATIA_RICEBALL_PACK4, // Item ID
        500, // Number of currencies in the pack
        IAPManager.SELSATIA_RICEBALL_COIN, // The currency associated with this pack
		new PurchaseWithMarket(GlRA_RICEBLL_PACK4_MARKETID, 30)
    );

    /// <summary>
    /// IAP Item 飯糰包
    /// </summary>
    public static VirtualCurrencyPack RICEBALL_PACK5 = new VirtualCurrencyPack(
        "1 RiceBall", // Name
        "Test refund of an item", // Description
        IAPManager.SELSATIA_RICEBALL_PACK5, // Item ID
        1500, // Number of currencies in the pack
        IAPManager.SELSATIA_RICEBALL_COIN, // The currency associated with this pack
		new PurchaseWithMarket(GlRA_RICEBLL_PACK5_MARKETID, 30)
    );


    /// <summary>
    /// IAB Item 移除廣告版權
    /// </summary>
    public static LifetimeVG REMOVEAD = new LifetimeVG(
        "No Ads", // Name
        "Test purchase of MANAGED item.", // Description
        IAPManager.SELSATIA_REMOVEAD, // Item ID
		new PurchaseWithMarket(new MarketItem(SELSATIA_REMOVEAD_MARKETID, MarketItem.Consumable.NONCONSUMABLE,30))
    );

    /// <summary>
    /// IAB Version 1
    /// </summary>
    public int GetVersion() {
        // Soomla reloads the asset metadata when this number changes.
        return 1;
    }

    /// <summary>
    /// IAB Array 虛擬貨幣清單
    /// </summary>
    public VirtualCurrency[] GetCurrencies() {
        return new VirtualCurrency[]{RICEBALL};
    }


    /// <summary>
    /// IAB Array 虛擬物品清單
    /// </summary>
    public VirtualGood[] GetGoods() {
        // The ad-removal good is not returned here, so it is not registered with the store through
        // this list.
        return new VirtualGood[]{};
    }

    /// <summary>
    /// IAP Array 飯糰MarketItem清單
    /// </summary>
    public VirtualCurrencyPack[] GetCurrencyPacks() {
        return new VirtualCurrencyPack[]{RICEBALL_PACK1, RICEBALL_PACK2, RICEBALL_PACK3, RICEBALL_PACK4, RICEBALL_PACK5};
    }

    /// <summary>
    /// IAB Array 虛擬類別清單
    /// </summary>
    public VirtualCategory[] GetCategories () {
        return new VirtualCategory[]{};
    }
}
