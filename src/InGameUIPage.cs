/*
 * Runs the in-game HUD page: score, coin, combo and scene-message displays, the pause and resume
 * countdown, the chest and bird reward sequences, and the continue offer shown when a run ends.
 * Gameplay code calls the public setters and starts the coroutines, and button handlers report
 * back through the public Action fields. One m_state value gates input: returnKeyPress and
 * pausePress read it, while the reward sequences, continueProc, the retry paths and the resume
 * countdown set it. continueProc shares m_retryEndPress and m_retryPress with the retry, video and
 * decline handlers, which end its loop and decide how it finishes.
 */
using UnityEngine;
using System.Collections;

public class InGameUIPage : UIPage
{
    /// <summary>
    /// returnKeyPress acts only in Normal, Pause and GameRetry. In every other state the back key
    /// does nothing, including during a reward sequence (GameWait) or the resume countdown
    /// (PauseResume).
    /// </summary>
    public enum UIState
    {
        Normal,
        Pause,
        PauseResume,
        Continue,
        GameWait,
        GameRetry,
        Max
    }

    #region action
    /// <summary>
    /// exitPress invokes this with true.
    /// </summary>
    public System.Action<bool> OnMenuClick;
    public System.Action     OnRetryClick;
    /// <summary>
    /// Fired in both the paid and the video retry paths before the three-second resume countdown.
    /// OnRetryClick and OnVideoRetry fire only after that countdown ends.
    /// </summary>
    public System.Action     OnPreRetry;

    public System.Action     OnVideoButtonClick;
    public System.Action     OnVideoRetry;

    public System.Action     OnPauseClick;
    public System.Action     OnResumeClick;

    public System.Action     OnHeadClick;
    public System.Action     OnPunchClick;
    public System.Action     OnKickClick;

    #endregion

    [Header("______HUD______")]
    public UILabel          m_scoreLabelText;
    public UILabel          m_comboScoreText;
    public UILabel          m_comboNumberText;
    public UILabel          m_sceneNumberText;
    public UILabel          m_sceneMessageText;
    public UILabel          m_sceneSpeedUpText;
    public UILabel          m_scoreTextLable;
    public CountingTween    m_coinText;
    public CountingTween    m_scoreText;
    public UISprite         m_comboBoardSprite;
    public UISprite         m_chestOpenedSprite;

    public GameObject       m_chestClosedGO;
    public GameObject       m_chestOpenedGO;
    public GameObject       m_sceneMessageSpeedUpGO;
                             
    public GameObject       m_hudRootGO;
    public GameObject       m_ComboRootGO;
    public Transform        m_sceneMessageTrans;

    /// <summary>
    /// pageInit captures the combo score label's starting local position, which every jump in
    /// showComboScore starts from. It also caches the label's JumpTween and TimeToDestroy
    /// components, so pageInit must run before showComboScore.
    /// </summary>
    private Vector3          m_comboScorePos;
    private TimeToDestroy    m_comboScoreTTD;
    private JumpTween        m_comboScoreJT;

    [Header("______Pause______")]
    public UILabel          m_resuemButtonText;
    public UILabel          m_pauseMenuText;
    public GameObject       m_pauseGO;
                             
    public GameObject       m_pauseButtonGO;

    [Header("______Chest______")]
    public TranslateTween   m_chestRootTranslate;
    public GameObject       m_chestGO1;
    public GameObject       m_chestGO2;
    public GameObject       m_chestGO3;
    public GameObject       m_birdGO1;
    public GameObject       m_birdGO2;
    public Transform        m_chest1Proxy;
    public Transform        m_chest2Proxy;
    public Transform        m_chest3Proxy;
    public Transform        m_uiCameraTrans;
    public Transform        m_chestRootTrans;

    [Header("______Continue______")]
    public GameObject       m_canRoot;
    public GameObject       m_continueUIRootGO;
    public GameObject       m_connectingGO;
    public Transform        m_riceBallPos;
    public Transform        m_riceBallRoot;
    public Transform        m_freeVideoTrans;
    public Transform        m_connectFailedTrans;
    public AudioSource      m_continueBgmAudio;
    public Animation        m_riceBallAnime;
    public UISprite         m_popcorn;
    public UILabel          m_selsatiaText;
    public UILabel          m_continueTitel;
    public UILabel          m_noContinueButtonText;
    public UILabel          m_connectingText;
    public UILabel          m_connectionFailedText;
    public UILabel          m_videoButtonText;
    public UILabel          m_retryButtonText;
    public UIButton         m_iapButton;

