/*
 * Lists five rice-ball packs for purchase through IAPManager. pageInit records the product IDs in
 * the order of the on-screen items. pageShow fills in prices and starts the purchase session, and
 * pageHide stops it. Without an IAPManager the page still opens and closes, but it shows no prices
 * and ignores purchases.
 */
using UnityEngine;

public class IapPage : UIPage
{
    public UIScrollView m_scrollView;
    public UIIapItem[] m_items;
    /// <summary>
    /// Product IDs by item position: index i matches m_items[i] and the button whose name ends in
    /// digit i + 1.
    /// </summary>
    string[] m_itemNames;

    void Update()
    {
        if (m_scrollView != null && InputActive)
        {
            // The scroll sound loops while the list is dragged and stops when it is released.
            if (m_scrollView.isDragging)
            {
                m_fxMgr.beginAudioEffect(FXManager.AudioEffectType.Scroll_Shift);
            }
            else
            {
                m_fxMgr.endAudioEffect();
            }
        }
    }

    FXManager m_fxMgr;

    bool m_init;

    IAPManager m_iap;

    public override void pageInit()
    {
        base.pageInit();
        m_fxMgr = FXManager.Instance;
        m_iap = IAPManager.Instance;
        
        if (m_iap == null)
        {
            // With no purchase manager, m_init stays false: the page shows no prices and purchase
            // presses are ignored.
            return;
        }
        m_itemNames = new string[]{
            IAPManager.SELSATIA_RICEBALL_PACK1,
            IAPManager.SELSATIA_RICEBALL_PACK2,
            IAPManager.SELSATIA_RICEBALL_PACK3,
            IAPManager.SELSATIA_RICEBALL_PACK4,
            IAPManager.SELSATIA_RICEBALL_PACK5,
        };
        
        m_init = true;
    }

    public override void pageShow()
    {
        // Prices are set only when the manager holds exactly five products; otherwise setPrice is
        // not called.
        if (m_init && m_iap.ItemDict.Count == 5)
        {
            for (int i = 0; i < m_iap.ItemDict.Count; i++)
            {
                m_items[i].setPrice(m_iap.ItemDict[m_itemNames[i]].MarketPriceAndCurrency);
            }
        }


        base.pageShow();
        if (m_init)
        {
            m_iap.startPurchase();
        }
    }

    public override void returnKeyPress()
    {
        closePress();
    }

    public override void pageHide()
    {
        base.pageHide();
        // OnPageClose fires before the purchase session is stopped.
        OnPageClose();
        if (m_init)
        {
            m_iap.stopPurchase();
        }
    }

    public void closePress()
    {
        if (!InputActive)
            return;
        pageHide();
        m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);
    }

    public void iapPress(GameObject go)
    {
        if (!m_init)
            return;
        // When there is no internet or the store is unavailable, the network error message shows
        // instead of a purchase.
        if (!Common.hasInternet() || !m_iap.Available)
        {
            m_fxMgr.showNetErrorMessage(null);
            return;
        }
        if (!InputActive || !m_init)
            return;
        m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        // The button name's last character selects the pack: a name ending in "3" buys the third
        // ID.
        string order = go.name.Substring(go.name.Length - 1);
        int index = int.Parse(order) - 1;
        m_iap.purchase(m_itemNames[index]);
    }


}
