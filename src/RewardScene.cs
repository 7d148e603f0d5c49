/*
 * Runs the end-of-run reward screen in one of two modes, normal or bird, chosen by the flag passed
 * to init. init wires shared state (player data, effects manager, head coin counter, return-key
 * handler), then runs normalInit or birdInit to reveal panels and spawn the character model. It
 * fades in and plays procNormal or procBird, which animate the reward tallies, add the coins and
 * save PlayerData. The coroutine finishes by showing the next button. nextPress then shows the
 * achievement page and animates the character away, and menuPress leaves to the menu.
 */
using UnityEngine;
using System.Collections;

public class RewardScene : MonoBehaviour
{
	[Header("------UILabel------")]
	public UILabel m_nextText;
	public UILabel m_menuText;
	public UILabel m_rewardScoreText;
	public UILabel m_rewardTotalScoreText;
	public UILabel m_newScoreText;
	public UILabel m_armorScore;
	public UILabel m_totalScore;
	
	public UILabel m_birdCoin;
	public UILabel m_birdRateText;
	public UILabel m_birdTotalCoin;
	public UILabel m_birdTakeDownText;
	public UILabel m_birdTakeDownCoin;
	public UILabel m_birdStrikeText;
	public UILabel m_birdStrikeCoin;
	public UILabel m_birdMacComboText;
	public UILabel m_birdMacComboCoin;
	public UILabel m_birdTotalCoinText;

	[Header("------CountingTween------")]
	public CountingTween m_score;
	public CountingTween m_coin;
	public CountingTween m_coinScore;
	public CountingTween m_headCoin;
	public CountingTween m_armorNumber;

	[Header("------GameObject------")]
	public GameObject m_normalRewardPanelGO;
	public GameObject m_birdRewardPanelGO;
	public GameObject m_headPanelGO;
	public GameObject m_grassPanelGO;
	public GameObject m_helperGO;
	public GameObject m_mainRoleRootGO;
	public GameObject m_normalRewardBackgroundGO;
	public GameObject m_coinIconGO;
	public GameObject m_armorIconGO;
	public GameObject m_nextStepButtonGO;
	public GameObject m_menuButtonGO;
	public GameObject m_rewardCoinEffect;
	public GameObject m_birdRewardCoinEffect;
	
	public GameObject m_tear;
	public GameObject m_okbang;
	public GameObject m_normalPack_a;
	public GameObject m_normalPack_b;
	public GameObject m_birdPack_a;
	public GameObject m_birdPack_b;
	public GameObject m_shadowGO;

	public GameObject[] m_armors;

	[Header("------ETC------")]
	public Transform m_headCoinIconTrans;
	public HeadPage m_headPage;
	public AchievementPage m_achiPage;
	public UIButton m_iapButton;
	public UISprite[] m_unloadSprites;
	private bool m_isNormal;
	private bool m_exit;
	private FXManager m_fxMgr;
	private AudioSource m_audio;
	private PlayerData m_playerData;
	/// <summary>
	/// Applied to the spawned character; the negative x mirrors it horizontally.
	/// </summary>
	private Vector3 m_mainRoleScale = new Vector3(-55, 55, 1);

	public IEnumerator init(bool isNormal = true)
	{
		m_iapButton.isEnabled = false;
		m_isNormal = isNormal;
		m_fxMgr = FXManager.Instance;

		// The clip starts playing even when music is off; disabling the component afterwards is
		// what silences it.
		m_audio = this.gameObject.audio;
		m_audio.Play();
		m_audio.enabled = GameData.m_musicEanble;

		// Turned off before pageInit, and m_headCoin is seeded from the stored coin total, so the
		// coin animations below start from the saved value.
		m_headPage.AutoUpdateCoin = false;
		m_headPage.pageInit();
		m_playerData = PlayerData.Instance;
		m_headCoin.setValue(m_playerData.getCoin(), false);

		m_achiPage.pageInit();

		GameData.setUILabelTextFromCSV(m_nextText);
		GameData.setUILabelTextFromCSV(m_menuText);

		// The back key goes to the menu once the achievement page is visible, to nextPress while
		// the next button is shown, and otherwise does nothing.
		FlowManager.Instance.ReturnKeyPress = returnKeyPress;

		if(isNormal)
		{
			normalInit();
			FXManager.Instance.setLoadingEnable(false);
			yield return StartCoroutine(FXManager.Instance.screenToBlack_p(false, 0.1f));
			yield return StartCoroutine(procNormal());
		}
		else
		{
			birdInit();
			FXManager.Instance.setLoadingEnable(false);
			yield return StartCoroutine(FXManager.Instance.screenToBlack_p(false, 0.1f));
			yield return StartCoroutine(procBird());
		}
	}

