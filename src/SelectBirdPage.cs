using UnityEngine;
using System.Collections;

/// <summary>
/// SelectBirdPage.
/// </summary>
public class SelectBirdPage : UIPage
{
    public UIScrollView m_scrollView;       // ScrollView
    public UILabel m_confirmLine1Text1;     // Text1 of line1 in confirm page.
    public UILabel m_confirmLine2Text1;     // Text1 of line2 in confirm page.
    public UILabel m_confirmLine2Text2;     // Text2 of line2 in confirm page.
    public UILabel m_noriceballText1;       // Text1 of line3 in no riceball page.
    public UILabel m_noriceballText2;       // Text2 of line3 in no riceball page.
    public UILabel[] m_rateText;            // Rate text of stage.
    public UILabel[] m_rateLabelText;       // Rate text label of stage.
    public UILabel[] m_spendText;           // Spend text of stage.
    public UILabel[] m_amountText;          // Gold amount text of stage.
    public UILabel[] m_yesButtonText;       // Yes Button.
    public UILabel[] m_noButtonText;        // No Button.
    public UIPanel m_confirmPanel;          // Confirm panel.
    public UIPanel m_noRiceBallPanel;       // No riceball panel.
    public PrestartMainPage m_mainUI;

    private FXManager m_fxMgr;
    private PlayerData m_playerData;
    private bool m_init;
    private bool m_busy;

    #region GameLoop