    /// <summary>
    /// Set when the continue offer ends, whether by a paid retry, a watched video or a decline. The
    /// retry handlers return early once it is set.
    /// </summary>
    private bool m_retryEndPress;
    /// <summary>
    /// Set only by the paid and video retry paths. continueProc checks it after its loop and skips
    /// the game-over animation when it is set.
    /// </summary>
    private bool m_retryPress;

    [Header("______ETC______")]
    public UILabel          m_resumeTime;
    public UILabel          m_rushTimeNumber;
    public GameObject       m_black;
    public GameObject       m_notifyGoldBirdIcon;
    public GameObject       m_notifyWarningIcon;
    public GameObject       m_allBlack;

    public UIPage           m_headPage;
    public UIPanel          m_headPanel;

    public UISprite[]       m_unloadSprites;

    /// <summary>
    /// Shared scratch vector. Each use reads a position into it, changes one axis and writes it
    /// back, so its value between uses means nothing.
    /// </summary>
    private Vector3 m_v3Temp = new Vector3();
    private FXManager   m_fxMgr;
    private UIState m_state;
    public UIState State
    {
        get { return m_state; }
        set { m_state = value; }
    }

    /// <summary>
    /// Fills the labels from the CSV text at index 0, hides the combo board and the combo score,
    /// caches the combo tween components and the FXManager used by the button handlers, and
    /// initialises the head page.
    /// </summary>
    public override void pageInit()
    {
        base.pageInit();

        GameData.setUILabelTextFromCSV(m_scoreLabelText, 0);
        GameData.setUILabelTextFromCSV(m_sceneSpeedUpText, 0);
        GameData.setUILabelTextFromCSV(m_sceneMessageText, 0);
        m_comboBoardSprite.gameObject.SetActive(false);

        m_comboScoreText.gameObject.SetActive(false);
        m_comboScorePos = m_comboScoreText.transform.localPosition;
        m_comboScoreJT = m_comboScoreText.gameObject.GetComponent<JumpTween>();
        m_comboScoreTTD = m_comboScoreText.gameObject.GetComponent<TimeToDestroy>();

        GameData.setUILabelTextFromCSV(m_pauseMenuText, 0);
        GameData.setUILabelTextFromCSV(m_resuemButtonText, 0);

        GameData.setUILabelTextFromCSV(m_selsatiaText, 0);
        GameData.setUILabelTextFromCSV(m_continueTitel, 0);
        GameData.setUILabelTextFromCSV(m_noContinueButtonText, 0);
        GameData.setUILabelTextFromCSV(m_connectingText, 0);
        GameData.setUILabelTextFromCSV(m_connectionFailedText, 0);
        GameData.setUILabelTextFromCSV(m_videoButtonText, 0);
        GameData.setUILabelTextFromCSV(m_retryButtonText, 0);

        m_headPage.pageInit();
        m_fxMgr = FXManager.Instance;
        m_scoreText.SpeedRatio = 2;
    }

    /// <summary>
    /// The back key pauses from Normal, resumes from Pause and declines the continue offer from
    /// GameRetry.
    /// </summary>
    public override void returnKeyPress()
    {
        if(m_state == UIState.Normal )
        {
            pausePress();
        }
        else if(m_state == UIState.Pause)
        {
            resumePress();
        }
        else if (m_state == UIState.GameRetry)
        {
            noRetryPress();
        }
    }

    #region Public

    /// <summary>
    /// Replaces the score caption with the "BirdSceneText" CSV entry and disables the score
    /// counting tween component.
    /// </summary>
    public void birdInit()
    {
        CSVLoader csv = GameData.m_allTextCSV;
        csv.searchKey("BirdSceneText");
        m_scoreLabelText.text = csv.getString();

        m_scoreText.enabled = false;
    }