	/// <summary>
	/// Unloads each listed sprite's texture, waiting one frame after each unload; sprites with no
	/// texture are skipped without a wait.
	/// </summary>
	public IEnumerator destroy()
	{
		foreach(UISprite sprite in m_unloadSprites) 
		{
			if(sprite.mainTexture)
			{
				Resources.UnloadAsset(sprite.mainTexture);
				yield return 0;
			}
		}
	}

	private void birdInit()
	{
		m_grassPanelGO.SetActive(true);
		m_birdPack_a.SetActive(true);
		m_birdPack_b.SetActive(true);
		
		m_birdRewardPanelGO.SetActive(true);
		GameData.setUILabelTextFromCSV(m_birdTotalCoinText);


		loadModel();
	}

	private void normalInit()
	{
		m_normalRewardPanelGO.SetActive(true);
		m_grassPanelGO.SetActive(true);
		m_tear.SetActive(true);
		m_okbang.SetActive(true);
		m_normalPack_a.SetActive(true);
		m_normalPack_b.SetActive(true);

		loadModel();

		GameData.setUILabelTextFromCSV(m_nextText);
		GameData.setUILabelTextFromCSV(m_rewardScoreText);
		GameData.setUILabelTextFromCSV(m_rewardTotalScoreText);
		GameData.setUILabelTextFromCSV(m_newScoreText);
	}

	private void loadModel()
	{
		int index = PlayerData.Instance.CurSuit;
		// CurSuit indexes MainRolePrefabPath, so it must be a valid index into that array.
		GameObject go = Instantiate(Resources.Load(GameData.MainRolePrefabPath[index])) as GameObject;	
		Common.changGOParent(go, m_mainRoleRootGO);
		go.transform.localScale = m_mainRoleScale;
		PlayerCtrl player = go.GetComponent<PlayerCtrl>();
		player.init();
		// Dead is set after init, so it overrides whatever state init leaves.
		player.Dead = true;
		// Moves the whole model hierarchy onto this scene object's layer.
		Common.changeLayersRecursively(player.transform, this.gameObject.layer);
		// The prefab's own shadow child is hidden; the scene's m_shadowGO is used instead and is
		// reparented in nextPressProc.
		Common.setChildActive(go, "shadow", false);
	}
	
