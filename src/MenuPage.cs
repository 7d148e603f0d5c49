/*
 * Drives the main menu: Start wires the buttons, the back key and the sub-page close events, then
 * the load coroutine reads suit.csv over several frames into a per-suit, per-level table of
 * material costs. Until that table is filled m_inputActive stays false, so every press handler
 * returns early. After loading, the shown suit, level sprite and upgrade icon are refreshed, the
 * screen fades in and input is unlocked. Settings, suit select and store take over the back key
 * when opened, and their close events call inputActive, which hands the key back and unlocks
 * input. Start switches the flow to tutorial or game and stops the music.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuPage : MonoBehaviour
{
	public ClickBehaviour m_setting;
	public ClickBehaviour m_start;
	public ClickBehaviour m_ranking;
	public ClickBehaviour m_selectSuit;
	public ClickBehaviour m_exitYes;
	public ClickBehaviour m_exitNo;
	public SpriteEffect m_levels;
	public SpriteEffect m_menuSuits;
	public GameObject[] m_suits;
	public GameObject m_exitPageGO;
	public GameObject m_upgradeIconInMenu;
	public SelectSuitPage m_selectSuitPage;
	public SettingPage m_settingPage;
	public AudioSource m_bgmAudio;
	public PlayerCtrl[] m_players;
	public HeadPage m_headPage;
	public StorePage m_storePage;

	// Suit
	public struct Material {
		public int Type;
		public int Amount;

		public Material (int type, int amount)
		{
			Type = type;
			Amount = amount;
		}
	}

	/// <summary>
	/// Nonzero material costs for one level of one suit.
	/// </summary>
	public struct Level {
		public List<Material> Data;
	}

	/// <summary>
	/// Indexed [suit][level]; load fills 6 suits of 11 levels (0..10). It stays empty until then,
	/// which setInputActive treats as not loaded.
	/// </summary>
	private List<List<Level>> m_suitsMaterialList = new List<List<Level>>();

	public List<List<Level>> SuitsMaterialList {
		get {
			return m_suitsMaterialList;
		}
	}

	/// <summary>
	/// Set once start is pressed; every press handler checks it, so no second flow change can
	/// start.
	/// </summary>
	bool m_exit = false;
	/// <summary>
	/// Tracks whether the quit confirmation is shown so the back key can toggle it.
	/// </summary>
	bool m_exitPageEanble = false;
	/// <summary>
	/// False until load finishes and while a sub-page, the quit panel or a busy leaderboard holds
	/// focus.
	/// </summary>
	bool m_inputActive = false;

	// Use this for initialization
	void Start ()
	{
		GameData.setupCamera();
		m_setting.OnClick += settingPress;
		m_start.OnClick += startPress;
		m_ranking.OnClick += rankingPress;
		m_selectSuit.OnClick += selectSuitPress;
		m_selectSuitPage.OnExit += inputActive;
		m_settingPage.OnExit += inputActive;
		m_exitNo.OnClick += exitNoPress;
		m_exitYes.OnClick += exitYesPress;
		// Start does not wait for this; the setup below runs before the suit table exists.
		StartCoroutine(load());

		bgmEnable(GameData.m_musicEanble);

		initPlayerModel ();

		// While the menu has focus, the back key toggles the quit confirmation.
		FlowManager.Instance.ReturnKeyPress = returnKeyPress;
		LeaderboardMgr.Instance.OnBusy += onLeaderboardBusy;
		m_headPage.pageInit();
		m_storePage.pageInit();
		m_storePage.OnPageClose += inputActive;
	}

	void Update ()
	{
	}

	public void updatePlayerModel() {
		for (int i=0; i<m_players.Length; ++i) {
			// Only the model whose index equals CurSuit stays active.
			m_players[i].gameObject.SetActive(i == PlayerData.Instance.CurSuit);
		}
	}

	public void bgmEnable(bool enable)
	{
		m_bgmAudio.enabled = enable;
		if (enable) {
			m_bgmAudio.Play();
		}
	}

	/// <summary>
	/// For each suit, true when the player holds at least Amount of each of the first three
	/// materials of that suit's current level cost. Example: the cost is type 2 × 5 and the player
	/// holds 3, so false. Needs the table from load.
	/// </summary>
	public List<bool> getMaterialEnableArray() {
		var length = GameData.SuitSize;
		var toret = new List<bool>(length);

		var playerData = PlayerData.Instance;
		for (int i=0;i<length;++i) {
			toret.Add(true);
			// A suit's level is stored as the item at Suit1 + suit index.
			var curLevel = (int)playerData.getItem((int)GameData.Item.Suit1 + i);
			var suit = SuitsMaterialList[i][curLevel];
			for (int j=0,loopMax=3;j<loopMax;++j) {
				if (j < suit.Data.Count) {
					var material = suit.Data[j];
					if (material.Amount > (int)playerData.getItem(material.Type)) {
						toret[i] = false;
					}
				}
			}
		}
		return toret;
	}

	// Event
	void exitYesPress (ClickBehaviour cb)
	{
		FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);
		Application.Quit();
	}

	void exitNoPress (ClickBehaviour cb)
	{
		setCheckExitPageEnable(false);
	}

	/// <summary>
	/// Shows or hides the quit panel and sets input to the opposite state; the button sound plays
	/// either way.
	/// </summary>
	private void setCheckExitPageEnable(bool enable) {
		FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);
		m_exitPageEanble = enable;
		m_exitPageGO.SetActive (enable);
		setInputActive(!enable);
	}

	void returnKeyPress() {
		setCheckExitPageEnable(!m_exitPageEanble);
	}

	void initPlayerModel ()
	{
		// Every model is marked Dead and given the same dark gray before the current suit is
		// shown.
		var color = new Color(0.12941177f, 0.12941177f, 0.12941177f);
		for (int i=0; i<m_players.Length; ++i) {
			m_players [i].Dead = true;
			m_players [i].setColor (color);
		}
		updatePlayerModel ();
	}

	/// <summary>
	/// Immediate-mode panel for six suits showing level and costs as "Type amount/held". LevelUP
	/// raises the level by one only below 10 with all costs met, then subtracts each cost; save
	/// runs on every LevelUP press. Equip sets CurSuit.
	/// </summary>
	void suitUI() {
		GUILayout.Space(25);
		var playerData = PlayerData.Instance;
		for (int i=0, loopEnd=6; i < loopEnd; ++i) {
			GUILayout.BeginHorizontal();		

			var curLevel = (int)playerData.getItem((int)GameData.Item.Suit1 + i);
			GUILayout.Label("Suit_"+i + " Level : " + curLevel);
			var debugText = string.Empty;
			var suit = m_suitsMaterialList[i][curLevel];
			var isEnough = true;
			foreach (var material in suit.Data) {
				debugText += ((GameData.Item)material.Type).ToString() + " " + material.Amount + "/" + playerData.getItem(material.Type);
				if (material.Amount > (int)playerData.getItem(material.Type)) {
					isEnough = false;
				}
			}
			GUILayout.Label(debugText);
			if (GUILayout.Button("LevelUP")) {
				if (curLevel < 10 && isEnough) {
					playerData.setItem((int)GameData.Item.Suit1 + i, curLevel+1);
					foreach (var material in suit.Data) {
						playerData.setItem(material.Type, playerData.getItem(material.Type) - material.Amount);
					}
				}
				playerData.save();
			}
			if (GUILayout.Button(i == playerData.CurSuit ? "Equipped" : "Equip")) {
				playerData.CurSuit = i;
				playerData.save();
			}

			GUILayout.EndHorizontal();		
		}
		GUILayout.Space(25);
		if (GUILayout.Button("Clear Data")) {
			playerData.clear();
		}
	}

	/// <summary>
	/// Buttons to authenticate through the Social API and, once authenticated, report progress and
	/// a score and open the achievement and leaderboard UIs; callback results are ignored.
	/// </summary>
	void GPGTestUI() {
		GUILayout.Space(25);
		GUI.skin.button.fontSize = 20;
		if (GUILayout.Button("Authenticate")) {
			Social.localUser.Authenticate((bool success) => {
			});
		}

		if (Social.localUser.authenticated) {

			GUILayout.Space(25);
			if (GUILayout.Button("Achievement")) {
				Social.ReportProgress("ACHIEVEMENT_ID", 100.0, (bool success) => {
				});
			}

			GUILayout.Space(25);
			if (GUILayout.Button("Leaderboard")) {
				Social.ReportScore(101,"LEADERBOARD_ID", (bool success) => {
				});
			}

			GUILayout.Space(25);
			if (GUILayout.Button("Showing the Achievements UI"))
			{
				Social.ShowAchievementsUI();
			}

			GUILayout.Space(25);
			if (GUILayout.Button("Showing the Leaderboard UI"))
			{
				Social.ShowLeaderboardUI();
			}
		}
	}

	/// <summary>
	/// Turns on plugin debug logging and makes Play Games the Social platform.
	/// </summary>
	void GPGInit ()
	{
		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
		GooglePlayGames.PlayGamesPlatform.Activate();
	}

	IEnumerator load() {
		var file = "file://" + Application.streamingAssetsPath + "/suit.csv";
		if (Application.platform == RuntimePlatform.Android) {
			file = Application.streamingAssetsPath + "/suit.csv";
		}

		var www = new WWW(file);

		while (!www.isDone) {
			yield return new WaitForEndOfFrame();
		}

		var loader = new CSVLoader();
		loader.setAllStr(www.text);
		var suitSize = 6;
		var levelMax = 11;
		// Each suit and level is read from row "Suit_i_j"; column k becomes material type k, and
		// zero columns are skipped. Example: values 0,4,0,1 give materials (1,4) and (3,1).
		for(int i=0;i<suitSize;++i) {
			var suitList = new List<Level>();
			for (int j=0;j<levelMax;++j) {

				var level = new Level();
				level.Data = new List<Material>();
				var key = "Suit_"+i+"_"+j;
				if (loader.searchKey(key)) {
					var size = loader.getParameterCount();
					for(int k=0;k<size;++k) {
						var amount = loader.getInt(k);
						if (amount == 0) continue;
						var material = new Material(k, amount);
						level.Data.Add(material);
					}
				} else {
					Common.sysPrint("Key not found " + key);
					// A missing row stops loading, so the rest of the table, the suit refresh, the
					// fade-in and the input unlock are skipped.
					yield break;
				}
				
				suitList.Add(level);
			}
			m_suitsMaterialList.Add(suitList);
		}

		updateSuitInfo();

		FXManager.Instance.setLoadingEnable(false);
		yield return StartCoroutine(FXManager.Instance.screenToBlack_p(false, 0.1f, 100));
		// Input unlocks only after the fade-in coroutine completes.
		m_inputActive = true;
	}

	/// <summary>
	/// Shows only the current suit's object, sets its effect sprite and the level sprite to index
	/// curLevel - 1 (level 1 uses sprite 0), and shows the upgrade icon when any suit can be
	/// upgraded.
	/// </summary>
	void updateSuitInfo () {
		var playerData = PlayerData.Instance;
		if (playerData == null) {
			return;
		}

		var curSuit = playerData.CurSuit;
		var curLevel = (int)playerData.getItem((int)GameData.Item.Suit1 + curSuit);
		for (int i = 0; i < GameData.SuitSize; ++i) {
			GameObject g = m_suits [i];
			Common.setActiveRecursively (g, i == curSuit);
			if (i != curSuit) {
				continue;
			}
			GameObject effect = Common.deepFind(g, "Effect");
			SpriteEffect se = effect.GetComponentInChildren<SpriteEffect>();
			se.changeSprite(curLevel - 1);
		}
		m_menuSuits.changeSprite(curSuit);
		m_levels.changeSprite(curLevel - 1);
		m_upgradeIconInMenu.SetActive(getMaterialEnableArray().Contains(true));
	}

	/// <summary>
	/// Detaches the leaderboard busy handler and, at the end, the back-key handler as the menu
	/// hands over to the next flow; HasTutorial chooses the tutorial over the game.
	/// </summary>
	void enterGame ()
	{
		LeaderboardMgr.Instance.OnBusy -= onLeaderboardBusy;
		FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Game_Start);

		if (PlayerData.Instance.HasTutorial) {
			FlowManager.Instance.changeFlow(FlowManager.Flow.Tutorial);
		} else {
			FlowManager.Instance.changeFlow(FlowManager.Flow.Game);
		}

		m_exit = true;
		m_bgmAudio.Stop();
		FlowManager.Instance.ReturnKeyPress = null;
	}

	void goldPress (ClickBehaviour cb)
	{
		if (m_exit || !m_inputActive) {
			return;
		}

		FXManager.Instance.playAudioEffect (FXManager.AudioEffectType.Button_Down);
	}

	void settingPress (ClickBehaviour cb)
	{
		if (m_exit || !m_inputActive) {
			return;
		}
		m_settingPage.show(true);
		// The settings page keeps the back key until its OnExit calls inputActive, which restores
		// returnKeyPress.
		FlowManager.Instance.ReturnKeyPress = m_settingPage.returnKeyPress;
		setInputActive (false);
		FXManager.Instance.playAudioEffect (FXManager.AudioEffectType.Button_Down);
	}

	void rankingPress (ClickBehaviour cb)
	{
		if (m_exit || !m_inputActive) {
			return;
		}

		LeaderboardMgr.Instance.showLeaderboard();
		FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);
		LogManager.Instance.leaderboardClick();
	}

	void startPress (ClickBehaviour cb)
	{
		if (m_exit || !m_inputActive) {
			return;
		}

		// Set here before enterGame, which also sets it.
		m_exit = true;
		enterGame ();
	}

	void selectSuitPress (ClickBehaviour cb)
	{
		if (m_exit || !m_inputActive) {
			return;
		}
		FlowManager.Instance.ReturnKeyPress = m_selectSuitPage.returnKeyPress;
		FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);
		setInputActive (false);
		m_selectSuitPage.show ();
	}

	/// <summary>
	/// Requests a web page only to read the server time, then uses one rice ball at that time.
	/// </summary>
	IEnumerator testUseRiceBall() {
		var www = new WWW("http://www.google.com");

		while (!www.isDone) {
			yield return new WaitForEndOfFrame();
		}

		System.DateTime curTime;
		// The server Date header is used as the current time instead of the device clock; without
		// a readable one nothing is used.
		if (Common.tryGetServerTime(www, out curTime)) {
			PlayerData.Instance.useRiceBall(1, curTime);
		}
	}

	void birdRushPress() {
		if (m_exit || !m_inputActive) {
			return;
		}

		FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);
		FlowManager.Instance.changeFlow(FlowManager.Flow.BirdRush);
	}

	void iapPress() {
		if (m_exit || !m_inputActive) {
			return;
		}
		setInputActive(false);
		FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);
		FlowManager.Instance.ReturnKeyPress = m_storePage.returnKeyPress;
		m_storePage.pageShow();
	}

	/// <summary>
	/// Busy locks input; idle unlocks it if the suit table is loaded.
	/// </summary>
	void onLeaderboardBusy(bool busy) {
		setInputActive(!busy);
	}

	void setInputActive (bool active)
	{
		// Input stays locked until load() has filled the suit table.
		if (active && m_suitsMaterialList.Count == 0) {
			return;
		}
		m_inputActive = active;
		if (m_inputActive) {
			updateSuitInfo();
			FXManager.Instance.screenToValue (false, 0.0f, 1.0f, 100);
		} else {
			FXManager.Instance.screenToValue (true, 0.8f, 1.0f, 6);
		}
	}

	/// <summary>
	/// Shared close handler for settings, suit select and store: gives the back key back to the
	/// quit toggle and unlocks input.
	/// </summary>
	void inputActive ()
	{
		FlowManager.Instance.ReturnKeyPress = returnKeyPress;
		setInputActive (true);
	}

}
