using UnityEngine;
using System.Collections;

/// <summary>
/// PrestartUpgradePage.
/// </summary>
public class PrestartUpgradePage : UIPage
{
    public UILabel m_suitName;                      // Suit name.
    public UILabel m_preUpgradeText;                // Attributes of previous level.
    public UILabel m_postUpgradeText;               // Attribute of current level.
    public UILabel m_materialText;                  // Text of "MATERIAL".
    public UILabel m_buttonText;                    // Text on button.
    public UILabel m_levelText;                     // Current level.
    public UILabel m_yesText;                       // Text on "Yes".
    public UILabel m_noText;                        // Text on "No".

    public UILabel m_riceballDescription;           // Desccription of "Yes/No go to buy crystal".
    public UILabel m_riceballLabel;                 // Label of "Need X crystals".

    public GameObject m_levels;                     // Panel that contain all level icons
    public GameObject m_riceballPanel;              // Panel of "Yes/No" selection of go buy riceball.
    public GameObject m_riceballButtonGO;           // Button for select weather to use riceball to upgrade.

    public NewMaterialField[] m_materialFields;     // Panels that show materials for upgrade.

    public PrestartMainPage m_mainUI;
    public PrestartSelectSuitPage m_selectSuitUI;

    private bool m_hasEnough;                       // Weather have enought material to upgrade.
    private bool m_riceballEnough;                  // Weather have enough crystals to use.
    private int m_suitIndex;                        // Index of current editing suit.
    private int m_curLevel;                         // Level of current suit.
    private int m_riceBallNeedNumber;               // Number of crystals need to use.

    private FXManager m_fxMgr;
    private PlayerData m_playerData;
    private GameData.Level m_curLevelData;

    /// <summary>
    /// Init.
    /// </summary>
    public override void pageInit()
    {
        base.pageInit();
        m_fxMgr = FXManager.Instance;
        m_playerData = PlayerData.Instance;
        GameData.setUILabelTextFromCSV(m_materialText, 0);
        GameData.setUILabelTextFromCSV(m_yesText, 0);
        GameData.setUILabelTextFromCSV(m_noText, 0);
    }

    /// <summary>
    /// When press return key.
    /// </summary>
    public override void returnKeyPress()
    {
        base.returnKeyPress();

        // While the crystal prompt is open, Back dismisses only the prompt.
        if (!m_riceballPanel.activeInHierarchy)
        {
            closePress();
        }
        else
        {
            noPress();
        }
    }

    /// <summary>
    /// When page hide.
    /// </summary>
    public override void pageHide()
    {
        base.pageHide();
        // Listeners are notified on every hide, including closePress and a finished upgrade.
        OnPageClose();
    }

