using UnityEngine;
using System.Collections.Generic;
using Soomla.Store;

/// <summary>
/// In-app purchase over the Soomla store. init starts the store with SelsatiaIABAssets; ItemDict
/// maps each rice-ball pack to its market item once the market reports them. Only a completed
/// market purchase credits the pack's rice balls.
/// </summary>
public class IAPManager : MonoSingleton<IAPManager>
{
    public const string SELSATIA_RICEBALL_COIN = "selsatia_riceball";
    public const string SELSATIA_RICEBALL_PACK1 = "selsatia_riceball_pack1";
    public const string SELSATIA_RICEBALL_PACK2 = "selsatia_riceball_pack2";
    public const string SELSATIA_RICEBALL_PACK3 = "selsatia_riceball_pack3";
    public const string SELSATIA_RICEBALL_PACK4 = "selsatia_riceball_pack4";
    public const string SELSATIA_RICEBALL_PACK5 = "selsatia_riceball_pack5";
    public const string SELSATIA_REMOVEAD = "selsatia_removead";

    private Dictionary<string, MarketItem> m_itemDict = new Dictionary<string, MarketItem>();
    private SelsatiaIABAssets m_assets;

    public Dictionary<string, MarketItem> ItemDict
    {
        get { return m_itemDict; }
    }

    public bool Available
    {
        get;
        private set;
    }

    public void init()
    {
        if (m_assets != null)
        {
            return;
        }
        m_assets = new SelsatiaIABAssets();
        StoreEvents.OnSoomlaStoreInitialized += onStoreInitialized;
        StoreEvents.OnMarketItemsRefreshFinished += onMarketItemsRefreshFinished;
        StoreEvents.OnMarketPurchase += onMarketPurchase;
        SoomlaStore.Initialize(m_assets);
    }

    void OnDestroy()
    {
        StoreEvents.OnSoomlaStoreInitialized -= onStoreInitialized;
        StoreEvents.OnMarketItemsRefreshFinished -= onMarketItemsRefreshFinished;
        StoreEvents.OnMarketPurchase -= onMarketPurchase;
    }

    public void startPurchase()
    {
        SoomlaStore.StartIabServiceInBg();
    }

    public void stopPurchase()
    {
        SoomlaStore.StopIabServiceInBg();
    }

    public void purchase(string itemId)
    {
        if (Available)
        {
            StoreInventory.BuyItem(itemId);
        }
    }

    void onStoreInitialized()
    {
        Available = true;
    }

    void onMarketItemsRefreshFinished(List<MarketItem> items)
    {
        m_itemDict.Clear();
        foreach (VirtualCurrencyPack pack in m_assets.GetCurrencyPacks())
        {
            MarketItem marketItem = ((PurchaseWithMarket)pack.PurchaseType).MarketItem;
            if (items.Contains(marketItem))
            {
                m_itemDict.Add(pack.ItemId, marketItem);
            }
        }
    }

    void onMarketPurchase(PurchasableVirtualItem item, string payload, Dictionary<string, string> extra)
    {
        VirtualCurrencyPack pack = item as VirtualCurrencyPack;
        if (pack != null && pack.CurrencyItemId == SELSATIA_RICEBALL_COIN)
        {
            PlayerData.Instance.addRiceBall(pack.CurrencyAmount);
        }
    }
}
