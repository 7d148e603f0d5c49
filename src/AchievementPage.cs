/*
 * Builds a scrolling list of achievement rows, one per entry in AchievementSys, and lets the
 * player claim rewards through a child AchiRewardPage. pageInit must run first: it clones the
 * template row into the grid and wires the reward page's close event to subPageExit. Claiming a
 * row opens the reward page, blocks input and hands the back key to it; closing it calls
 * subPageExit, which restores both. Hiding plays the fade-out spring and closes the page half a
 * second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AchievementPage : UIPage
{
    public SpringPosition m_fadeInSring;
    public SpringPosition m_fadeOutSring;
    /// <summary>
    /// Row components in index order; entry 0 is the template object itself, so entry j matches
    /// achievement j.
    /// </summary>
    private List<AchievementUIItem> m_itemList = new List<AchievementUIItem>();

    private bool m_exit;
    public UILabel m_achievementText;
    public UIGrid m_grid;
    public GameObject m_achieveItemGO;
    public AchiRewardPage m_rewardPage;

    FXManager m_fxMgr;
    AchievementSys m_achiSys;

    void Update()
    {
    }

    public override void pageInit()
    {
        base.pageInit();
        gameObject.SetActive(true);

        GameData.setUILabelTextFromCSV(m_achievementText, GameData.TextsCSV.ACHIEVEMENT_TEXT);

        m_achiSys = AchievementSys.Instance;

        m_itemList.Add(m_achieveItemGO.GetComponent<AchievementUIItem>());
        // Starts at 1 because the template already serves as row 0; with Number = 4 this adds
        // clones Item2, Item3 and Item4.
        for (int i = m_achiSys.Number, j = 1; j < i; j++)
        {
            GameObject go = NGUITools.AddChild(m_grid.gameObject, m_achieveItemGO);
            go.name = "Item" + (j + 1).ToString();
            m_itemList.Add(go.GetComponent<AchievementUIItem>());
            m_itemList[j].init(j);
        }
        m_itemList[0].init(0);
        m_grid.Reposition();
        // The page is switched on only while the rows are built, and it ends hidden until
        // pageShow.
        gameObject.SetActive(false);
        m_fxMgr = FXManager.Instance;

        m_rewardPage.pageInit();
        m_rewardPage.OnPageClose += subPageExit;
    }

    public override void pageShow()
    {
        for (int i = m_achiSys.Number, j = 0; j < i; j++)
        {
            m_itemList[j].init(j);
        }
        m_fadeInSring.enabled = true;
        m_fadeOutSring.enabled = false;

        base.pageShow();
        // Cleared here so that a later hide is accepted again.
        m_exit = false;
    }

    public override void pageHide()
    {
        // Repeat hides are ignored while the fade-out coroutine runs, so OnPageClose fires once
        // per exit.
        if (m_exit)
            return;
        m_exit = true;
        m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        StartCoroutine(pageExit());
    }

    public override void returnKeyPress()
    {
        pageHide();
    }

    private IEnumerator pageExit()
    {
        m_fadeInSring.enabled = false;
        m_fadeOutSring.enabled = true;

        yield return new WaitForSeconds(0.5f);
        base.pageHide();
        OnPageClose();
    }

    private void refreshList()
    {
        for (int i = m_achiSys.Number, j = 0; j < i; j++)
        {
            m_itemList[j].init(j);
        }
    }

    public void subPageExit()
    {
        InputActive = true;
        FlowManager.Instance.ReturnKeyPress = returnKeyPress;
        m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        // Extra reward: when the count of max-level achievements equals GameData.RocketCondition
        // and the helicopter suit is still at level 0, the achievement reward item is stored and
        // saved, then the reward page shows one helicopter.
        if (m_achiSys.getLvMaxCount() == GameData.RocketCondition && PlayerData.Instance.getSuitLevel((int)ITEM.HELICOPTER) == 0)
        {
            PlayerData.Instance.setItem((int)ITEM.ACHIEVEMENT_REWARD, 1);
            PlayerData.Instance.save();
            m_rewardPage.pageShow();
            m_rewardPage.pageSetup((int)ITEM.HELICOPTER, 1);
        }
    }

    public void exitPress()
    {
        pageHide();
    }

    public void itemPress(GameObject go)
    {
        if (!InputActive)
            return;
        int item = 0;
        // Recovers the row index from the "Item" + number name: "Item12" parses "12" to index 11,
        // while "Item3" fails on "m3" and falls back to its last digit, giving index 2.
        if (int.TryParse(go.name.Substring(go.name.Length - 2), out item))
        {
            item--;
        }
        else
        {
            item = int.Parse(go.name.Substring(go.name.Length - 1)) - 1;
        }
        if (m_achiSys.hasLevelUp(item))
        {
            m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);
            m_rewardPage.pageShow();
            m_rewardPage.pageSetup(m_achiSys.getRewardType(item), m_achiSys.getRewardAmount(item));
            // Back key goes to the reward page while it is open; subPageExit restores it.
            FlowManager.Instance.ReturnKeyPress = m_rewardPage.returnKeyPress;
            InputActive = false;
            // The reward is applied after the reward page is set up, then every row is
            // re-initialised so the claimed row shows its new state.
            m_achiSys.applyReward(item);
            refreshList();
        }
    }
}