	private IEnumerator procNormal()
	{	
		float tar = GameData.m_rewardItem[(int)GameData.Item.Score];
		// Running total: base score plus coins times m_coinScore plus the truncated armor score.
		// Example: score 1200, 30 coins with m_coinScore 10 gives 300, armor score 100 gives 1600.
		float totalScore = tar;

		// 연승
		m_score.gameObject.SetActive(true);
		m_rewardScoreText.gameObject.SetActive(true);
		m_score.SpeedRatio = 2;
		m_fxMgr.beginAudioEffect(FXManager.AudioEffectType.Counting);
		yield return StartCoroutine(m_score.setValue((int)tar));
		m_fxMgr.endAudioEffect();
		yield return new WaitForSeconds(0.2f);
		
		// 킬카운트 > 코인
		m_coinIconGO.SetActive(true);
		m_coin.gameObject.SetActive(true);
		tar = GameData.m_rewardItem[(int)GameData.Item.Coin];
		m_coin.SpeedRatio = 2;
		m_fxMgr.beginAudioEffect(FXManager.AudioEffectType.Counting);
		yield return StartCoroutine(m_coin.setValue((int)tar));
		m_fxMgr.endAudioEffect();
		yield return new WaitForSeconds(0.2f);

		m_coinScore.gameObject.SetActive(true);
		int coinScore = (int)tar * GameData.m_coinScore;
		m_coinScore.setValue(coinScore, false);
		totalScore += coinScore;
		yield return new WaitForSeconds(0.2f);
		
		m_armorIconGO.SetActive(true);
		m_armorNumber.setValue(0, false);
		m_armorNumber.SpeedRatio = 2;
		float suitScore = 0;
		// Scans 15 consecutive reward slots from Scene1_head and skips empty ones. For each
		// non-empty slot the armor icon gets the 1-based slot number as its name, and its count is
		// tallied from zero.
		for(int i=0; i<15; i++)
		{
			tar = GameData.m_rewardItem[(int)GameData.Item.Scene1_head + i];
			if(tar == 0)
				continue;
			
			m_armorNumber.setValue(0, false);
			Common.setInaciveButThis(m_armors, (i+1).ToString());

			m_fxMgr.beginAudioEffect(FXManager.AudioEffectType.Counting);
			yield return StartCoroutine(m_armorNumber.setValue((int)tar));
			m_fxMgr.endAudioEffect();
			yield return new WaitForSeconds(0.1f);
			
			suitScore += tar * GameData.m_armorScore;
			m_armorScore.gameObject.SetActive(true);
			// Shows the cumulative armor score, not this slot's share. With m_armorScore 50 and
			// counts 2 then 3, the label reads +100, then +250.
			m_armorScore.text = "+" + suitScore.ToString("0");
			yield return new WaitForSeconds(0.1f);
		}
		
		totalScore += (int)suitScore; 
		yield return new WaitForSeconds(0.1f);
		
		m_totalScore.gameObject.SetActive(true);
		m_rewardTotalScoreText.gameObject.SetActive(true);
		m_totalScore.text = totalScore.ToString("f0");
		yield return new WaitForSeconds(0.1f);
		
		//////////// coin ////////////
		int coin = (int)GameData.m_rewardItem[(int)GameData.Item.Coin];
		if(coin > 0)
		{
			m_fxMgr.beginAudioEffect(FXManager.AudioEffectType.Counting);
			int headFromCoin = m_playerData.getCoin();
			int headToCoin = headFromCoin + coin;
			int rewardToCoin = 0;
			float timeMax = 1f;
			float timer = 0f;
			float coinEffectTimer = 0f;
			float coinEffectTimeMax = 0.1f;
			// One-second transfer. The head counter lerps up from the saved total while the reward
			// label lerps down to 0. A flying coin is spawned each time more than 0.1 s has built
			// up. On the last frame InverseLerp clamps the ratio to 1, so both labels land exactly
			// on their end values.
			while(timer < timeMax)
			{
				timer += Time.deltaTime;
				coinEffectTimer += Time.deltaTime;
				if(coinEffectTimer > coinEffectTimeMax)
				{
					coinEffectTimer = 0;
					GameObject go = NGUITools.AddChild(m_normalRewardPanelGO, m_rewardCoinEffect);
					TranslateToTaget tt = go.GetComponent<TranslateToTaget>();
					go.transform.position = m_rewardCoinEffect.transform.position;
					tt.Target = m_headCoinIconTrans;
					tt.AutoDestroy = true;
					tt.SpeedRatio = 0.1f;
					tt.Offset = 0.01f;
					go.SetActive(true);
				}
				float ratio = Mathf.InverseLerp(0f,timeMax,timer);
				m_headCoin.setValue(Mathf.FloorToInt(Mathf.Lerp(headFromCoin, headToCoin, ratio)), false);
				m_coin.setValue(Mathf.FloorToInt(Mathf.Lerp(coin, rewardToCoin, ratio)), false);
				yield return new WaitForEndOfFrame();
			}
			m_fxMgr.endAudioEffect();
		}
		// PlayerData changes only here, after the animation. Display values were derived from
		// getCoin before it.
		m_playerData.addCoin(coin);
		
		//////////// score ////////////
		bool newScore = false;
		int oldScore = (int)m_playerData.Score;
		// A record needs a strictly higher total; a tie keeps the old score and shows no record
		// text.
		if(oldScore < totalScore)
		{
			newScore = true;
			m_playerData.Score = totalScore;	
		}
		
		// 보상 아이템 추가
		float[] rewardItem = GameData.m_rewardItem;
		// Adds every item slot from Scene1_head up to, but not including, Suit1.
		for(int i = (int)GameData.Item.Scene1_head; i < (int)GameData.Item.Suit1; i++)
		{
			m_playerData.addItem(i, rewardItem[i]);
		}

		// Coins, score and items are saved together in one call.
		m_playerData.save();
		
		// 신기록 
		if(newScore)
		{
			m_fxMgr.playAudioEffect(FXManager.AudioEffectType.New_Record);
			m_newScoreText.gameObject.SetActive(true);
		}
		yield return new WaitForSeconds(0.5f);
		m_nextStepButtonGO.SetActive(true);	
	}

