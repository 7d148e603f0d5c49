/*
 * Drives the in-game HUD and the end-of-run screens: Start subscribes private handlers to the
 * click components, and those handlers raise the public delegate fields that the game logic
 * assigns. Longer sequences run as coroutines: the continue choice, the reward tally, the chest
 * opening, the resume countdown, scene messages and notification flashes. A private State value
 * records the current phase. returnKeyPress routes the back key by that phase, and pauseClick
 * refuses to pause while paused or waiting. The public coroutines are started by the caller and
 * set the state themselves. The scratch vector m_v3Temp is shared by many methods and is only
 * valid right after it is written.
 */
using UnityEngine;
using System.Collections;

//游戏进行中UI，标题菜单UI不是这个类，
//它属于第一场景控制范畴
public class InGameUICtr : MonoSingleton<InGameUICtr>
{
	/// <summary>
	/// Phases that the back key and pause button react to. GameRetry is set by continueProc and
	/// GameRewarding by the reward coroutines. GameRewarded is set at the end of rewardProc.
	/// GameWait is set during the chest sequence and the resume countdown, so pauseClick is ignored
	/// there.
	/// </summary>
	private enum State
	{
		GamePlaying, 
		GamePause, 
		GameRetry, 
		GameRewarding, 
		GameRewarded,
		GameWait
	}
	
	/// <summary>
	/// Asked when retry is clicked during the continue choice; only a true result hides the
	/// continue UI and shows the pause button again.
	/// </summary>
	public System.Func<bool> OnRetryClick;
	
	/// <summary>
	/// Raised after freeVideoClick has asked AdManager to show a video; when a handler is set, the
	/// state also returns to GamePlaying.
	/// </summary>
	public System.Action OnVideoButtonClick;
	/// <summary>
	/// Raised from onVideoFinished, the callback handed to AdManager.showVideoAd.
	/// </summary>
	public System.Action OnVideoRetry;
	
	public System.Action OnPauseClick;
	public System.Action OnResumeClick;
	/// <summary>
	/// The argument is true when the menu is reached from the pause page and false when it is
	/// reached from the reward screen.
	/// </summary>
	public System.Action<bool> OnMenuClick;
	
	/// <summary>
	/// The attack callbacks fire on button press, not on release; release only restores the button
	/// sprite.
	/// </summary>
	public System.Action OnHeadClick;
	public System.Action OnPunchClick;
	public System.Action OnKickClick;
	
	private State m_state;
	//-------------------------------
	public GameObject m_gameOverUIRootGO;
	public GameObject m_continueUIRootGO;
	public GameObject m_comboRootGO;
	public GameObject m_disTitle;
	public GameObject m_pauseRoot;
	public GameObject m_chestGO1;
	public GameObject m_chestGO2;
	public GameObject m_chestGO3;
	
	public GameObject m_headGO;
	public GameObject m_canRoot;
	public GameObject m_playerModelRoot;
	public GameObject m_newRecordGO;
	public GameObject m_sceneMessageSpeed;
	public GameObject m_rewardCoinEffect;
	public GameObject m_connectingGO;
	
	public GameObject m_hudRootGO;
	public GameObject m_attackButRootGO;
	
	public GameObject m_notifyGoldBirdIcon;
	public GameObject m_notifyWarningIcon;
	
	public Transform m_chestRootTrans;
	public Transform m_chest1Proxy;
	public Transform m_chest2Proxy;
	public Transform m_chest3Proxy;
	
	public UINumber m_disUINumber;
	public UINumber  m_coin;
	public UINumber m_coinScore;
	public UINumber m_suit;
	public UINumber m_suitScore;
	public UINumber m_totalScore;
	public UINumber m_totalCoin;
	public UINumber m_continueCoin;
	
	public UINumber m_scoreUI;
	public UINumber m_coinUI;
	public UINumber m_comboUI;
	public UINumber m_comboScore;
	public UINumber m_coinBouns;
	public UINumber m_scoreBouns;
	public UINumber m_resumeNumber;
	public UINumber m_rushTimeNumber;
	public UINumber m_sceneMessageIndex;
	
	public Transform m_riceBallPos;
	public Transform m_riceBallRoot;
	public Transform m_uiCameraTrans;
	public Transform m_headCoinIconTrans;
	public Transform m_rewardCoinIconTrans;
	public Transform m_sceneMessageTrans;
	public Transform m_freeVideoTrans;
	public Transform m_connectFailedTrans;
	
	public SpriteRenderer m_comboBoard;
	public SpriteRenderer m_popcorn;
	
	public SpriteEffect m_suitIcon;
	public SpriteEffect m_headButEffect;
	public SpriteEffect m_punchButEffect;
	public SpriteEffect m_kickButEffect;
	public SpriteEffect m_chest3SE;
	public SpriteEffect[] m_locks;
	
	public ClickBehaviour m_menuClickBe;
	public ClickBehaviour m_menuBirdClickBe;
	public ClickBehaviour m_retryClickBe;
	public ClickBehaviour m_pauseClickBe;
	public ClickBehaviour m_resumeClickBe;
	public ClickBehaviour m_pauseToMenuClickBe;
	public ClickBehaviour m_retryEndBe;
	public ClickBehaviour m_freeVideoBe;
	