    /// <summary>
    /// Update.
    /// </summary>
    void Update()
    {
        // The scroll sound loops only while the list is being dragged and input is enabled.
        if (m_scrollView != null && InputActive)
        {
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


    /// <summary>
    /// Spends the selected stage's crystals and starts the BirdRush flow. The time comes from the
    /// Date header of the web response.
    /// </summary>
    IEnumerator useRiceBall()
    {
        m_fxMgr.setLoadingEnable(true);
        m_fxMgr.screenToValue(true, 0.5f, 1f, 100);

        WWW www = new WWW("http://www.google.com");
        while (!www.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        
        // The stage index was stored by stagePress before the confirm panel opened.
        int index = GameData.m_birdStageSceneIndex;
        int riceNeeded = GameData.RiceBallSpend[index];

        System.DateTime curTime;
        // A missing or unreadable Date header is handled as a network error.
        if (Common.tryGetServerTime(www, out curTime))
        {
            m_playerData.useRiceBall(riceNeeded, curTime);
            FlowManager.Instance.changeFlow(FlowManager.Flow.BirdRush);
        }
        else
        {
            m_fxMgr.setLoadingEnable(false);
            m_fxMgr.screenToValue(false, 0.5f, 1f, 100);
            // On failure the screen is restored so the player can retry.
            m_fxMgr.showNetErrorMessage(null);
        }
        // Clearing the flag lets confirmYesPress start another attempt.
        m_busy = false;
    }
    #endregion

    /// <summary>
    /// Init.
    /// </summary>
    public override void pageInit()
    {
        base.pageInit();
        m_fxMgr = FXManager.Instance;
        CSVLoader loader = GameData.m_allTextCSV;
        for (int i = 0; i < GameData.BirdStageMax; i++)
        {
            string rateNumber = GameData.BirdStageCoinRate[i].ToString();
            string spendNumber = GameData.RiceBallSpend[i].ToString();
            string goldNumber = GameData.getBirdBaseCoin(i).ToString();
            GameData.setUILabelTextFromCSV(m_rateLabelText[i], 0);
            loader.searchKey("BirdRushRate");
            m_rateText[i].text = loader.getString().Replace("{n}", rateNumber);
            loader.searchKey("BirdRushSpend");
            m_spendText[i].text = loader.getString().Replace("{n}", spendNumber);
            loader.searchKey("BirdRushAmount");
            m_amountText[i].text = loader.getString().Replace("{n}", goldNumber);
        }
        foreach (var curText in m_yesButtonText)
        {
            GameData.setUILabelTextFromCSV(curText, 0);
        }
        foreach (var curText in m_noButtonText)
        {
            GameData.setUILabelTextFromCSV(curText, 0);
        }
        loader.searchKey("BirdRushNoRiceBallText1");
        m_noriceballText1.text = loader.getString();
        loader.searchKey("BirdRushNoRiceBallText2");
        m_noriceballText2.text = loader.getString();
        m_playerData = PlayerData.Instance;
        // Stage presses are ignored until this runs.
        m_init = true;
    }

    /// <summary>
    /// When return key press.
    /// </summary>
    public override void returnKeyPress()
    {
        // Back closes the topmost panel first: confirm, then no-crystal, then the page.
        if (m_confirmPanel.gameObject.activeSelf)
        {
            confirmNoPress();
        }
        else if (m_noRiceBallPanel.gameObject.activeSelf)
        {
            noRiceBallNoPress();
        }
        else
        {
            closePress();
        }
    }

    #region Button

    /// <summary>
    /// When yes button press in confirm page.
    /// </summary>
    public void confirmYesPress()
    {
        if (m_busy)
        {
            // Prevents a second purchase coroutine while one is running.
            return;
        }
        m_busy = true;
        StartCoroutine(useRiceBall());
    }

    /// <summary>
    /// When no button press in confirm page.
    /// </summary>
    public void confirmNoPress()
    {
        m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        m_confirmPanel.gameObject.SetActive(false);
        // Re-enables input, which was disabled when the panel opened.
        InputActive = true;
    }

    /// <summary>
    /// When yes button press in no riceball page.
    /// </summary>
    public void noRiceBallYesPress()
    {
        pageHide();
        OnPageClose();
        m_mainUI.iapPress(null);
        m_noRiceBallPanel.gameObject.SetActive(false);
        m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);
    }

    /// <summary>
    /// When no button press in no riceball page.
    /// </summary>
    public void noRiceBallNoPress()
    {
        m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        m_noRiceBallPanel.gameObject.SetActive(false);
        InputActive = true;
    }

    /// <summary>
    /// Close button press.
    /// </summary>
    public void closePress()
    {
        if (!InputActive)
        {
            return;
        }
        pageHide();
        m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        OnPageClose();
    }

    /// <summary>
    /// UIEventListener.
    /// </summary>
    /// <param name="go">Go.</param>
    public void stagePress(GameObject go)
    {
        if (!InputActive || !m_init)
        {
            return;
        }
        m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        
        // The stage number is the last character of the button name. "Stage3" gives index 2, so
        // only stages 1 to 9 can be addressed.
        string stageNum = go.name.Substring(go.name.Length - 1);
        int i = int.Parse(stageNum) - 1;
        GameData.m_birdStageSceneIndex = i;

        // Check if enough riceball to use.
        int needRiceNum = GameData.RiceBallSpend[i];
        if (needRiceNum > m_playerData.CurRiceBallNumber)
        {
            m_noRiceBallPanel.gameObject.SetActive(true);
            // Input stays off until the panel's "No" restores it, so stage and close presses are
            // ignored meanwhile.
            InputActive = false;
        }
        else
        {
            CSVLoader csvloader = GameData.m_allTextCSV;
            csvloader.searchKey("BirdRushConfirmLine1");
            m_confirmLine1Text1.text = csvloader.getString().Replace("{n}", GameData.BirdStageCoinRate[i].ToString());
            csvloader.searchKey("BirdRushConfirmLine2Text1");
            m_confirmLine2Text1.text = csvloader.getString();
            csvloader.searchKey("BirdRushConfirmLine2Text2");
            m_confirmLine2Text2.text = csvloader.getString().Replace("{n}", GameData.RiceBallSpend[i].ToString());
            m_confirmPanel.gameObject.SetActive(true);
            InputActive = false;
        }
    }
    #endregion
}
