/*
 * Runs the pre-game menu: it initializes each sub-page, shows the current suit and routes button
 * presses and the Back key. Opening a sub-page clears InputActive, dims the screen with
 * m_helfBlack and points FlowManager.ReturnKeyPress at that page; the page's OnPageClose then
 * lands in subPageClose, which reverses this. The start button takes two presses: the first opens
 * the item page, the second runs enterGameProc, which animates the role away and switches to the
 * game flow. A first-run tutorial can hold input until it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PrestartMainPage : UIPage
{
    public UILabel m_suitNameText;

    public UILabel m_suitDescriptionText;

    public UILabel m_selectSuitButtonText;

    public UILabel m_birdRushButtonText;

    public UILabel m_startButtonText;

    public UILabel m_levelText;

    public GameObject m_suitIamgeRoot;

    public GameObject m_suitLevelIconRoot;

    public GameObject m_mainRoleRoot;

    public GameObject m_helfBlack;

    public GameObject m_notifyGO;

    public GameObject m_achieveNotifyGO;

    public AudioSource m_audio;

    public GameObject m_iapButton;

    public GameObject m_settingButton;

    public GameObject m_rankingButton;

    public GameObject m_selectSuitButton;

    public GameObject m_birdRushButtonGO;

    public GameObject m_startButtonGO;

    public GameObject m_achievementButton;

    public UIButton m_iapUIButton;

    public UIButton m_achiUIButton;

    public UIButton m_settingUIButton;

    public UIButton m_rankingUIButton;

    public UIPage m_selectSuitPage;

    public UIPage m_quitPage;

    public UIPage m_iapPage;

    public UIPage m_selectBirdPage;

    public UIPage m_headPage;

    public UIPage m_settingPage;

    public UIPage m_itemPage;

    public UIPage m_achievementPage;

    public UISprite m_startButtonSprite;

    public UISprite[] m_unloadSprites;

    private FXManager m_fxMgr;

    private PlayerData m_playerData;

    private CSVLoader m_allTextCSV;

    private AchievementSys m_achiSys;

    private bool m_itemPageShow;

    private bool m_returnKeyEnable;

    private bool m_tutorialBusy;

    private void Update()
    {
        // The achievement badge is toggled only when its state differs from hasAnyLevelUp, so
        // SetActive isn't called every frame.
        if (this.m_achieveNotifyGO != null && this.m_achiSys != null && this.m_achieveNotifyGO.activeSelf != this.m_achiSys.hasAnyLevelUp())
        {
            this.m_achieveNotifyGO.SetActive(this.m_achiSys.hasAnyLevelUp());
        }
    }

    /// <summary>
    /// Fades in, then hands input to the tutorial or to the player; Back stays ignored until one of
    /// these paths sets m_returnKeyEnable.
    /// </summary>
    public IEnumerator init()
    {
        this.pageInit();
        this.m_fxMgr.setLoadingEnable(false);
        // Waits for the fade to finish before setting InputActive, so taps during the fade are
        // ignored.
        yield return base.StartCoroutine(this.m_fxMgr.screenToBlack_p(false, 0.1f, 100));
        base.InputActive = true;
        if (GameData.m_playPrestartTutorial)
        {
            base.StartCoroutine(this.tutorialProc());
        }
        else
        {
            this.m_returnKeyEnable = true;
        }
    }

    /// <summary>
    /// Unloads each listed sprite's texture and yields one frame after each unload; sprites with no
    /// texture are skipped without waiting.
    /// </summary>
    public IEnumerator destroy()
    {
        foreach (UISprite sprite in this.m_unloadSprites)
        {
            if (sprite.mainTexture)
            {
                Resources.UnloadAsset(sprite.mainTexture);
                yield return 0;
            }
        }
    }

    public void setBGMEnable(bool enable)
    {
        this.m_audio.enabled = enable;
        if (enable)
        {
            this.m_audio.Play();
        }
    }

    /// <summary>
    /// The singletons are cached first because updateSuitInfo, called next, reads m_playerData and
    /// m_allTextCSV.
    /// </summary>
    public override void pageInit()
    {
        this.m_fxMgr = FXManager.Instance;
        this.m_playerData = PlayerData.Instance;
        this.m_achiSys = AchievementSys.Instance;
        this.m_allTextCSV = GameData.m_allTextCSV;
        this.updateSuitInfo();
        GameData.setUILabelTextFromCSV(this.m_selectSuitButtonText, 0, string.Empty);
        GameData.setUILabelTextFromCSV(this.m_birdRushButtonText, 0, string.Empty);
        GameData.setUILabelTextFromCSV(this.m_startButtonText, 0, string.Empty);
        UIEventListener.Get(this.m_iapButton).onClick += this.iapPress;
        UIEventListener.Get(this.m_settingButton).onClick += this.settingPress;
        UIEventListener.Get(this.m_rankingButton).onClick += this.rankingPress;
        UIEventListener.Get(this.m_selectSuitButton).onClick += this.selectSuitPress;
        UIEventListener.Get(this.m_birdRushButtonGO).onClick += this.birdRushPress;
        UIEventListener.Get(this.m_startButtonGO).onClick += this.startPress;
        UIEventListener.Get(this.m_achievementButton).onClick += this.achievementPress;
        // Sub-pages are initialized before their OnPageClose events are subscribed; m_itemPage
        // reports to itemPageClose instead, and m_headPage gets no close handler here.
        this.m_selectSuitPage.pageInit();
        this.m_quitPage.pageInit();
        this.m_iapPage.pageInit();
        this.m_selectBirdPage.pageInit();
        this.m_headPage.pageInit();
        this.m_settingPage.pageInit();
        this.m_itemPage.pageInit();
        this.m_achievementPage.pageInit();
        this.m_selectSuitPage.OnPageClose += this.subPageClose;
        this.m_quitPage.OnPageClose += this.subPageClose;
        this.m_iapPage.OnPageClose += this.subPageClose;
        this.m_selectBirdPage.OnPageClose += this.subPageClose;
        this.m_settingPage.OnPageClose += this.subPageClose;
        this.m_achievementPage.OnPageClose += this.subPageClose;
        this.m_itemPage.OnPageClose += this.itemPageClose;
        // The leaderboard manager may be absent, so each use of it in this class is null-checked.
        if (LeaderboardMgr.Instance != null)
        {
            LeaderboardMgr.Instance.OnBusy += this.onLeaderboardBusy;
        }
        this.m_notifyGO.SetActive(GameData.getMaterialEnableArray().Contains(true));
        FlowManager.Instance.ReturnKeyPress = this.returnKeyPress;
        this.setBGMEnable(GameData.m_musicEanble);
        // Asks the dynamic font to render every character of the loaded text table up front, so
        // labels filled later need no new glyphs.
        this.m_suitNameText.trueTypeFont.RequestCharactersInTexture(this.m_allTextCSV.AllStr);
    }

    /// <summary>
    /// Back does nothing until m_returnKeyEnable is set. With the item page open it closes that
    /// page; otherwise it opens the quit page and routes further Back presses to it.
    /// </summary>
    public override void returnKeyPress()
    {
        if (!this.m_returnKeyEnable)
        {
            return;
        }
        base.returnKeyPress();
        if (!this.m_itemPageShow)
        {
            base.InputActive = false;
            this.m_quitPage.pageShow();
            this.m_helfBlack.SetActive(true);
            FlowManager.Instance.ReturnKeyPress = this.m_quitPage.returnKeyPress;
            this.m_mainRoleRoot.SetActive(false);
        }
        else
        {
            this.m_itemPage.pageHide();
        }
        this.m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);
    }

    /// <summary>
    /// Rebuilds the main screen for PlayerData.CurSuit: level, name, description with effect
    /// values, suit image, level icon and the gray-tinted role model.
    /// </summary>
    private void updateSuitInfo()
    {
        int curSuit = this.m_playerData.CurSuit;
        int level = this.m_playerData.getCurSuitLevel();
        this.m_levelText.text = level.ToString();
        GameData.setUILabelTextFromCSV(this.m_suitNameText, curSuit, string.Empty);
        // Description keys are the label's object name plus the 1-based suit number, e.g. suit
        // index 2 looks up name + "3".
        if (this.m_allTextCSV.searchKey(this.m_suitDescriptionText.gameObject.name + (curSuit + 1)))
        {
            // Text entries hold a literal backslash-n, which becomes a real line break here.
            string text = this.m_allTextCSV.getString().Replace("\\n", "\n");
            // Effect values are indexed [level - 1][suit], so the level must be at least 1. Each
            // value i replaces {ni}; for example, at level 3 for suit index 2,
            // suitEffectList[2][2][0] fills {n0}.
            List<List<List<int>>> suitEffectList = GameData.m_suitEffectList;
            for (int i = 0; i < suitEffectList[level - 1][curSuit].Count; i++)
            {
                text = text.Replace("{n" + i.ToString() + "}", suitEffectList[level - 1][curSuit][i].ToString());
            }
            this.m_suitDescriptionText.text = text;
        }
        Common.setChildInaciveButThis(this.m_suitIamgeRoot, (this.m_playerData.CurSuit + 1).ToString());
        // The icon child is picked per ten levels: levels 1 to 9 show child "1", 10 to 19 show "2"
        // and 25 shows "3".
        string name = (this.m_playerData.getCurSuitLevel() / 10 + 1).ToString();
        Common.setChildInaciveButThis(this.m_suitLevelIconRoot, name);
        float gray = 0.12941177f;
        Color roleColor = new Color(gray, gray, gray);
        // Only the child named after the 1-based current suit stays active; its PlayerCtrl is
        // initialized, marked Dead and tinted with the gray color.
        foreach (Transform transform in this.m_mainRoleRoot.transform)
        {
            bool isCurSuit = transform.name == (this.m_playerData.CurSuit + 1).ToString();
            transform.gameObject.SetActive(isCurSuit);
            if (isCurSuit)
            {
                PlayerCtrl player = transform.gameObject.GetComponent<PlayerCtrl>();
                player.init();
                player.Dead = true;
                player.setColor(roleColor);
            }
        }
    }

    /// <summary>
    /// Blocks input and dims the screen while the leaderboard reports busy, and restores both when
    /// it clears.
    /// </summary>
    private void onLeaderboardBusy(bool busy)
    {
        base.InputActive = !busy;
        this.m_helfBlack.SetActive(busy);
    }

    private void OnDestroy()
    {
        // Every way out of the menu destroys this page; the leaderboard outlives it.
        if (LeaderboardMgr.Instance != null)
        {
            LeaderboardMgr.Instance.OnBusy -= this.onLeaderboardBusy;
        }
    }

    /// <summary>
    /// Plays the leaving animation and then changes flow to the game. Input and Back are shut off
    /// first, so no page can be opened mid-transition.
    /// </summary>
    private IEnumerator enterGameProc()
    {
        this.m_audio.Stop();
        base.InputActive = false;
        this.m_playerData.save();
        this.m_itemPageShow = false;
        this.m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Game_Start);
        // The handler is removed here as well as in OnDestroy; removing a delegate that isn't
        // subscribed does nothing, so the second removal has no effect.
        if (LeaderboardMgr.Instance != null)
        {
            LeaderboardMgr.Instance.OnBusy -= this.onLeaderboardBusy;
        }
        FlowManager.Instance.ReturnKeyPress = null;
        // The first tween is a 0.25 s jump towards (0, 50, 0), polled each frame until IsPlaying
        // turns false.
        JumpTween jt = this.m_mainRoleRoot.AddComponent<JumpTween>();
        jt.m_targetPos = new Vector3(0f, 50f, 0f);
        jt.m_totalTime = 0.25f;
        jt.play();
        while (jt.IsPlaying)
        {
            yield return 0;
        }
        bool finish = false;
        Vector3 pos = this.m_mainRoleRoot.transform.localPosition;
        // It is followed by a 0.5 s slide 300 units to the right; the finish callback sets a
        // captured flag that the loop below polls.
        TweenPosition tp = TweenPosition.Begin(this.m_mainRoleRoot, 0.5f, pos + new Vector3(300f, 0f, 0f));
        tp.AddOnFinished(delegate
        {
            finish = true;
        });
        while (!finish)
        {
            yield return 0;
        }
        FlowManager.Instance.changeFlow(FlowManager.Flow.Game);
    }

    /// <summary>
    /// Undoes what startPress did when it opened the item page: the label goes back to variant 0,
    /// the start button's depth drops by the same 100 and the four side buttons are re-enabled. The
    /// tutorial shows and hides the item page without startPress raising anything, so the early
    /// return keeps the depth from being lowered with no matching raise.
    /// </summary>
    public void itemPageClose()
    {
        if (this.m_tutorialBusy)
        {
            return;
        }
        this.m_itemPageShow = false;
        GameData.setUILabelTextFromCSV(this.m_startButtonText, 0, string.Empty);
        base.InputActive = true;
        this.m_startButtonSprite.depth -= 100;
        this.m_startButtonText.depth -= 100;
        this.m_iapUIButton.isEnabled = true;
        this.m_achiUIButton.isEnabled = true;
        this.m_settingUIButton.isEnabled = true;
        this.m_rankingUIButton.isEnabled = true;
    }

    /// <summary>
    /// Shared close handler for the dimmed sub-pages. It restores input, the role model, the dim
    /// layer and Back routing, then redraws the suit view from PlayerData, since the suit page can
    /// change CurSuit.
    /// </summary>
    public void subPageClose()
    {
        base.InputActive = true;
        this.m_mainRoleRoot.SetActive(true);
        this.m_helfBlack.SetActive(false);
        FlowManager.Instance.ReturnKeyPress = this.returnKeyPress;
        this.updateSuitInfo();
    }

    /// <summary>
    /// The sub-page buttons share a pattern: ignore the press while input is off, play the click,
    /// disable input, dim the screen, hide the role model, show the page and send Back to it.
    /// </summary>
    public void iapPress(GameObject go)
    {
        if (!base.InputActive)
        {
            return;
        }
        this.m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        base.InputActive = false;
        this.m_mainRoleRoot.SetActive(false);
        this.m_helfBlack.SetActive(true);
        FlowManager.Instance.ReturnKeyPress = this.m_iapPage.returnKeyPress;
        this.m_iapPage.pageShow();
    }

    public void settingPress(GameObject go)
    {
        if (!base.InputActive)
        {
            return;
        }
        this.m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        base.InputActive = false;
        this.m_settingPage.pageShow();
        this.m_mainRoleRoot.SetActive(false);
        this.m_helfBlack.SetActive(true);
        FlowManager.Instance.ReturnKeyPress = this.m_settingPage.returnKeyPress;
    }

    /// <summary>
    /// This handler leaves InputActive alone; the leaderboard's OnBusy events block and restore
    /// input instead. The click is logged even when no leaderboard manager exists.
    /// </summary>
    public void rankingPress(GameObject go)
    {
        if (!base.InputActive)
        {
            return;
        }
        this.m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        if (LeaderboardMgr.Instance != null)
        {
            LeaderboardMgr.Instance.showLeaderboard();
        }
        LogManager.Instance.leaderboardClick();
    }

    /// <summary>
    /// Unlike the other sub-page buttons, this one leaves the role model visible; subPageClose
    /// reactivates it anyway.
    /// </summary>
    public void achievementPress(GameObject go)
    {
        if (!base.InputActive)
        {
            return;
        }
        this.m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        base.InputActive = false;
        this.m_achievementPage.pageShow();
        this.m_helfBlack.SetActive(true);
        FlowManager.Instance.ReturnKeyPress = this.m_achievementPage.returnKeyPress;
    }

    public void selectSuitPress(GameObject go)
    {
        if (!base.InputActive)
        {
            return;
        }
        this.m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        base.InputActive = false;
        this.m_selectSuitPage.pageShow();
        this.m_mainRoleRoot.SetActive(false);
        this.m_helfBlack.SetActive(true);
        FlowManager.Instance.ReturnKeyPress = this.m_selectSuitPage.returnKeyPress;
    }

    public void birdRushPress(GameObject go)
    {
        if (!base.InputActive)
        {
            return;
        }
        this.m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        base.InputActive = false;
        this.m_selectBirdPage.pageShow();
        this.m_mainRoleRoot.SetActive(false);
        this.m_helfBlack.SetActive(true);
        FlowManager.Instance.ReturnKeyPress = this.m_selectBirdPage.returnKeyPress;
    }

    /// <summary>
    /// The start button works in two steps. The first press opens the item page, raises the start
    /// button's sprite and label depth by 100, disables the side buttons and clears InputActive.
    /// The second press starts enterGameProc.
    /// </summary>
    public void startPress(GameObject go)
    {
        // InputActive is false while the item page is open, so m_itemPageShow is what lets the
        // second press through.
        if (!this.m_itemPageShow && !base.InputActive)
        {
            return;
        }
        if (!this.m_itemPageShow)
        {
            this.m_itemPageShow = true;
            this.m_itemPage.pageShow();
            this.m_iapUIButton.isEnabled = false;
            this.m_achiUIButton.isEnabled = false;
            this.m_settingUIButton.isEnabled = false;
            this.m_rankingUIButton.isEnabled = false;
            // Switches the start label to text variant 1; itemPageClose puts back variant 0.
            GameData.setUILabelTextFromCSV(this.m_startButtonText, 1, string.Empty);
            this.m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);
            this.m_startButtonSprite.depth += 100;
            this.m_startButtonText.depth += 100;
            base.InputActive = false;
        }
        else
        {
            base.StartCoroutine(this.enterGameProc());
        }
    }

    /// <summary>
    /// Scripted first-run walkthrough that shows a dialog roughly every 3 seconds. It highlights
    /// the bird rush, suit and achievement buttons in turn by showing their Hint child and raising
    /// their depth by 100, then lowering it again. Input, Back and item-page close handling stay
    /// blocked until the end.
    /// </summary>
    private IEnumerator tutorialProc()
    {
        base.InputActive = false;
        this.m_returnKeyEnable = false;
        this.m_tutorialBusy = true;
        float waitSeconds = 3f;
        this.m_helfBlack.SetActive(true);
        this.m_fxMgr.showFelisDialog(0, 0, this.getDialogText("Dialog_28"));
        yield return new WaitForSeconds(waitSeconds);
        this.m_fxMgr.showFelisDialog(2, 0, this.getDialogText("Dialog_29"));
        yield return new WaitForSeconds(waitSeconds);
        this.m_fxMgr.showFelisDialog(2, 0, this.getDialogText("Dialog_30"));
        GameObject hintGo = Common.deepFind(this.m_birdRushButtonGO, "Hint");
        // Hint is activated before the depth raise and deactivated after the lowering.
        // GetComponentsInChildren skips inactive objects by default, so this order makes Hint get
        // both the +100 and the -100.
        hintGo.SetActive(true);
        this.addObjectSpriteOrder(this.m_birdRushButtonGO, 100);
        yield return new WaitForSeconds(waitSeconds);
        this.m_fxMgr.showFelisDialog(1, 0, this.getDialogText("Dialog_31"));
        yield return new WaitForSeconds(waitSeconds);
        this.m_fxMgr.showFelisDialog(1, 0, this.getDialogText("Dialog_32"));
        yield return new WaitForSeconds(waitSeconds);
        this.m_fxMgr.showFelisDialog(0, 0, this.getDialogText("Dialog_33"));
        this.addObjectSpriteOrder(this.m_birdRushButtonGO, -100);
        hintGo.SetActive(false);
        hintGo = Common.deepFind(this.m_selectSuitButton, "Hint");
        hintGo.SetActive(true);
        this.addObjectSpriteOrder(this.m_selectSuitButton, 100);
        yield return new WaitForSeconds(waitSeconds);
        this.m_fxMgr.showFelisDialog(2, 0, this.getDialogText("Dialog_34"));
        yield return new WaitForSeconds(waitSeconds);
        this.addObjectSpriteOrder(this.m_selectSuitButton, -100);
        hintGo.SetActive(false);
        this.m_fxMgr.showFelisDialog(0, 0, this.getDialogText("Dialog_35"));
        // The item page is shown directly here, not through startPress. The cast that follows
        // requires m_itemPage to be an ItemPage; otherwise the as-cast gives null.
        this.m_itemPage.pageShow();
        (this.m_itemPage as ItemPage).setHintEnable(true);
        yield return new WaitForSeconds(0.5f);
        yield return new WaitForSeconds(waitSeconds);
        this.m_fxMgr.showFelisDialog(2, 0, this.getDialogText("Dialog_36"));
        yield return new WaitForSeconds(waitSeconds);
        this.m_itemPage.pageHide();
        (this.m_itemPage as ItemPage).setHintEnable(false);
        yield return new WaitForSeconds(0.5f);
        this.m_fxMgr.showFelisDialog(0, 0, this.getDialogText("Dialog_37"));
        hintGo = Common.deepFind(this.m_achievementButton, "Hint");
        hintGo.SetActive(true);
        this.addObjectSpriteOrder(this.m_achievementButton, 100);
        yield return new WaitForSeconds(waitSeconds);
        this.m_itemPage.pageHide();
        this.m_fxMgr.showFelisDialog(1, 0, this.getDialogText("Dialog_38"));
        yield return new WaitForSeconds(waitSeconds);
        this.addObjectSpriteOrder(this.m_achievementButton, -100);
        hintGo.SetActive(false);
        this.m_fxMgr.showFelisDialog(2, 0, this.getDialogText("Dialog_39"));
        yield return new WaitForSeconds(waitSeconds);
        this.m_fxMgr.showFelisDialog(1, 0, this.getDialogText("Dialog_40"));
        yield return new WaitForSeconds(waitSeconds);
        this.m_fxMgr.hideFelisDialog();
        base.InputActive = true;
        this.m_helfBlack.SetActive(false);
        // Saving FinishMenuTutorial records completion; clearing the GameData flag stops init from
        // starting the tutorial while it stays false.
        this.m_playerData.FinishMenuTutorial = true;
        this.m_playerData.save();
        GameData.m_playPrestartTutorial = false;
        this.m_returnKeyEnable = true;
        this.m_tutorialBusy = false;
    }

    /// <summary>
    /// Waits until the touch count is exactly one higher than on the previous frame, then waits 0.1
    /// s more. For example, 0 then 1 gives 0 - 1 = -1 and ends the loop, while two fingers landing
    /// in one frame do not.
    /// </summary>
    private IEnumerator anyTapWaiting()
    {
        int count = Input.touchCount;
        while (count - Input.touchCount != -1)
        {
            count = Input.touchCount;
            yield return 0;
        }
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// Shifts the depth of each UISprite and UILabel on the object and its active children; each
    /// raise needs an equal negative call to restore the layering.
    /// </summary>
    private void addObjectSpriteOrder(GameObject go, int depth)
    {
        foreach (UISprite uisprite in go.GetComponentsInChildren<UISprite>())
        {
            uisprite.depth += depth;
        }
        foreach (UILabel uilabel in go.GetComponentsInChildren<UILabel>())
        {
            uilabel.depth += depth;
        }
    }

    /// <summary>
    /// A missing key gives empty dialog text rather than an error.
    /// </summary>
    private string getDialogText(string key)
    {
        if (this.m_allTextCSV.searchKey(key))
        {
            return this.m_allTextCSV.getString();
        }
        return string.Empty;
    }
}
