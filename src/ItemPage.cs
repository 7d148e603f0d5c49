/*
 * Runs the item shop page that holds the ItemFeild entries. Init clears the game item flags and
 * initialises each entry. Showing refreshes prices and springs the panel in, and hiding refunds
 * any checked items and springs it out.
 */
using UnityEngine;

public class ItemPage : UIPage {

    public ItemFeild[] m_items;
    public GameObject[] m_hintObjs;

    public SpringPosition m_springPos;
    public SpringPosition m_springHidePos;

    public override void pageInit()
    {
        base.pageInit();
        GameData.cleanGameItemFlags();

        foreach (ItemFeild item in m_items)
        {
            item.init();
        }
    }

    public override void pageShow()
    {
        foreach (ItemFeild item in m_items)
        {
            item.refreshPrice();
        }
        m_springPos.enabled = true;
        m_springHidePos.enabled = false;
    }

    public override void pageHide()
    {
        foreach (ItemFeild item in m_items)
        {
            item.cancelPurchase();
        }
        m_springPos.enabled = false;
        m_springHidePos.enabled = true;
        OnPageClose();
    }


	public void setHintEnable(bool enable)
    {
        // While hints are shown, page input and every entry are disabled.
        InputActive = !enable;
        foreach(ItemFeild item in m_items)
        {
            item.Enable = InputActive;
        }
        foreach (GameObject hint in m_hintObjs)
        {
            hint.SetActive(enable);
        }
    }

    public override void returnKeyPress()
    {
        // The back key hides the page too, which refunds every checked item.
        base.returnKeyPress();
        pageHide();
    }

    public void closePress()
    {
        FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        pageHide();
    }
}
