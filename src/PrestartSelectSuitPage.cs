/*
 * Lists each suit in a scrollable grid with its level, icon, name and an upgrade button, and lets
 * the player pick the current suit. pageInit collects each suit's widgets into parallel lists
 * indexed by suit. updateSuitInfo refreshes those lists from PlayerData on show and when the
 * upgrade or all-items page closes. Picking a suit saves CurSuit at once, and closing the page
 * fires OnPageClose for the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PrestartSelectSuitPage : UIPage
{
    public GameObject m_gridRoot;

    public GameObject m_rocketChest;

    public PrestartUpgradePage m_upgradePage;

    public UILabel m_allItemButtonText;

    public UILabel m_rocketConditionText;

    public UIPage m_allItemPage;

    public GameObject[] m_rocketItems;

    private FXManager m_fxMgr;

    private CSVLoader m_allText;

    private PlayerData m_playerData;

    private UIScrollView m_scrollView;

    private List<UIToggle> m_toggleList = new List<UIToggle>();

    private List<UILabel> m_suitNameList = new List<UILabel>();

    private List<UILabel> m_upgradeButtonTexts = new List<UILabel>();

    private List<UILabel> m_levelTexts = new List<UILabel>();

    private List<GameObject> m_levelList = new List<GameObject>();

    private List<GameObject> m_notifyObj = new List<GameObject>();

    private List<UISprite> m_modelImageList = new List<UISprite>();

    private void Update()
    {
        // While input is active, the scroll sound is started on each frame spent dragging and
        // ended on every other frame.
        if (this.m_scrollView != null && base.InputActive)
        {
            if (this.m_scrollView.isDragging)
            {
                this.m_fxMgr.beginAudioEffect(FXManager.AudioEffectType.Scroll_Shift);
            }
            else
            {
                this.m_fxMgr.endAudioEffect();
            }
        }
    }

    public override void pageInit()
    {
        // The page is activated for the lookups, since GetComponentInChildren skips inactive
        // objects, and deactivated at the end so it starts hidden.
        base.gameObject.SetActive(true);
        base.pageInit();
        this.m_playerData = PlayerData.Instance;
        this.m_fxMgr = FXManager.Instance;
        this.m_allText = GameData.m_allTextCSV;
        GameData.setUILabelTextFromCSV(this.m_allItemButtonText, 0, string.Empty);
        GameData.setUILabelTextFromCSV(this.m_rocketConditionText, 0, string.Empty);
        // The loaded condition text gets {n0} filled with the rocket condition and {n2} with the
        // achievement max-level count.
        string text = this.m_rocketConditionText.text;
        text = text.Replace("\\n", "\n");
        text = text.Replace("{n0}", GameData.RocketCondition.ToString());
        text = text.Replace("{n2}", AchievementSys.Instance.getLvMaxCount().ToString());
        this.m_rocketConditionText.text = text;
        // Children named Suit1, Suit2 and so on each add one entry per list, so all lists share
        // the 0-based suit index.
        for (int i = 0; i < GameData.SuitSize; i++)
        {
            GameObject suit = Common.find(this.m_gridRoot, "Suit" + (i + 1).ToString());
            this.m_toggleList.Add(suit.GetComponentInChildren<UIToggle>());
            this.m_suitNameList.Add(Common.find(suit, "SuitName").GetComponent<UILabel>());
            this.m_levelList.Add(Common.find(suit, "level"));
            this.m_modelImageList.Add(Common.find(suit, "ModelImage").GetComponent<UISprite>());
            this.m_upgradeButtonTexts.Add(Common.find(suit, "UpgradeButton").GetComponentInChildren<UILabel>());
            this.m_notifyObj.Add(Common.deepFind(suit, "Notify"));
            this.m_levelTexts.Add(Common.deepFind(suit, "LevelText").GetComponent<UILabel>());
        }
        this.updateSuitInfo();
        this.m_scrollView = base.gameObject.GetComponentInChildren<UIScrollView>();
        this.m_upgradePage.pageInit();
        this.m_allItemPage.pageInit();
        this.m_upgradePage.OnPageClose += this.subPageClose;
        this.m_allItemPage.OnPageClose += this.subPageClose;
        base.gameObject.SetActive(false);
    }

    public override void pageHide()
    {
        base.pageHide();
        this.OnPageClose();
    }

    public override void returnKeyPress()
    {
        base.returnKeyPress();
        this.closePress();
    }

    public override void pageShow()
    {
        base.pageShow();
        this.updateSuitInfo();
    }

    private void setRocketItemsEnable(bool value)
    {
        foreach (GameObject rocketItem in this.m_rocketItems)
        {
            rocketItem.SetActive(value);
        }
    }

    /// <summary>
    /// Each suit gets one of three display states, chosen by level. Max level shows the icon and
    /// hides the upgrade button, a level above zero shows the icon with upgrade text variant 1, and
    /// level zero blacks out the model and uses variant 0.
    /// </summary>
    private void updateSuitInfo()
    {
        int suitSize = GameData.SuitSize;
        List<bool> materialEnableArray = GameData.getMaterialEnableArray();
        for (int i = 0; i < suitSize; i++)
        {
            int suitLevel = this.m_playerData.getSuitLevel(i);
            // When the suit at index 6 is at level 0, the rocket chest is shown and the rest of
            // that entry's update is skipped, so its widgets keep their previous state.
            if (i == 6)
            {
                if (suitLevel == 0)
                {
                    this.m_rocketChest.SetActive(true);
                    continue;
                }
                this.m_rocketChest.SetActive(false);
            }
            // The toggle is hidden for any suit at level zero.
            this.m_toggleList[i].startsActive = (i == this.m_playerData.CurSuit);
            this.m_toggleList[i].gameObject.SetActive(this.m_playerData.getSuitLevel(i) > 0);
            this.m_allText.searchKey(this.m_suitNameList[i].name);
            this.m_suitNameList[i].text = this.m_allText.getString(i, string.Empty);
            this.m_notifyObj[i].SetActive(materialEnableArray[i]);
            this.m_levelTexts[i].text = suitLevel.ToString();
            // The level icon is chosen per ten levels, as on the main page: level 9 gives "1" and
            // level 10 gives "2".
            string id = (suitLevel / 10 + 1).ToString();
            if (suitLevel == GameData.SuitLvMax)
            {
                this.m_levelList[i].SetActive(true);
                this.m_modelImageList[i].color = Color.white;
                this.m_levelTexts[i].gameObject.SetActive(true);
                Common.setChildInaciveButThis(this.m_levelList[i], id);
                this.m_upgradeButtonTexts[i].transform.parent.gameObject.SetActive(false);
            }
            else if (suitLevel > 0)
            {
                this.m_levelList[i].SetActive(true);
                this.m_levelTexts[i].gameObject.SetActive(true);
                Common.setChildInaciveButThis(this.m_levelList[i], id);
                this.m_modelImageList[i].color = Color.white;
                this.m_allText.searchKey("UpgradeButton");
                this.m_upgradeButtonTexts[i].text = this.m_allText.getString(1, string.Empty);
            }
            else
            {
                this.m_levelTexts[i].gameObject.SetActive(false);
                this.m_levelList[i].SetActive(false);
                this.m_modelImageList[i].color = Color.black;
                this.m_allText.searchKey("UpgradeButton");
                this.m_upgradeButtonTexts[i].text = this.m_allText.getString(0, string.Empty);
            }
        }
    }

    /// <summary>
    /// Runs when the upgrade or all-items page closes: it takes Back again and redraws from
    /// PlayerData.
    /// </summary>
    public void subPageClose()
    {
        base.InputActive = true;
        FlowManager.Instance.ReturnKeyPress = this.returnKeyPress;
        this.updateSuitInfo();
    }

    public void closePress()
    {
        if (!base.InputActive)
        {
            return;
        }
        this.pageHide();
        this.m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);
    }

    public void togglePress(UIToggle toggle)
    {
        // The suit index comes from the last character of the toggle's name, so "Suit3" gives 2;
        // names must therefore end in a single digit from 1 to 9.
        int suit = int.Parse(toggle.name.Substring(toggle.name.Length - 1)) - 1;
        // Switch-off events and re-selecting the current suit are ignored.
        if (!base.InputActive || !toggle.value || suit == this.m_playerData.CurSuit)
        {
            return;
        }
        this.m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        this.m_playerData.CurSuit = suit;
        // Saved at once; the main page reads CurSuit when this page closes.
        this.m_playerData.save();
    }

    public void upgradePress(GameObject go)
    {
        if (!base.InputActive)
        {
            return;
        }
        // Uses the same last-digit rule as togglePress, applied to the button's name.
        int suit = int.Parse(go.name.Substring(go.name.Length - 1)) - 1;
        this.m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        // The upgrade page is shown first and then filled for the chosen suit; Back goes to it
        // until its close lands in subPageClose.
        this.m_upgradePage.pageShow();
        this.m_upgradePage.refreshPage(suit);
        FlowManager.Instance.ReturnKeyPress = this.m_upgradePage.returnKeyPress;
    }

    public void allItemPress()
    {
        if (!base.InputActive)
        {
            return;
        }
        this.m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        this.m_allItemPage.pageShow();
        FlowManager.Instance.ReturnKeyPress = this.m_allItemPage.returnKeyPress;
    }
}