    public void setCoin(int coin)
    {
        m_coinText.setValue(coin, true);
    }

    public void setScore(int value)
    {
        m_scoreText.setValue(value, true);
    }

    public void setSceneNumber(string str)
    {
        m_scoreTextLable.text = str;
    }
    
    /// <summary>
    /// The board appears only for combos above 1, so a combo of 1 hides it. The number is updated
    /// even while the board is hidden.
    /// </summary>
    public void setCombo(int combo)
    {
        m_comboBoardSprite.gameObject.SetActive(combo > 1);
        m_comboNumberText.text = combo.ToString();
    }

    /// <summary>
    /// Each call restarts the jump from the cached position and restarts the timer with
    /// HitScoreStayTime, so a new hit replaces the animation of the previous one.
    /// </summary>
    public void showComboScore(int score)
    {
        m_comboScoreText.gameObject.SetActive(true);
        m_comboScoreText.text = score.ToString();

        m_comboScoreJT.m_totalTime = GameData.HitScoreJumpTime;
        m_comboScoreJT.reset();
        m_comboScoreJT.play(m_comboScorePos);

        m_comboScoreTTD.m_time = GameData.HitScoreStayTime;        
        m_comboScoreTTD.start();
    }

    /// <summary>
    /// Slides the message from MessageHidePos to MessageShowPos over MessageUPTime, holds it, then
    /// slides it back over MessageDownTime. InverseLerp clamps, so the last frame lands exactly on
    /// the target. For example, with MessageUPTime 0.5 and timer 0.25, ratio is 0.5 and the message
    /// is halfway.
    /// </summary>
    public IEnumerator showSceneMessage(int sceneIndex , bool withSpeed = false)
    {
        m_sceneNumberText.text = sceneIndex.ToString();
        m_sceneMessageSpeedUpGO.SetActive(withSpeed);

        float timer = 0.0f;
        float ratio = 0.0f;
        while (timer < GameData.MessageUPTime)
        {
            timer += Time.deltaTime;
            ratio = Mathf.InverseLerp(0.0f, GameData.MessageUPTime, timer);
            m_sceneMessageTrans.localPosition = Vector3.Lerp(GameData.MessageHidePos, GameData.MessageShowPos, ratio);
            yield return new WaitForEndOfFrame();
        }

        // With the speed flag set, the hold becomes MessageSpeedShowTimes rounds of showing the
        // speed-up object for MessageSpeedStayTime and hiding it for MessageSpeedHideTime. A count
        // of 0 skips the rounds and gives no hold at all, and the object stays shown from the
        // start.
        if (withSpeed)
        {
            int showTimes = 0;
            while (showTimes != GameData.MessageSpeedShowTimes)
            {
                showTimes++;
                m_sceneMessageSpeedUpGO.SetActive(true);
                yield return new WaitForSeconds(GameData.MessageSpeedStayTime);
                m_sceneMessageSpeedUpGO.SetActive(false);
                yield return new WaitForSeconds(GameData.MessageSpeedHideTime);
            }
        }
        else
        {
            yield return new WaitForSeconds(GameData.MessageStayTime);
        }
        timer = 0.0f;
        ratio = 0.0f;

        while (timer < GameData.MessageDownTime)
        {
            timer += Time.deltaTime;
            ratio = Mathf.InverseLerp(0.0f, GameData.MessageDownTime, timer);
            m_sceneMessageTrans.localPosition = Vector3.Lerp(GameData.MessageShowPos, GameData.MessageHidePos, ratio);
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// The state is GameWait for the whole sequence and the pause button is hidden. Stages start
    /// after 2.8 s, +1 s and +2.5 s, and cleanup follows 4 s later, about 10.3 s in total.
    /// chestIndex -1 means no reward: the third wait drops to 1.5 s and the third chest is never
    /// shown, about 9.3 s in total.
    /// </summary>
    public IEnumerator openChestProc( int chestIndex , float speed)
    {
        m_pauseButtonGO.SetActive(false);
        m_chestRootTranslate.m_velocity.x = speed;
        
        m_state = UIState.GameWait;

        yield return new WaitForSeconds(2.8f);
        FXManager fxMgr = FXManager.Instance;
        fxMgr.playAudioEffect(FXManager.AudioEffectType.Keyti_Apper);

        // The translate tween takes its x velocity from speed, but it starts only after the first
        // wait. closeChestProc disables it again and resets the chest root's x.
        m_chestRootTranslate.enabled = true;

        m_chestGO1.SetActive(true);
        m_chestGO1.animation.Play();
        // Each proxy keeps its y and z, and its x is placed relative to the UI camera: OFFSETX to
        // the right for the first and third stages, centred for the second.
        m_v3Temp = m_chest1Proxy.position;
        float OFFSETX = 0.32f;
        m_v3Temp.x = m_uiCameraTrans.position.x + OFFSETX;
        m_chest1Proxy.position = m_v3Temp;

        float totalTime = 1.0f;
        yield return new WaitForSeconds(totalTime);

        fxMgr.playAudioEffect(FXManager.AudioEffectType.Unlock);
        m_chestGO2.SetActive(true);
        m_chestGO2.animation.Play();
        m_v3Temp = m_chest2Proxy.position;
        m_v3Temp.x = m_uiCameraTrans.position.x;
        m_chest2Proxy.position = m_v3Temp;

        totalTime = chestIndex == -1 ? 1.5f : 2.5f;
        yield return new WaitForSeconds(totalTime);
        if( chestIndex != -1)
        {
            // Indices 0 to 2 pick sounds by adding the index to Get_Dash, so those sounds must
            // follow Get_Dash in the enum. Any higher index plays ArmorX2.
            if(chestIndex < 3)
            {
                fxMgr.playAudioEffect(FXManager.AudioEffectType.Get_Dash + chestIndex);
            }
            else
            {
                fxMgr.playAudioEffect(FXManager.AudioEffectType.ArmorX2);

            }

            // Shows only the child named "OpenChest_3_" plus the index inside the third chest
            // object.
            Common.setChildInaciveButThis(m_chestGO3, "OpenChest_3_" + chestIndex.ToString());

            m_chestGO3.SetActive(true);
            m_v3Temp = m_chest3Proxy.position;
            m_v3Temp.x = m_uiCameraTrans.position.x + OFFSETX;
            m_chest3Proxy.position = m_v3Temp;
        }
 
        yield return new WaitForSeconds(4.0f);
        closeChestProc();
        m_pauseButtonGO.SetActive(true);
        m_state = UIState.Normal;

        yield return null;
    }

    /// <summary>
    /// Follows the same timeline as openChestProc, using the bird objects, a fixed 2.5 s third wait
    /// and the "Bird_2" child of the third chest object. It plays the punch sound in place of an
    /// item sound.
    /// </summary>
    public IEnumerator birdChangeSceneProc(float speed)
    {
        m_pauseButtonGO.SetActive(false);
        m_chestRootTranslate.m_velocity.x = speed;

        m_state = UIState.GameWait;

        yield return new WaitForSeconds(2.8f);
        FXManager fxMgr = FXManager.Instance;
        fxMgr.playAudioEffect(FXManager.AudioEffectType.Keyti_Apper);

        m_chestRootTranslate.enabled = true;

        m_birdGO1.SetActive(true);
        m_birdGO1.animation.Play();
        m_v3Temp = m_chest1Proxy.position;
        float OFFSETX = 0.32f;
        m_v3Temp.x = m_uiCameraTrans.position.x + OFFSETX;
        m_chest1Proxy.position = m_v3Temp;

        float totalTime = 1.0f;
        yield return new WaitForSeconds(totalTime);

        fxMgr.playAudioEffect(FXManager.AudioEffectType.Unlock);
        m_birdGO2.SetActive(true);
        m_birdGO2.animation.Play();
        m_v3Temp = m_chest2Proxy.position;
        m_v3Temp.x = m_uiCameraTrans.position.x;
        m_chest2Proxy.position = m_v3Temp;

        totalTime =  2.5f;
        yield return new WaitForSeconds(totalTime);

        fxMgr.playPunch4Audio();

        Common.setChildInaciveButThis(m_chestGO3, "Bird_2");

        m_chestGO3.SetActive(true);
        m_v3Temp = m_chest3Proxy.position;
        m_v3Temp.x = m_uiCameraTrans.position.x + OFFSETX;
        m_chest3Proxy.position = m_v3Temp;


        yield return new WaitForSeconds(4.0f);
        closeChestProc();
        m_pauseButtonGO.SetActive(true);
        m_state = UIState.Normal;

        yield return null;
    }

    /// <summary>
    /// Continue offer loop, running until m_retryEndPress is set by retry, a watched video or
    /// decline. A video is offered only while m_videoAdRemind is positive, and each offer uses one
    /// up even if no video is watched.
    /// </summary>
    public IEnumerator continueProc()
    {
        // The purchase button stays disabled throughout the offer.
        m_iapButton.isEnabled = false;
        m_state = UIState.GameRetry;
        m_retryEndPress = false;
        m_retryPress = false;

        bool hasVideo = false;
        if (GameData.m_videoAdRemind > 0)
        {
            hasVideo = true;
            GameData.m_videoAdRemind--;
        }
        else
        {
            // Without a video the rice ball moves to m_riceBallPos and the can root is hidden. The
            // loop below then only waits for a retry or a decline.
            m_riceBallRoot.position = m_riceBallPos.position;
            m_canRoot.SetActive(false);
        }

        // Resets both button positions to hidden height and re-enables the rice ball's kinematic
        // state before the offer starts.
        setContinueEnable(true);
        m_riceBallAnime.Play();

        float popcornTimer = 0.0f;
        float popcornTimeMax = AdManager.Instance.VideoAdAvailable ? GameData.HasVideoTime : GameData.NoVideoTime;
        float flashTimer = 0.0f;
        float flashTimeMax = GameData.ConnectingFlashTime;

        float buttonRiseTimer = 0.0f;
        float buttonRiseTimeMax = GameData.PopcornButtonRiseTime;
        
        // With a video, the connecting indicator toggles every ConnectingFlashTime until
        // popcornTimeMax passes. The chosen button then rises from hidden to shown height over
        // PopcornButtonRiseTime, and the popcorn fades only if an ad is available. For example,
        // with a rise time of 0.5 and buttonRiseTimer 0.25, ratio is 0.5, the button is halfway up
        // and the popcorn alpha is 0.5.
        while (!m_retryEndPress)
        {                
            if (hasVideo)
            {
                popcornTimer += Time.deltaTime;
                if (popcornTimer < popcornTimeMax)
                {
                    flashTimer += Time.deltaTime;
                    if (flashTimer > flashTimeMax)
                    {
                        flashTimer = 0.0f;
                        m_connectingGO.SetActive(!m_connectingGO.activeSelf);
                    }
                    yield return new WaitForEndOfFrame();
                }
                else
                {
                    m_connectingGO.SetActive(false);
                    buttonRiseTimer += Time.deltaTime;
                    // The position is read from the free-video button even when the connect-failed
                    // button moves. setContinueEnable gives both buttons the same position, so
                    // they share x and z.
                    m_v3Temp = m_freeVideoTrans.localPosition;
                    Transform moveTrans = AdManager.Instance.VideoAdAvailable ? m_freeVideoTrans : m_connectFailedTrans;
                    Color color = m_popcorn.color;

                    if (buttonRiseTimer < buttonRiseTimeMax)
                    {
                        float ratio = Mathf.InverseLerp(0.0f, buttonRiseTimeMax, buttonRiseTimer);
               
                        m_v3Temp.y = Mathf.Lerp(GameData.PopcornButtonHideHight, GameData.PopcornButtonShowHight, ratio);
                        moveTrans.localPosition = m_v3Temp;
                        if (AdManager.Instance.VideoAdAvailable)
                        {
                            color.a = 1.0f - ratio;
                            m_popcorn.color = color;
                        }
                                  
                        yield return new WaitForEndOfFrame();
                    }
                    else
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }                 
            }
            else
            {
                yield return new WaitForEndOfFrame();
            }           
        }
        // A paid or video retry leaves here, and its own coroutine resumes play.
        if( m_retryPress )
        {
            yield break;
        }

        FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Game_Over);
       
        // On a decline the rice ball stops being kinematic so physics moves it. Its z angle then
        // closes 35% of the remaining gap to -45 on each frame for 2 s, for example 0, -15.75,
        // -26.0 and so on. The easing depends on frame rate, not time.
        m_riceBallAnime.gameObject.rigidbody2D.isKinematic = false;
        float timer = 2.0f;

        Transform riceballTrans = m_riceBallAnime.gameObject.transform;
        Vector3 eulerAngle = riceballTrans.eulerAngles;
        m_riceBallAnime.Stop();

        while (timer > 0.0f)
        {
            timer -= Time.deltaTime;
            eulerAngle.z = Mathf.Lerp(eulerAngle.z, -45.0f, 0.35f);
            riceballTrans.eulerAngles = eulerAngle;
            
            yield return new WaitForEndOfFrame();
        }

        m_allBlack.SetActive(false);
        yield return new WaitForSeconds(0.2f);
    }

    /// <summary>
    /// Called with true at the start of continueProc and with false by both retry paths. The music
    /// plays only when enabling, but its AudioSource is switched to the music setting either way.
    /// Both offer buttons return to hidden height, and the rice ball returns to its local origin as
    /// kinematic.
    /// </summary>
    public void setContinueEnable(bool enable)
    {
        showHead(enable);
        m_continueUIRootGO.SetActive(enable);
        if (enable)
        {
            m_continueBgmAudio.Play();
        }
        m_continueBgmAudio.enabled = GameData.m_musicEanble;
        m_riceBallAnime.gameObject.transform.localPosition = Vector3.zero;
        m_riceBallAnime.gameObject.rigidbody2D.isKinematic = true;

        m_v3Temp = m_freeVideoTrans.localPosition;
        m_v3Temp.y = GameData.PopcornButtonHideHight;
        m_freeVideoTrans.localPosition = m_v3Temp;
        m_connectFailedTrans.localPosition = m_v3Temp;

        m_connectingGO.SetActive(true);
    }

    /// <summary>
    /// The gold bird and warning icons share showNotifyIcon and its gold-bird timings.
    /// </summary>
    public void showNotifyBirdIcon()
    {
        StartCoroutine(showNotifyIcon(m_notifyGoldBirdIcon));
    }

    public void showWarningIcon()
    {
        StartCoroutine(showNotifyIcon(m_notifyWarningIcon));
    }

    public void setRushTimeEnable(bool enable)
    {
        m_rushTimeNumber.gameObject.SetActive( enable );
    }

    public void setRushTime(int number)
    {
        m_rushTimeNumber.text = number.ToString();
    }

    public void setHudEnable(bool value)
    {
        m_hudRootGO.SetActive(value);
    }

    public void showLocks()
    {
        m_chestClosedGO.SetActive(true);
    }

    public void pauseButtonEnable(bool value)
    {
        m_pauseButtonGO.SetActive(value);
    }

    public void setComboEanble( bool enable )
    {
        m_ComboRootGO.SetActive(enable);
    }
    
    /// <summary>
    /// Acts only if the closed chest icon is active in the hierarchy. Without a prior showLocks, or
    /// while a parent such as the HUD root is hidden, this does nothing.
    /// </summary>
    public void unlock()
    {
        if (m_chestClosedGO.activeInHierarchy )
        {
            StartCoroutine(openChestIcon());
        }
    }

    /// <summary>
    /// Unloads the main texture of each listed sprite and skips sprites that have none.
    /// </summary>
    public void destroy()
    {
        foreach (UISprite sprite in m_unloadSprites)
        {
            if (sprite.mainTexture)
            {
                Resources.UnloadAsset(sprite.mainTexture);
            }
        }
    }

    #endregion

    # region UI callback

    /// <summary>
    /// Rejects only Pause and PauseResume. Any other state is replaced with Pause, and OnPauseClick
    /// fires after the pause menu and the dimming object are shown.
    /// </summary>
    public void pausePress()
    {
        if (m_state == UIState.Pause || m_state == UIState.PauseResume )
        {
            return;
        }
        m_state = UIState.Pause;
        m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        m_pauseGO.SetActive(true);
        m_black.SetActive(true);
        if (null != OnPauseClick)
        {
            OnPauseClick();
        }
    }

    /// <summary>
    /// Accepted only from Pause. Setting PauseResume at the start of the countdown blocks repeated
    /// presses.
    /// </summary>
    public void resumePress()
    {
        if (m_state != UIState.Pause)
        {
            return;
        }
        m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        StartCoroutine(resumeCoroutine());      
    }

    public void exitPress()
    {
        if (null != OnMenuClick)
        {
            OnMenuClick(true);
        }
    }

    /// <summary>
    /// Ignored once the offer has ended. If no OnRetryClick handler is set, pressing retry does
    /// nothing.
    /// </summary>
    public void retryPress()
    { 
        if (m_retryEndPress)
        {
            return;
        }
        if (null != OnRetryClick)
        {
            StartCoroutine(retryPressCorotine());
        }
    }

    /// <summary>
    /// onVideoFinished ends the offer only after the ad reports completion. Until then continueProc
    /// keeps looping, because nothing here sets m_retryEndPress. The state becomes Normal only when
    /// OnVideoButtonClick is set.
    /// </summary>
    public void videoPress()
    {
        AdManager.Instance.showVideoAd(onVideoFinished);
        FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        m_continueBgmAudio.Stop();
        if (null != OnVideoButtonClick)
        {
            OnVideoButtonClick();
            m_state = UIState.Normal;
        }
    }

    /// <summary>
    /// Sets only the end flag and leaves m_retryPress clear, so continueProc goes on to the
    /// game-over animation.
    /// </summary>
    public void noRetryPress()
    {
        if (m_retryEndPress)
        {
            return;
        }
        m_retryEndPress = true;
    }

    /// <summary>
    /// Counts down from 3 with the label showing (int)timer + 1. For example, timer 2.4 shows "3"
    /// and 0.3 shows "1". On the last frame timer is slightly negative, the cast truncates toward
    /// zero and the label shows "1", so "0" never appears. OnResumeClick fires after the countdown,
    /// then the dimming is removed and the state returns to Normal.
    /// </summary>
    private IEnumerator resumeCoroutine()
    {
        m_state = UIState.PauseResume;

        m_pauseGO.SetActive(false);
        float timer = 3.0f;
        m_resumeTime.gameObject.SetActive(true);

        while (timer >= 0.0f)
        {
            timer -= Time.deltaTime;
            m_resumeTime.text = ((int)timer + 1).ToString();
            yield return new WaitForEndOfFrame();
        }      
        m_resumeTime.gameObject.SetActive(false);
        FXManager.Instance.screenToValue(false, 0.5f, 1.0f);
        if (null != OnResumeClick)
        {
            OnResumeClick();
        }
        m_black.SetActive(false);
        m_state = UIState.Normal;
    }

    /// <summary>
    /// Resets the chest root's local x to 0 and disables its translate tween, so the next reward
    /// sequence starts from the same place.
    /// </summary>
    private void closeChestProc()
    {
        m_chestRootTranslate.enabled = false;

        m_chestGO1.SetActive(false);
        m_chestGO2.SetActive(false);
        m_chestGO3.SetActive(false);
        m_birdGO1.SetActive(false);
        m_birdGO2.SetActive(false);

        m_v3Temp = m_chestRootTrans.localPosition;
        m_v3Temp.x = 0.0f;
        m_chestRootTrans.localPosition = m_v3Temp;
    }

    private void showHead( bool value )
    {
        m_headPanel.enabled = value;
    }

    /// <summary>
    /// Blinks the icon NotifyGoldBirdFlashTimes times, with a warning sound at each show and
    /// NotifyGoldBirdFlashTime spent each on and off, then holds it for NotifyGoldBirdTime. For
    /// example, 3 flashes of 0.2 s give 1.2 s of blinking.
    /// </summary>
    private IEnumerator showNotifyIcon(GameObject notifyObject)
    {
        float timer = 0.0f;
        float flashTimes = 0;
        while (flashTimes < GameData.NotifyGoldBirdFlashTimes)
        {
            notifyObject.SetActive(true);
            FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Warning);
            while (timer < GameData.NotifyGoldBirdFlashTime)
            {
                timer += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            notifyObject.SetActive(false);
            timer = 0.0f;
            while (timer < GameData.NotifyGoldBirdFlashTime)
            {
                timer += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            timer = 0.0f;
            flashTimes++;
        }

        notifyObject.SetActive(true);
        yield return new WaitForSeconds(GameData.NotifyGoldBirdTime);
        notifyObject.SetActive(false);
    }

    /// <summary>
    /// Fades the opened sprite's alpha from 1 to 0 over 2 s. It then restores alpha 1 before hiding
    /// the object, so the next showing starts opaque.
    /// </summary>
    private IEnumerator openChestIcon()
    {
        m_chestOpenedGO.SetActive(true);
        m_chestClosedGO.SetActive(false);

        float timeLength = 2.0f;
        float timer = 0.0f;
        Color color = m_chestOpenedSprite.color;
        color.a = 1.0f;
        m_chestOpenedSprite.color = color;         
        while (timer < timeLength)
        {
            timer += Time.deltaTime;
            color.a = Mathf.Lerp(1.0f, 0.0f, Mathf.InverseLerp(0.0f, timeLength, timer));
            m_chestOpenedSprite.color = color;
          
            yield return new WaitForEndOfFrame();
        }
        color.a = 1.0f;
        m_chestOpenedSprite.color = color;      
        m_chestOpenedGO.SetActive(false);                  
    }

    private void onVideoFinished()
    {
        StartCoroutine(onVideoFinishedCorotine());
    }

    private IEnumerator onVideoFinishedCorotine()
    {      
        // Ends continueProc's loop as a paid retry does, skipping the game-over animation.
        m_retryEndPress = true;
        m_retryPress = true;
        setContinueEnable(false);
        if (null != OnPreRetry)
        {
            OnPreRetry();
        }
        m_black.SetActive(true);
        // Waits for the full resume countdown before OnVideoRetry fires. The pause button comes
        // back only when that handler is set.
        yield return StartCoroutine(resumeCoroutine());
        if (null != OnVideoRetry)
        {
            OnVideoRetry();
            pauseButtonEnable(true);
        }
        m_black.SetActive(false);
    }

    /// <summary>
    /// Needs an internet connection and at least one rice ball, otherwise only the network error is
    /// shown. On a failed time read the overlays are removed and the flags stay clear, so the
    /// continue offer keeps running and retry can be pressed again.
    /// </summary>
    private IEnumerator retryPressCorotine()
    {
        PlayerData playerData = PlayerData.Instance;

        if (!Common.hasInternet() ||
            playerData.CurRiceBallNumber < 1)
        {
            m_fxMgr.showNetErrorMessage(null);
            yield break;
        }

        m_fxMgr.setLoadingEnable(true);
        m_fxMgr.screenToValue(true, 0.8f, 1.0f);
        // The response is used only for the server time read by Common.tryGetServerTime, which
        // dates the rice-ball use.
        WWW www = new WWW("http://www.google.com");
        while (!www.isDone)
        {
            yield return new WaitForEndOfFrame();
        }

        System.DateTime curTime;
        // A missing or unreadable Date header is handled as a network error.
        if (Common.tryGetServerTime(www, out curTime))
        {
            playerData.useRiceBall(1, curTime);
            playerData.save();
        }
        else
        {
            m_fxMgr.showNetErrorMessage(null);
            m_fxMgr.setLoadingEnable(false);
            m_fxMgr.screenToBlack(false);
            yield break;
        }
        m_state = UIState.Normal;
        // Setting both flags makes continueProc leave its loop without the game-over animation.
        // OnRetryClick fires only after the countdown below.
        m_retryEndPress = true;
        m_retryPress = true;        
        setContinueEnable(false);
        pauseButtonEnable(true);
        m_fxMgr.setLoadingEnable(false);
        m_fxMgr.screenToBlack(false);
        m_black.SetActive(true);
        if (null != OnPreRetry)
        {
            OnPreRetry();
        }
        yield return StartCoroutine(resumeCoroutine());
        if (null != OnRetryClick)
        {
            OnRetryClick();
        }
    }

    #endregion
}