	private IEnumerator procBird()
	{
		m_birdCoin.gameObject.SetActive(true);
		float tar = GameData.m_rewardItem[(int)GameData.Item.Coin]; // 킬 카운트		
		int coin = (int)tar;

		// 카운팅
		float cur = 0f;
		// Speed is 10 raised to the digit count of the target, so the count always takes under a
		// second. Example: 345 has 3 digits, giving speed 1000 per second and about 0.35 s.
		float speed = Mathf.Pow(10, ((int)tar).ToString().Length);
		float d = 0f;
		m_fxMgr.beginAudioEffect(FXManager.AudioEffectType.Counting);
		while(!Common.compareFloat(cur, tar))
		{
			// Clamping the step to the remaining distance stops cur from overshooting tar.
			d = Mathf.Min(tar - cur, speed * Time.deltaTime);
			cur += d;
			m_birdCoin.text = Mathf.CeilToInt(cur).ToString();
			yield return new WaitForEndOfFrame();
		}
		m_fxMgr.endAudioEffect();
		yield return new WaitForSeconds(0.2f);

		// 모두 처치
		CSVLoader allText = GameData.m_allTextCSV;
		allText.searchKey("BirdTakeDownText");
		string str = allText.getString();
		int takeDownNumber = (int)GameData.m_rewardItem[17]; // 킬 모두 카운트
		// Replacing "{n}" first leaves "{n2}" untouched, because that token has "2" before the
		// closing brace. "{n}" gets the achieved count and "{n2}" the stage threshold.
		str = str.Replace("{n}", takeDownNumber.ToString()).Replace("{n2}",GameData.BirdStageTakeDown.ToString()); 
		m_birdTakeDownText.text = str;
		m_birdTakeDownText.gameObject.SetActive(true);

		int addCoin = 0; 
		// Reaching the threshold exactly earns the bonus. Below it, "+ 0" is still shown.
		if(takeDownNumber >= GameData.BirdStageTakeDown)
			addCoin = GameData.BirdStageTakeDownCoin;
		yield return new WaitForSeconds(0.2f);
		m_birdTakeDownCoin.text = "+ " + addCoin.ToString();
		m_birdTakeDownCoin.gameObject.SetActive(true);
		coin += addCoin;
		yield return new WaitForSeconds(0.2f);

		// 급강하
		allText.searchKey("BirdStrikeText");
		str = allText.getString();
		int strikeNumber = (int)GameData.m_rewardItem[18];
		str = str.Replace("{n}", strikeNumber.ToString()).Replace("{n2}",GameData.BirdStageStrike.ToString()); 
		m_birdStrikeText.text = str;
		m_birdStrikeText.gameObject.SetActive(true);
		
		addCoin = 0; 
		if(strikeNumber >= GameData.BirdStageStrike)
			addCoin = GameData.BirdStageStrikeCoin;
		yield return new WaitForSeconds(0.2f);
		m_birdStrikeCoin.text = "+ " + addCoin.ToString();
		m_birdStrikeCoin.gameObject.SetActive(true);
		coin += addCoin;
		yield return new WaitForSeconds(0.2f);

		// 콤보
		allText.searchKey("BirdMaxComboText");
		str = allText.getString();
		int maxCombo = (int)GameData.m_rewardItem[19];
		str = str.Replace("{n}", maxCombo.ToString()).Replace("{n2}",GameData.BirdStageCombo.ToString()); 
		m_birdMacComboText.text = str;
		m_birdMacComboText.gameObject.SetActive(true);
		
		addCoin = 0; 
		if(maxCombo >= GameData.BirdStageCombo)
			addCoin = GameData.BirdStageComboCoin;
		yield return new WaitForSeconds(0.2f);
		m_birdMacComboCoin.text = "+ " + addCoin.ToString();
		m_birdMacComboCoin.gameObject.SetActive(true);
		coin += addCoin;
		yield return new WaitForSeconds(0.2f);
		yield return new WaitForSeconds(0.2f);
		
		// 보너스 배율
		allText.searchKey("BirdRewardDescriptionText");
		m_birdRateText.text = allText.getString();
		float rate = GameData.BirdStageCoinRate[GameData.m_birdStageSceneIndex];
		m_birdRateText.text = m_birdRateText.text.Replace("{n}", rate.ToString());
		m_birdRateText.gameObject.SetActive(true);
		yield return new WaitForSeconds(0.2f);
		
		// 최종 코인
		m_birdTotalCoinText.gameObject.SetActive(true);
		m_birdTotalCoin.gameObject.SetActive(true);
		// Base coins plus the three bonuses, multiplied by the stage rate and rounded up. Example:
		// 37 coins at rate 1.5 gives 55.5, shown and credited as 56.
		float totalCoin = coin * rate;
		m_birdTotalCoin.text = Mathf.CeilToInt(totalCoin).ToString();
		yield return new WaitForSeconds(0.2f);
		
		// 코인 증가 이펙트
		coin = Mathf.CeilToInt(totalCoin);
		if(coin > 0)
		{
			m_fxMgr.beginAudioEffect(FXManager.AudioEffectType.Counting);
			int headFromCoin = m_playerData.getCoin();
			int headToCoin = headFromCoin + coin;
			float timeMax = 1f;
			float timer = 0f;
			float coinEffectTimer = 0f;
			float coinEffectTimeMax = 0.1f;
			// Same one-second transfer as the normal path, but only the head counter animates.
			while(timer < timeMax)
			{
				timer += Time.deltaTime;
				coinEffectTimer += Time.deltaTime;
				if(coinEffectTimer > coinEffectTimeMax)
				{
					coinEffectTimer = 0;
					GameObject go = NGUITools.AddChild(m_birdRewardPanelGO, m_birdRewardCoinEffect);
					TranslateToTaget tt = go.GetComponent<TranslateToTaget>();
					go.transform.position = m_birdRewardCoinEffect.transform.position;
					tt.Target = m_headCoinIconTrans;
					tt.AutoDestroy = true;
					tt.SpeedRatio = 0.1f;
					tt.Offset = 0.01f;
					go.SetActive(true);
				}
				float ratio = Mathf.InverseLerp(0f,timeMax,timer);
				m_headCoin.setValue(Mathf.FloorToInt(Mathf.Lerp(headFromCoin, headToCoin, ratio)), false);
				yield return new WaitForEndOfFrame();
			}
			
			m_fxMgr.endAudioEffect();
		}
		
		m_playerData.addCoin(coin);
		m_playerData.save();
		yield return new WaitForSeconds(0.2f);
		m_nextStepButtonGO.SetActive(true);
	}