	public ClickBehaviour m_headClikBe;
	public ClickBehaviour m_punchClikBe;
	public ClickBehaviour m_kickClikBe;
	
	public Camera m_camera;
	public Animation m_riceBallAnime;
	public Animation m_coinAnime;
	
	public AudioSource m_rewardBgmAudio;
	public AudioSource m_continueBgmAudio;
	
	public TranslateTween m_chestRootTranslate;
	
	public BirdRewardPage m_birdRewardPage;
	
	//-------------------------------
	private int m_lockNumber;
	/// <summary>
	/// True only while continueProc waits for the player's choice; retryClick does nothing outside
	/// that window.
	/// </summary>
	private bool m_retryEnable;

	/// <summary>
	/// Set by retryEndClick, from the button or the back key in GameRetry, and polled each frame by
	/// continueProc to end its wait loop.
	/// </summary>
	private bool m_retryEndPress;
	
	//战斗力数值显示相关
	private Vector3 m_comboScorePos;
	/// <summary>
	/// Both components are looked up once in Start and reused by every showComboScore call.
	/// </summary>
	private TimeToDestroy m_comboScoreTTD;
	private JumpTween m_comboScoreJT;
	
	/// <summary>
	/// The chest root moves left at base plus float speed: -5 + 0.5 = -4.5 at start.
	/// addChestRootSpeed scales only the base part.
	/// </summary>
	private float m_baseChestSpeed = -5f;
	private float m_floatChestSpeed_o = 0.5f;
	
	/// <summary>
	/// Created lazily by initPlayerModel the first time birdRewardProc runs, then reused.
	/// </summary>
	private GameObject m_mainRoleGO;
	/// <summary>
	/// Scratch vector overwritten by many methods; read it only right after setting it.
	/// </summary>
	private Vector3 m_v3Temp = new Vector3();
	
	//-------------------------------
	public int TotalScore{get;set;}
	
	//-------------------------------
	
	
	void Start()
	{
		// Handlers are attached here, so clicks before Start reach none of the delegates.
		m_retryClickBe.OnClick+= retryClick;
		m_pauseClickBe.OnClick+=pauseClick;
		m_pauseToMenuClickBe.OnClick+=pauseToMenuClick;
		m_resumeClickBe.OnClick+=resume;
		m_retryEndBe.OnClick += retryEndClick;
		
		m_freeVideoBe.OnClick += freeVideoClick;
		
		// Coin counting plays the coin animation; the end event schedules its stop.
		m_coinUI.OnUpdateNumberEnd += coinUpdateEnd;
		m_coinUI.OnUpdateNumberStart += coinUpdateStart;
		
		m_headClikBe.OnUp += headButUp;
		m_punchClikBe.OnUp += punchButUp;
		m_kickClikBe.OnUp += kickButUp;
		
		m_headClikBe.OnPress += headButPress;
		m_punchClikBe.OnPress += punchButPress;
		m_kickClikBe.OnPress += kickButPress;
		
		// Scales the orthographic size by the screen's height/width relative to 16:9 (times 0.5625),
		// so a 9:16 portrait screen keeps the authored size and a taller one zooms out; a 1080x2340
		// screen gives a factor of about 1.219.
		m_camera.orthographicSize = m_camera.orthographicSize*((float)Screen.height/Screen.width)*0.5625f;
		m_camera.backgroundColor = Color.black;
		
		m_state = State.GamePlaying;
		
		// Same speed formula as addChestRootSpeed with a speed ratio of 1: -4.5.
		m_chestRootTranslate.m_velocity.x = m_baseChestSpeed+m_floatChestSpeed_o;
		
		// The combo score's authored position is the origin for every jump in showComboScore.
		m_comboScorePos = m_comboScore.transform.localPosition;
		m_comboScoreJT = m_comboScore.gameObject.GetComponent<JumpTween>();
		m_comboScoreTTD = m_comboScore.gameObject.GetComponent<TimeToDestroy>();
	}
	
	/// <summary>
	/// Sprite 1 is the pressed look; headButUp puts back sprite 0.
	/// </summary>
	private void headButPress()
	{
		m_headButEffect.changeSprite(1);
		if (OnHeadClick != null)
			OnHeadClick();
	}
	
	private void punchButPress()
	{
		m_punchButEffect.changeSprite(1);
		if (OnPunchClick != null)
			OnPunchClick();
	}
	
	private void kickButPress()
	{
		m_kickButEffect.changeSprite(1);
		if (OnKickClick != null)
			OnKickClick();
	}
	
	void Update()
	{
	}
	
	private void coinUpdateStart()
	{
		m_coinAnime.Play();
	}
	
	private void coinUpdateEnd()
	{
		// Cancelling first restarts the delay on every update end, so rapid coin changes keep the
		// animation running until GameData.CoinAnimeTime after the last one.
		CancelInvoke("coinAnimeStop");
		Invoke("coinAnimeStop", GameData.CoinAnimeTime);
	}
	
	private void coinAnimeStop()
	{
		// Rewinds the "coin_UI" state to its start before stopping.
		m_coinAnime["coin_UI"].time = 0;
		m_coinAnime.Stop();
	}
	
	//------------------------------------------------
	
	//显示激光鸟走失通知按钮
	public void showNotifyBirdIcon()
	{
		// Each call starts its own coroutine, so overlapping calls toggle the same icon
		// independently.
		StartCoroutine(showNotifyIcon(m_notifyGoldBirdIcon));
	}
	