    /// <summary>
    /// Refresh suit data in page.
    /// </summary>
    /// <param name="suitIndex">Suit index.</param>
    public void refreshPage(int suitIndex)
    {
        // Suit levels are zero-based and stored as player item 17 + suit index; the label shows
        // them one-based.
        m_suitIndex = suitIndex;

        // suit name
        GameData.setUILabelTextFromCSV(m_suitName, m_suitIndex);

        // get present suit level attribute text
        CSVLoader textCSV = GameData.m_allTextCSV;
        m_curLevel = m_playerData.getSuitLevel(m_suitIndex);
        m_levelText.text = (m_curLevel + 1).ToString();

        // which to show on level icon panel
        string activatedPanelName = ((m_curLevel + 1) / 10 + 1).ToString();
        Common.setChildInaciveButThis(m_levels, activatedPanelName);

        // get present suit upgrade list
        textCSV.searchKey("SuitDesription" + (m_suitIndex + 1));                        // Set search key.
        // Placeholders {n0}, {n1}, ... are filled from suitEffectList[level][suit][i], once for
        // the previous level and once for the current one.
        string preText = textCSV.getString(0).Replace("\\n", "\n");                     // pre text
        System.Collections.Generic.List<
            System.Collections.Generic.List<
            System.Collections.Generic.List<int>
            >
        > suitEffectList = GameData.m_suitEffectList;

        // Show previous level attribute.
        if (m_curLevel == 0)
        {
            // Level 0 has no previous attributes, so that label is hidden. The crystal upgrade
            // button is also offered only from level 1 up.
            m_preUpgradeText.gameObject.SetActive(false);
            m_riceballButtonGO.SetActive(false);
        }
        else
        {
            m_preUpgradeText.gameObject.SetActive(true);
            m_riceballButtonGO.SetActive(true);
            for (int i = 0; i < suitEffectList[m_curLevel - 1][m_suitIndex].Count; i++)
            {
                preText = preText.Replace("{n" + i.ToString() + "}", suitEffectList[m_curLevel - 1][m_suitIndex][i].ToString());
            }
            // Set UILabel.
            m_preUpgradeText.text = preText;
        }

        // post text
        string postText = textCSV.getString(0).Replace("\\n", "\n");                     // post text
        for (int i = 0; i < suitEffectList[m_curLevel][m_suitIndex].Count; i++)
        {
            postText = postText.Replace("{n" + i.ToString() + "}", suitEffectList[m_curLevel][m_suitIndex][i].ToString());
        }
        // Set UILabel.
        m_postUpgradeText.text = postText;

        // Get materials that need to update next level.
        m_curLevelData = GameData.m_suitsMaterialList[m_suitIndex][m_curLevel];

        // Refresh material list.
        int matNum = 3;                               // 3 kinds of material in total
        // Up to 3 material slots. Unused slots are hidden, and any single short material blocks
        // the upgrade.
        m_hasEnough = true;
        for (int i = 0; i < matNum; i++)
        {
            if (i < m_curLevelData.Data.Count)
            {
                m_materialFields[i].show();
                GameData.Material curMat = m_curLevelData.Data[i];
                if (curMat.Amount > m_playerData.getItem(curMat.Type))
                {
                    m_hasEnough = false;
                }
                // The last argument tells the field whether this one material is covered.
                m_materialFields[i].setData(curMat.Amount, curMat.Type, curMat.Amount <= m_playerData.getItem(curMat.Type));
            }
            else
            {
                m_materialFields[i].hide();
            }
        }

        // button text "confirm"
        GameData.setUILabelTextFromCSV(m_buttonText, 0);
    }

    /// <summary>
    /// Spends crystals to jump the suit straight to GameData.SuitLvMax. The Date header of the web
    /// response supplies the time passed to useRiceBall.
    /// </summary>
    IEnumerator useRiceBall()
    {
        PlayerData playerData = PlayerData.Instance;
        // This early exit has not yet enabled the loading overlay, so there is nothing to undo.
        if (!Common.hasInternet() || playerData.CurRiceBallNumber < 1)
        {
            m_fxMgr.showNetErrorMessage(null);
            yield break;
        }

        m_fxMgr.setLoadingEnable(true);
        m_fxMgr.screenToValue(true, 0.8f, 1f, 100);

        WWW www = new WWW("http://www.google.com");
        while (!www.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        System.DateTime curTime;
        // A missing or unreadable Date header is handled as a network error.
        if (Common.tryGetServerTime(www, out curTime))
        {
            playerData.useRiceBall(m_riceBallNeedNumber, curTime);

            // Achievement credit is the number of levels skipped. From level 3 with a max of 10,
            // it adds 7.
            m_playerData.setItem((int)GameData.Item.Suit1 + m_suitIndex, GameData.SuitLvMax);

            m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Suit_Make);
            m_riceballPanel.SetActive(false);
            playerData.save();
            AchievementSys.Instance.addValue(AchievementSys.Type.Upgrade, GameData.SuitLvMax - m_curLevel);
            pageHide();
        }
        else
        {
            m_fxMgr.showNetErrorMessage(null);
        }
        // The overlay is cleared on both the success and the network-error paths.
        m_fxMgr.setLoadingEnable(false);
        m_fxMgr.screenToBlack(false, 1f, 100);
    }