	private void returnKeyPress()
	{
		// Checked first, because once nextPressProc has run the next button is hidden and the
		// achievement page is showing.
		if(m_achiPage.gameObject.activeInHierarchy)
		{
			menuPress();
		}
		else if(m_nextStepButtonGO.activeInHierarchy)
		{
			nextPress();
		}
	}

	private IEnumerator nextPressProc()
	{
		m_achiPage.pageShow();
		// Hiding the next button straight away stops returnKeyPress from calling nextPress again.
		m_nextStepButtonGO.SetActive(false);
		m_menuButtonGO.SetActive(true);
		m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);
		
		// The character jumps 50 units up over a quarter second. The slide starts only after the
		// jump tween stops playing.
		JumpTween jt = m_mainRoleRootGO.AddComponent<JumpTween>();
		jt.m_targetPos = new Vector3(0, 50, 0);
		jt.m_totalTime = 1f/4f;
		jt.play();
		while(jt.IsPlaying)
		{
			yield return 0;	
		}
		var pos = m_mainRoleRootGO.transform.localPosition;
		// The shadow is reparented under the character root so it moves with the 400-unit slide to
		// the left.
		m_shadowGO.transform.parent = m_mainRoleRootGO.transform;
		TweenPosition.Begin(m_mainRoleRootGO, 0.666f, pos + new Vector3(-400, 0));
	}

	public void nextPress()
	{
		StartCoroutine(nextPressProc());
	}

	public void menuPress()
	{
		// m_exit makes the exit run only once, even if both the button and the back key fire.
		if(m_exit)
			return;
		m_exit = true;
		m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);	
		// Only the normal path can set the prestart tutorial flag, and only while the menu
		// tutorial is unfinished.
		if(!m_playerData.FinishMenuTutorial && m_isNormal)
		{
			GameData.m_playPrestartTutorial = true;
		}
		FlowManager.Instance.changeFlow(FlowManager.Flow.Menu);
	}
}