	//显示hud上的警告按钮
	public void showWarningIcon()
	{
		StartCoroutine(showNotifyIcon(m_notifyWarningIcon));
	}
	
	//设置hud是否显示
	public void setHudEnable(bool enable)
	{
		m_hudRootGO.SetActive(enable);
		m_attackButRootGO.SetActive(enable);
	}
	
	//设置倒计时
	public void setRushTimeEnable(bool enable)
	{
		m_rushTimeNumber.gameObject.SetActive(enable);
	}
	
	public void setRushTime(int number)
	{
		m_rushTimeNumber.SetNumber(number);
	}
	
	public void addRushTime(int number)
	{
		m_rushTimeNumber.addNumber(number);
	}
	//----------------------------------------------
	
	//创造新记录？UI显示
	public void newRecord()
	{
		m_newRecordGO.SetActive(true);
	}
	
	
	//检测UI是否有返回按键
	public void returnKeyPress()
	{
		// GameRewarding and GameWait have no branch, so the back key is ignored during the tally,
		// the chest sequence and the resume countdown.
		if (m_state == State.GamePlaying)
		{
			pauseClick();
		}else if (m_state == State.GamePause)
		{
			resume(null);
		}else if(m_state == State.GameRetry)
		{
			retryEndClick(null);
		}else if (m_state == State.GameRewarded)
		{
			menuClick(null);
		}
	}
	
	/// <summary>
	/// Returns the result panel to its initial look: only the title is shown and the suit icon goes
	/// back to sprite 0.
	/// </summary>
	public void rewardReset()
	{
		m_disTitle.SetActive(true);
		m_disUINumber.gameObject.SetActive(false);
		m_coin.gameObject.SetActive(false);
		m_coinScore.gameObject.SetActive(false);
		m_suit.gameObject.SetActive(false);
		m_suitScore.gameObject.SetActive(false);
		m_totalScore.gameObject.SetActive(false);
		m_suitIcon.changeSprite(0);
	}
	
	public void setGameOverUIEnable(bool enable)
	{
		showHead(enable);
	}
	
	public void setContinueEnable(bool enable)
	{
		// Runs on both enable and disable, so the rice ball, the video buttons and the connecting
		// label are reset to their starting layout either way.
		showHead(enable);
		m_continueUIRootGO.SetActive(enable);
		if (enable)
		{
			m_continueBgmAudio.Play();
		}
		// Set after Play, so with music off the source ends up disabled.
		m_continueBgmAudio.enabled = GameData.m_musicEanble;
		// Kinematic keeps the rice ball still at its local origin until continueProc drops it.
		m_riceBallAnime.gameObject.rigidbody2D.isKinematic = true;
		m_riceBallAnime.gameObject.transform.localPosition = Vector3.zero;
		m_v3Temp = m_freeVideoTrans.localPosition;
		m_v3Temp.y = GameData.PopcornButtonHideHight;
		m_freeVideoTrans.localPosition = m_v3Temp;
		// Both buttons get the free video button's x and z with the hidden height; continueProc
		// later raises one of them.
		m_connectFailedTrans.localPosition = m_v3Temp;
		m_connectingGO.SetActive(true);
	}
	//游戏复活选择阶段过程
	public IEnumerator continueProc(int coin)
	{
		// The continue choice lasts until m_retryEndPress is set. Retry and video clicks are
		// handled elsewhere while this loop runs.
		m_state = State.GameRetry;
		m_retryEndPress = false;
		bool hasVideo = false;
		// A remaining video count is consumed here and enables the connecting/button-rise
		// sequence. Without one, the rice ball is moved to m_riceBallPos, the can root is hidden,
		// and the loop only waits.
		if (GameData.m_videoAdRemind > 0)
		{
			hasVideo = true;
			GameData.m_videoAdRemind--;
		}else{
			m_riceBallRoot.position = m_riceBallPos.position;
			m_canRoot.SetActive(false);
		}
		
		m_retryEnable = true;
		setContinueEnable(true);
		m_continueCoin.setString(coin.ToString());
		m_riceBallAnime.Play();
		
		float popcornTimer = 0;
		// Fixed once at the start from ad availability; a later change does not alter the wait.
		float popcornTimeMax = AdManager.Instance.VideoAdAvailable?GameData.HasVideoTime:GameData.NoVideoTime;
		
		float flashTimer = 0;
		float flashTimeMax = GameData.ConnectingFlashTime;
		float buttonRiseTimer = 0;
		float buttonRiseTimeMax = GameData.PopcornButtonRiseTime;
		while(!m_retryEndPress)
		{
			if (hasVideo)
			{
				popcornTimer += Time.deltaTime;
				if (popcornTimer < popcornTimeMax)
				{
					//连接中闪烁
					flashTimer += Time.deltaTime;
					// The connecting label toggles each time flashTimer passes flashTimeMax, so
					// each on or off phase lasts about that long.
					if (flashTimer > flashTimeMax)
					{
						flashTimer = 0;
						m_connectingGO.SetActive(!m_connectingGO.activeSelf);
					}
					
					yield return new WaitForEndOfFrame();
					continue;
				}else{
					//没有视频广告时重试按钮出现动画进行完成popcornTimer<popcornTimeMax时
					//前连接中闪烁动画就不会执行
					m_connectingGO.SetActive(false);
					// Second phase: over PopcornButtonRiseTime, the chosen button rises from hide
					// to show height. For example, halfway through the rise, ratio 0.5 puts it
					// midway and popcorn alpha at 0.5. After the rise the loop falls through to
					// the plain yield and idles.
					buttonRiseTimer += Time.deltaTime;
					m_v3Temp = m_freeVideoTrans.localPosition;
					// Picked every frame, so a change in ad availability mid-rise switches which
					// button moves.
					Transform moveTrans = AdManager.Instance.VideoAdAvailable?m_freeVideoTrans:m_connectFailedTrans;
					Color color = m_popcorn.color;
					if (buttonRiseTimer < buttonRiseTimeMax)
					{
						float ratio = Mathf.InverseLerp(0,buttonRiseTimeMax,buttonRiseTimer);
						m_v3Temp.y = Mathf.Lerp(GameData.PopcornButtonHideHight,GameData.PopcornButtonShowHight,ratio);
						moveTrans.localPosition = m_v3Temp;
						if (AdManager.Instance.VideoAdAvailable)
						{
							color.a = 1-ratio;
							m_popcorn.color = color;
						}
						yield return new WaitForEndOfFrame();
						continue;
					}
				}
			}
			yield return new WaitForEndOfFrame();
		}
		// After the choice ends, retry stops working, the game-over sound plays, and physics drops
		// the rice ball.
		m_retryEnable = false;
		FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Game_Over);
		