    IEnumerator upgradeEffect()
    {
        InputActive = false;
        TweenScale tsUp = TweenScale.Begin(m_levels, 0.1f, new Vector3(1.2f, 1.2f, 1));
        bool finish = false;
        tsUp.AddOnFinished(delegate()
        {
            finish = true;
        });
        while (!finish)
        {
            yield return 0;
        }
        TweenScale tsDown = TweenScale.Begin(m_levels, 0.2f, new Vector3(1, 1, 1));
        finish = false;
        tsDown.AddOnFinished(delegate()
        {
            finish = true;
        });
        while (!finish)
        {
            yield return 0;
        }
        InputActive = true;
    }

    #region Buttons

    /// <summary>
    /// When [Close] press.
    /// </summary>
    public void closePress()
    {
        if (!InputActive)
        {
            return;
        }
        m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        pageHide();
    }

    /// <summary>
    /// When [Confirm] press.
    /// </summary>
    public void confirmPress()
    {
        if (!InputActive)
        {
            return;
        }
        if (m_hasEnough)
        {
            // Increase suit level.
            m_playerData.setItem((int)GameData.Item.Suit1 + m_suitIndex, m_curLevel + 1);

            // Decrease all material consumed.
            foreach(var curData in m_curLevelData.Data)
            {
                m_playerData.setItem(curData.Type, m_playerData.getItem(curData.Type) - curData.Amount);
            }

            // On reaching the max level the page closes instead of refreshing. The sound,
            // achievement and scale animation of the other branch are not played.
            if (m_curLevel + 1 == GameData.SuitLvMax)
            {
                m_playerData.save();
                pageHide();
            }
            else
            {
                // Refreshing recomputes m_curLevel, m_curLevelData and m_hasEnough for the next
                // upgrade.
                refreshPage(m_suitIndex);
                m_playerData.save();
                FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Suit_Make);
                AchievementSys.Instance.addValue(AchievementSys.Type.Upgrade, 1);
                StartCoroutine(upgradeEffect());
            }
        }
        else
        {
            FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.No_Function);
        }
    }

    /// <summary>
    /// When [RiceBall] press.
    /// </summary>
    public void riceBallPress()
    {
        FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        CSVLoader loader = GameData.m_allTextCSV;
        PlayerData playerData = PlayerData.Instance;

        // Get need riceball amount.
        m_riceBallNeedNumber = GameData.getSuitNeedRiceBall(m_suitIndex, m_curLevel);
        // Set label.
        loader.searchKey("SuitUseRiceBallLabel");
        // The flag cached here decides in yesPress whether to spend crystals or open the store.
        m_riceballLabel.text = loader.getString().Replace("{n}", m_riceBallNeedNumber.ToString());
        // Set text.
        loader.searchKey("SuitUseRiceBallText");
        m_riceballEnough = playerData.CurRiceBallNumber >= m_riceBallNeedNumber;
        string riceballdescription = m_riceballEnough ? loader.getString(0) : loader.getString(1);
        m_riceballDescription.text = riceballdescription.Replace("{n}", m_riceBallNeedNumber.ToString());

        // Show.
        m_riceballPanel.SetActive(true);
    }

    /// <summary>
    /// When "Yes" press.
    /// </summary>
    public void yesPress()
    {
        if (m_riceballEnough)
        {
            FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);
            StartCoroutine(useRiceBall());
        }
        else
        {
            // Closes this page and the suit selection page, then opens the store.
            pageHide();
            m_riceballPanel.SetActive(false);
            OnPageClose();
            m_selectSuitUI.pageHide();
            m_mainUI.iapPress(null);
        }
    }

    /// <summary>
    /// When "No" press.
    /// </summary>
    public void noPress()
    {
        FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        m_riceballPanel.SetActive(false);
    }
    #endregion
}