		float timer = 2;
		Transform riceballTrans = m_riceBallAnime.gameObject.transform;
		Vector3 eulerAngle = riceballTrans.eulerAngles;
		m_riceBallAnime.Stop();
		m_riceBallAnime.gameObject.rigidbody2D.isKinematic = false;
		while(timer > 0)
		{
			timer-=Time.deltaTime;
			// Each frame closes 35% of the remaining gap to -45, so speed depends on frame rate: 0
			// becomes -15.75, then about -25.99.
			eulerAngle.z = Mathf.Lerp(eulerAngle.z,-45,0.35f);
			riceballTrans.eulerAngles = eulerAngle;
			yield return new WaitForEndOfFrame();
		}		
		// The continue panel disappears only after the two-second fall.
		m_continueUIRootGO.SetActive(false);
		
	}
	
	public IEnumerator birdRewardProc(int coin)
	{
		// Moves the player model, made by initPlayerModel on first use, onto the bird reward page.
		if (m_mainRoleGO == null)
		{
			initPlayerModel();
		}
		Common.changGOParent(m_mainRoleGO,m_birdRewardPage.m_mainRolePoint,true,true);
		// The state stays GameRewarding after the page finishes; this coroutine does not change it
		// again.
		m_state = State.GameRewarding;
		yield return StartCoroutine(m_birdRewardPage.show(coin));
	}
	//游戏结束奖励选算过程
	public IEnumerator rewardProc(
		int targetPoint, 
		int targetCoin_1,
		float[] items)
	{
		// The tally runs in order: distance, coins, coin bonus, armor items, then the coin
		// transfer animation. TotalScore is rebuilt from zero each run.
		m_state = State.GameRewarding;
		setGameOverUIEnable(true);
		float speed = 1000;
		//奖励显示部分
		TotalScore = 0;
		FXManager fxMgr = FXManager.Instance;
		{
			int tar = targetPoint;
			int cur = 0;
			m_disUINumber.gameObject.SetActive(true);
			// Snap tolerance grows with digit count: 350 has 3 digits, giving 1.2.
			float dif = tar.ToString().Length*0.4f;
			// Count speed is 10^digits per second. For 350 that is 1000/s, about 17 per frame at
			// 60 fps, so the count takes roughly a third of a second.
			speed = Mathf.Pow(10,tar.ToString().Length);
			fxMgr.beginAudioEffect(FXManager.AudioEffectType.Counting);
			while(!Common.compareFloat(tar, cur, 0.0001f))
			{ 
	            // CeilToInt keeps every step at least 1 while frame time is positive.
	            cur += Mathf.CeilToInt(speed * Time.deltaTime);
	            // This loop breaks right after snapping without another yield. The coin and armor
	            // loops instead show the snapped value, yield, and exit on the next check.
	            if (cur > tar || Common.compareFloat(tar,cur,dif))
	            {
	                cur = tar;
					m_disUINumber.setString(cur.ToString("f0"));
	                break;
	            }else{
					m_disUINumber.setString(cur.ToString("f0"));
					yield return new WaitForEndOfFrame();
				}
			}
			fxMgr.endAudioEffect();
			yield return new WaitForSeconds(0.2f);
			// TotalScore receives the clamped value, which equals targetPoint after the snap.
			TotalScore += cur;
			
			tar = targetCoin_1;
			cur = 0;
			m_coin.gameObject.SetActive(true);
			m_coin.setString("0");
			fxMgr.beginAudioEffect(FXManager.AudioEffectType.Counting);
			speed = Mathf.Pow(10,tar.ToString().Length);
			while(!Common.compareFloat(tar, cur, 0.0001f))
			{ 
	            cur += Mathf.CeilToInt(speed * Time.deltaTime);
	            if (cur > tar || Common.compareFloat(tar,cur,0.6f))
	            {
	                cur = tar;
	            }
				m_coin.setString(cur.ToString("f0"));
				yield return new WaitForEndOfFrame();
			}
			fxMgr.endAudioEffect();
			yield return new WaitForSeconds(0.2f);
		}
		
		//金币奖励加分部分
		{
			m_coinScore.gameObject.SetActive(true);
			// Coins add to the score at GameData.CoinScore points each.
			int coinScore = targetCoin_1 * GameData.CoinScore;
			m_coinScore.setString("+"+coinScore.ToString("f0"));
			TotalScore += coinScore;
			m_suit.gameObject.SetActive(true);
			m_suit.setString("0");
			float suitScore = 0;int tar = 0, cur = 0;
			// Walks 15 armor slots starting at Item.Scene1_head in items; empty slots are skipped.
			// Slot a picks both the icon sprite and its ground angle, so items and
			// ArmorGroundAngle must cover all 15.
			for (int a = 0,b=15;a < b;a++)
			{
				tar = (int)items[(int)GameData.Item.Scene1_head + a];
				if (tar == 0)
					continue;
				m_suitIcon.changeSprite(a);
				float angle = GameData.ArmorGroundAngle[a];
				setTempV3(0,0,angle);
				m_suitIcon.transform.localEulerAngles = m_v3Temp;
				cur =0;
				fxMgr.beginAudioEffect(FXManager.AudioEffectType.Counting);
				speed = Mathf.Pow(10,tar.ToString().Length);
				while(!Common.compareFloat(tar, cur, 0.0001f))
				{ 
		            cur += Mathf.CeilToInt(speed * Time.deltaTime);
		            if (cur > tar || Common.compareFloat(tar,cur,0.6f))
		            {
		                cur = tar;
		            }
					m_suit.setString(cur.ToString("f0"));
					yield return new WaitForEndOfFrame();
				}
				fxMgr.endAudioEffect();
				yield return new WaitForSeconds(0.2f);
				// Running total: each shown item adds count × GameData.ArmorScore, and the label
				// shows the sum so far.
				suitScore += tar*GameData.ArmorScore;
				
				m_suitScore.gameObject.SetActive(true);
				m_suitScore.setString("+"+suitScore.ToString("f0"));
				yield return new WaitForSeconds(0.2f);
			}
			
			// Final score = distance + coins × CoinScore + sum of armor counts × ArmorScore.
			TotalScore += (int)suitScore;
			
			yield return new WaitForSeconds(0.2f);
			m_totalScore.gameObject.SetActive(true);
			m_totalScore.setString(TotalScore.ToString("f0"));
			yield return new WaitForSeconds(0.2f);
		}
		
		// Display only: over one second the head coin total counts up from the stored coin amount
		// by the reward while the reward label counts down to 0. A flying coin is spawned about
		// every 0.1 s.
		if (targetCoin_1!=0)
		{
			fxMgr.beginAudioEffect(FXManager.AudioEffectType.Counting);
			int headFromCoin = (int)PlayerData.Instance.getItem((int)GameData.Item.Coin);
			int headToCoin = headFromCoin + targetCoin_1;
			
			int rewardFromCoin = targetCoin_1;
			int rewardToCoin = 0;
			
			float timeMax = 1f;
			float timer = 0;
			float coinEffectTimer = 0;
			float coinEffectTimeMax = 0.1f;
			while(timer < timeMax)
			{
				timer += Time.deltaTime;
				
				coinEffectTimer += Time.deltaTime;
				if (coinEffectTimer > coinEffectTimeMax)
				{
					coinEffectTimer = 0;
					// Each flying coin is a copy of the template, placed at the template's
					// position and sent to the head coin icon, which destroys it on arrival.
					GameObject go = Instantiate(m_rewardCoinEffect) as GameObject;
					TranslateToTaget tt = go.GetComponent<TranslateToTaget>();
					go.transform.position = m_rewardCoinEffect.transform.position;
					tt.Target = m_headCoinIconTrans;
					tt.AutoDestroy = true;
					tt.SpeedRatio = 0.1f;
					tt.Offset = 0.01f;
					go.SetActive(true);
				}
				
				float ratio = Mathf.InverseLerp(0,timeMax,timer);
				// FloorToInt of the lerp: from 100 to 150 at ratio 0.5 shows 125.
				m_totalCoin.setString(Mathf.FloorToInt(Mathf.Lerp(headFromCoin,headToCoin,ratio)).ToString());
				m_coin.setString(Mathf.FloorToInt(Mathf.Lerp(rewardFromCoin,rewardToCoin,ratio)).ToString());
				
				yield return new WaitForEndOfFrame();
			}
			
			fxMgr.endAudioEffect();
		}
		// The menu button appears only after the tally, and GameRewarded lets the back key go to
		// the menu.
		m_menuClickBe.gameObject.SetActive(true);
		m_state = State.GameRewarded;
	}
	
	/// <summary>
	/// Stops the chest root's movement, hides key, chest and item, and recentres the root's x to 0
	/// for the next run.
	/// </summary>
	public void closeChestProc()
	{
		//宝箱慢动作
		m_chestRootTranslate.enabled = false;
		//宝箱钥匙
		m_chestGO1.SetActive(false);
		//宝箱本体
		m_chestGO2.SetActive(false);
		//宝箱物品
		m_chestGO3.SetActive(false);
		
		m_v3Temp = m_chestRootTrans.localPosition;
		m_v3Temp.x = 0;
		m_chestRootTrans.localPosition = m_v3Temp;
	}
	
	//开启宝箱游戏阶段
	public IEnumerator openChestProc(int chestIndex)
	{
		// Timeline: 2.8 s wait, key for 1 s, chest for 2.5 s (1.5 s with no item, chestIndex -1),
		// then 4 s more. That totals 10.3 s or 9.3 s. Pause is hidden and the state is GameWait
		// throughout.
		pauseButtonEnable(false);
		m_state = State.GameWait;
		yield return new WaitForSeconds(2.8f);
		
		FXManager fxMgr = FXManager.Instance;
		fxMgr.playAudioEffect(FXManager.AudioEffectType.Keyti_Apper);
		m_chestRootTranslate.enabled = true;
		//宝箱钥匙
		m_chestGO1.SetActive(true);
		m_chestGO1.animation.Play();
		m_v3Temp = m_chest1Proxy.position;
		//摄像头X坐标
		float offsetX = 3.2f;
		// Each part is placed 3.2 units right of the UI camera and then carried left by the
		// re-enabled chest root translate.
		m_v3Temp.x = m_uiCameraTrans.position.x + offsetX;
		m_chest1Proxy.position = m_v3Temp;
		
		//钥匙自身动画和
		float totalTime = 1f;
		yield return new WaitForSeconds(totalTime);
		
		fxMgr.playAudioEffect(FXManager.AudioEffectType.Unlock);
		m_chestGO2.SetActive(true);
		m_chestGO2.animation.Play();
		m_v3Temp = m_chest2Proxy.position;
		//摄像头X坐标
		m_v3Temp.x = m_uiCameraTrans.position.x + offsetX;
		m_chest2Proxy.position = m_v3Temp;
		
		//如果没有宝箱则等待整个动画过程结束，有宝箱则是宝箱本身
		totalTime = chestIndex == -1?1.5f:2.5f;
		yield return new WaitForSeconds(totalTime);
		
		if (chestIndex != -1)
		{
			if (chestIndex < 3)
			{
				// Chest indices 0 to 2 map to Get_Dash, Get_CoinX2 and Get_Coins in order, so the
				// enum must keep those values next to each other; higher indices share ArmorX2.
				fxMgr.playAudioEffect(FXManager.AudioEffectType.Get_Dash + chestIndex);
			}else{
				fxMgr.playAudioEffect(FXManager.AudioEffectType.ArmorX2);
			}
			
			m_chestGO3.SetActive(true);
			m_chestGO3.animation.Play();
			// The item sprite is chosen by the same chestIndex that chose the sound.
			m_chest3SE.changeSprite(chestIndex);
			m_v3Temp = m_chest3Proxy.position;
			//摄像头X坐标
			m_v3Temp.x = m_uiCameraTrans.position.x + offsetX;
			m_chest3Proxy.position = m_v3Temp;
		}
		//宝箱物品显示四秒钟结束动画过程，看来宝箱和
		//物品共用动画时长
		yield return new WaitForSeconds(4);
		
		closeChestProc();
		pauseButtonEnable(true);
		// Restores play only after closeChestProc has reset the chest root.
		m_state = State.GamePlaying;
		yield return null;
	}
	
	public void setScore(int score)
	{
		m_scoreUI.SetNumber(score,true);
	}
	
	public void setCoin(int coin)
	{
		m_coinUI.SetNumber(coin,true);
	}
	
	public void setCombo(int combo)
	{
		// The combo display appears only from two hits on: 1 hides it, 2 shows it.
		m_comboRootGO.SetActive(combo > 1);
		m_comboUI.SetNumber(combo);
	}
	
	public void showComboScore(int score)
	{
		// Each call restarts the jump from the saved origin and resets the destroy timer, so a new
		// score replaces one still on screen.
		m_comboScore.gameObject.SetActive(true);
		m_comboScore.SetNumber(score);
		m_comboScoreJT.m_totalTime = GameData.HitScoreJumpTime;
		m_comboScoreJT.reset();
		m_comboScoreJT.play(m_comboScorePos);
		m_comboScoreTTD.m_time = GameData.HitScoreStayTime;
		m_comboScoreTTD.start();
	}
	
	public void comboFade(bool positive)
	{
		StartCoroutine(comboFadeCoroutine(positive));
	}
	
	private IEnumerator comboFadeCoroutine(bool positive)
	{
		float to = 1;
		float from = 0;
		float timer = 0;
		// positive fades in from 0 to 1; otherwise fades out from 1 to 0, over one second.
		if (!positive)
		{
			to = 0;
			from = 1;
		}
		Color color = m_comboBoard.color;
		while(timer < 1)
		{
			timer += Time.deltaTime;
			// With from 1 and to 0, InverseLerp reverses the progress: at timer 0.25 the alpha is
			// 0.75.
			float cur = Mathf.InverseLerp(from,to,Mathf.Lerp(0f,1f,timer));
			m_comboUI.setAlpha(cur);
			color.a = cur;
			m_comboBoard.color = color;
			yield return new WaitForEndOfFrame();
		}
		color.a = to;
		m_comboBoard.color = color;
	}
	
	public void showLocks(int number)
	{
		// Shows the first number locks, hides the rest and resets every sprite to closed.
		int a=m_locks.Length;
		for (int b=0;b<a;b++)
		{
			m_locks[b].gameObject.SetActive(b < number);
			m_locks[b].changeSprite(0);
		}
		// Only locks that exist can be opened later.
		m_lockNumber = System.Math.Min(number, a);
	}
	
	public void unlock()
	{
		// Locks open from the highest shown index down: with 3 shown, calls open 2, then 1, then
		// 0, and further calls do nothing.
		if (m_lockNumber <= 0)
			return;
		m_lockNumber--;
		StartCoroutine(unlock(m_locks[m_lockNumber]));
	}
	
	private IEnumerator unlock(SpriteEffect sp)
	{
		// Plays the open sprite while fading out over 2 seconds. Alpha is then restored to 1
		// before hiding, so showLocks later shows the lock fully opaque.
		sp.changeSprite(1);
		float timeLength = 2f;
		float timer = 0;
		Color color = sp.SpriteRendererRef.color;
		while(timer < timeLength)
		{
			timer += Time.deltaTime;
			color.a = Mathf.Lerp(1,0,Mathf.InverseLerp(0,timeLength,timer));
			sp.SpriteRendererRef.color = color;
			yield return new WaitForEndOfFrame();
		}
		color.a = 1;
		sp.SpriteRendererRef.color = color;
		sp.gameObject.SetActive(false);
	}
	
	private void showHead(bool enable)
	{
		// The head's coin total is refreshed from PlayerData only when showing, and only if
		// PlayerData exists.
		if (enable && PlayerData.Instance != null)
		{
			m_totalCoin.setString(PlayerData.Instance.getItem((int)GameData.Item.Coin).ToString("f0"));
		}
		m_headGO.SetActive(enable);
	}
	
	//游戏暂停设置
	public void pausePageEnable(bool enable)
	{
		m_pauseRoot.SetActive(enable);
	}
	
	//设置游戏暂停按钮是否启用
	public void pauseButtonEnable(bool enable)
	{
		m_pauseClickBe.gameObject.SetActive(enable);
	}
	
	
	
	//游戏恢复继续
	private IEnumerator resumeCoroutine()
	{
		
		pausePageEnable(false);
		//游戏恢复倒计时
		float timer = 4;
		m_resumeNumber.gameObject.SetActive(true);
		while(timer >= 0)
		{
			timer-=Time.deltaTime;
			m_resumeNumber.SetNumber((int)timer);
			yield return new WaitForEndOfFrame();
		}
		m_resumeNumber.gameObject.SetActive(false);
		FXManager.Instance.screenToValue(false,0.5f,1);
		if (OnResumeClick != null)
			OnResumeClick();
		// Play resumes only after the countdown; resume set GameWait, so pause clicks were ignored
		// until here.
		m_state = State.GamePlaying;
	}
	//场景奖励结束继续游戏动画
	public IEnumerator showSceneMessage(int sceneIndex,bool withSpeed = false)
	{
		
		// Slides the message in over MessageUPTime, holds it, then slides it out over
		// MessageDownTime. With withSpeed, the hold blinks the speed label MessageSpeedShowTimes
		// times.
		m_sceneMessageIndex.SetNumber(sceneIndex);
		m_sceneMessageSpeed.SetActive(withSpeed);
		
		float timer = 0;
		float ratio = 0;
		while(timer < GameData.MessageUPTime)
		{
			timer += Time.deltaTime;
			ratio = Mathf.InverseLerp(0,GameData.MessageUPTime,timer);
			m_sceneMessageTrans.localPosition = 
			Vector3.Lerp(GameData.MessageHidePos,GameData.MessageShowPos,ratio);
			yield return new WaitForEndOfFrame();
		}
		
		if (withSpeed)
		{
			int showTimes = 0;
			while(showTimes != GameData.MessageSpeedShowTimes)
			{
				showTimes++;
				m_sceneMessageSpeed.SetActive(true);
				yield return new WaitForSeconds(GameData.MessageSpeedStayTime);
				m_sceneMessageSpeed.SetActive(false);
				yield return new WaitForSeconds(GameData.MessageSpeedHideTime);
			}
		}else{
			yield return new WaitForSeconds(GameData.MessageStayTime);
		}
		
		timer = 0;
		ratio = 0;
		while(timer < GameData.MessageDownTime)
		{
			timer += Time.deltaTime;
			ratio = Mathf.InverseLerp(0,GameData.MessageDownTime,timer);
			m_sceneMessageTrans.localPosition = 
			Vector3.Lerp(GameData.MessageShowPos,GameData.MessageHidePos,ratio);
			yield return new WaitForEndOfFrame();
		}
	}
	//----------------------------------------------
	//按按钮响应的函数
		
	private void resume(ClickBehaviour cb)
	{
		// GameWait blocks pauseClick and the back key until resumeCoroutine sets GamePlaying.
		m_state = State.GameWait;
		StartCoroutine(resumeCoroutine());
		
	}
	
	//跳转到标题
	private void pauseToMenuClick(ClickBehaviour cb)
	{
		if (OnMenuClick != null)
			OnMenuClick(true);
	}
	
	//跳转到标题
	private void menuClick(ClickBehaviour cb)
	{
		if (OnMenuClick != null)
			OnMenuClick(false);
	}
	
	//重试按钮按下
	private void retryClick(ClickBehaviour cb)
	{
		// Retry counts only during continueProc's choice loop. The state becomes GamePlaying
		// before OnRetryClick runs, whatever it returns.
		if (!m_retryEnable)
			return;
		m_state = State.GamePlaying;
		
		if (OnRetryClick != null)
		{
			if (OnRetryClick())
			{
				setContinueEnable(false);
				pauseButtonEnable(true);
			}
		}
	}
	
	/// <summary>
	/// Public entry for code with no click source, such as returnKeyPress.
	/// </summary>
	public void pauseClick()
	{
		pauseClick(null);
	}
	//暂停按钮按下
	private void pauseClick(ClickBehaviour cb)
	{
		// Repeated pause requests, or requests during waits, leave state and callbacks untouched.
		if (m_state == State.GamePause || m_state == State.GameWait)
			return;
		m_state = State.GamePause;
		pausePageEnable(true);
		FXManager.Instance.screenToValue(true,0.5f,0.3f);
		if (OnPauseClick != null)
			OnPauseClick();
	}
	
	//视频广告退出回调
	void onVideoFinished()
	{
		// Runs when AdManager reports the video closed: hides the continue UI, and shows the pause
		// button only when OnVideoRetry has a handler.
		setContinueEnable(false);
		if (OnVideoRetry != null)
		{
			OnVideoRetry();
			pauseButtonEnable(true);
		}
	}
	
	//点击弹入视频广告
	private void freeVideoClick(ClickBehaviour cb)
	{
		// Continue music stops at once; onVideoFinished runs later from AdManager.
		AdManager.Instance.showVideoAd(onVideoFinished);
		FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);
		m_continueBgmAudio.Stop();
		if (OnVideoButtonClick!=null)
		{
			OnVideoButtonClick();	//传递接口
			m_state = State.GamePlaying;
		}
	}
	
	private void retryEndClick(ClickBehaviour cb)
	{
		// Only sets the flag; continueProc performs the drop and hides the panel.
		m_retryEndPress = true;
	}
	
	private void headButUp()
	{
		m_headButEffect.changeSprite(0);
	}
	
	private void punchButUp()
	{
		m_punchButEffect.changeSprite(0);
	}
	
	private void kickButUp()
	{
		m_kickButEffect.changeSprite(0);
	}
	
	//--------------------------------------------
	
	public void setComboEanble(bool enable)
	{
		m_comboRootGO.SetActive(enable);
	}
	
	private void initPlayerModel()
	{
		// The prefab is chosen by the current suit index into GameData.MainRolePrefabPath. The
		// model is initialised and marked dead, then reparented under m_playerModelRoot. Scale is
		// set again after reparenting, and its layers are switched to this object's layer.
		int playerIndex = PlayerData.Instance.CurSuit;
		m_mainRoleGO = Instantiate(Resources.Load(GameData.MainRolePrefabPath[playerIndex])) as GameObject;
		m_mainRoleGO.transform.localScale = new Vector3(1,1,1);
		PlayerCtrl pc =	m_mainRoleGO.GetComponent<PlayerCtrl>();
		pc.init();
		pc.Dead = true;
		Common.changGOParent(m_mainRoleGO,m_playerModelRoot,true,true);
		m_mainRoleGO.transform.localScale = new Vector3(1,1,1);
		Common.changeLayersRecursively(pc.transform,gameObject.layer);
	}
	
	//通知激光鸟走失按钮闪烁过程
	public IEnumerator showNotifyIcon(GameObject notifyObject)
	{
		// Each cycle shows the icon with a warning sound for NotifyGoldBirdFlashTime, then hides
		// it for the same time. After NotifyGoldBirdFlashTimes cycles the icon stays on for
		// NotifyGoldBirdTime, then hides. Both the bird and the warning icons use these timings.
		float timer = 0;
		float flashTimes = 0;
		while(flashTimes < GameData.NotifyGoldBirdFlashTimes)
		{
			notifyObject.SetActive(true);
			FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Warning);
			while(timer < GameData.NotifyGoldBirdFlashTime)
			{
				timer += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
			notifyObject.SetActive(false);
			timer = 0;
			while(timer < GameData.NotifyGoldBirdFlashTime)
			{
				timer += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
			timer = 0;
			flashTimes++;
		}
		notifyObject.SetActive(true);
		yield return new WaitForSeconds(GameData.NotifyGoldBirdTime);
		notifyObject.SetActive(false);
	}
	
	public void addChestRootSpeed()
	{
		// Only the base speed scales: with a ratio of 2 the velocity is -5 × 2 + 0.5 = -9.5.
		m_chestRootTranslate.m_velocity.x = 
			m_baseChestSpeed*GameData.m_speedRatio + 
			m_floatChestSpeed_o;
	}
	
	//v3放置
	private void setTempV3(float x=0, float y=0,float z=0)
	{
		// Fills the shared scratch vector; rewardProc uses it for the suit icon's rotation.
		m_v3Temp.x = x;
		m_v3Temp.y = y;
		m_v3Temp.z = z;
	}
}
