/*
 * Starts the app's services (log, leaderboard, in-app purchases and a download of ad settings),
 * then runs a fixed list of startup screens one after another and finally switches the flow to the
 * menu or the tutorial. Start fills m_taskList with coroutine factories, and doAllTask runs each
 * one to its end before starting the next. The ad download (init) and LogManager's init run
 * alongside that list. waitInitFinishAndExit is always the last task: it polls both managers'
 * InitDone and the m_init flag that init sets. The language task is added only while the in-game
 * tutorial is unfinished, and it waits for langeuagePress to set m_languageSelected.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StartingPage : MonoBehaviour {

	/// <summary>
	/// Holds methods rather than running coroutines, so each task's coroutine is created only when
	/// doAllTask reaches it.
	/// </summary>
	private List<System.Func<IEnumerator>> m_taskList = new List<System.Func<IEnumerator>> ();

	public GameObject m_braveNiaLogoGO;
	public GameObject m_languagePageGO;

	private bool m_isTimeToBlack = false;
	private bool m_init = false;
	private bool m_languageSelected = false;
	private FXManager m_fxMgr;

	// Use this for initialization
	void Start () {

		m_fxMgr = FXManager.Instance;
		// set up data
		FXManager.Instance.screenToBlack (false, 0.3f, 100);
		FXManager.Instance.setLoadingEnable (true);
		LogManager logMgr = LogManager.Instance;
		GameData.setupCamera ();
		StartCoroutine (logMgr.init ());
		// init leaderboard
		LeaderboardMgr.Instance.init ();
		// start init ad, get ad setting online
		StartCoroutine (init ());
		// start init IAP
		IAPManager.Instance.init ();

		// setup task list
		m_taskList.Add (enableLoadIconAndBlack);
		// With the tutorial finished, the list is enableLoadIconAndBlack, waitBraveNiaIcon,
		// waitInitFinishAndExit; otherwise waitSelectLanguage sits third.
		m_taskList.Add (waitBraveNiaIcon);
		if (!PlayerData.Instance.FinishInGameTutorial) {
			m_taskList.Add(waitSelectLanguage);
		}
		m_taskList.Add (waitInitFinishAndExit);
		StartCoroutine (doAllTask ());
	}

	// Update is called once per frame
	void Update () {
	
	}

	IEnumerator init(){

		float timer = 0;
		bool timeout = false;
		// Polls once per frame and adds Time.deltaTime; once the total passes GameData.NetTimeOut,
		// it stops waiting and treats the download as timed out.
		WWW www = new WWW ("https://settings.example/KarateSelsatiaAdSetting.txt");
		while (!www.isDone) {
			timer += Time.deltaTime;
			if (timer > GameData.NetTimeOut) {
				timeout = true;
				break;
			}
			yield return new WaitForEndOfFrame ();
		}
		// On error, timeout or any missing table level, the three GameData ad flags keep their
		// current values.
		if (www.error == null && !timeout) {
			IDictionary dict = Common.fromMiniJson (www.text) as IDictionary;
			if (dict != null) {
				// find bundle platform from table
				IDictionary platformDict = dict [CurrentBundleVersion.platform] as IDictionary;
				if (platformDict != null) {
					IDictionary versionDict = platformDict [CurrentBundleVersion.version] as IDictionary;
					if (versionDict != null) {
						// a = parse bool(string)
						// "True" or "False" (any case) or a real boolean is read; any other value
						// leaves the flag as it is.
						bool value;
						string key = "AdColony";
						if (versionDict.Contains (key) && bool.TryParse (System.Convert.ToString (versionDict [key]), out value)) {
							GameData.m_adColonyVisiable = value;
						}
						key = "Bead";
						if (versionDict.Contains (key) && bool.TryParse (System.Convert.ToString (versionDict [key]), out value)) {
							GameData.m_interstitialVisiable = value;
						}
						key = "Banner";
						if (versionDict.Contains (key) && bool.TryParse (System.Convert.ToString (versionDict [key]), out value)) {
							GameData.m_bannerVisiable = value;
						}
					} else {
						Common.sysPrint ("has no version key");
					}
				} else {
					Common.sysPrint ("has no platform key");
				}
			} else {
				Common.sysPrint ("KarateSelsatiaAdSetting download failed");
			}
		} else {
			Common.sysPrint ("KarateSelsatiaAdSetting download TimeOut");
		}
		// Runs whatever the outcome, and m_init is set afterwards, so a failed download delays
		// startup by at most the timeout.
		AdManager.Instance.init ();
		m_init = true;
	}

	IEnumerator enableLoadIconAndBlack(){
		m_fxMgr.setLoadingEnable (true);
		yield return StartCoroutine (m_fxMgr.screenToBlack_p (false, 1.0f, 100));
	}

	IEnumerator waitBraveNiaIcon(){

		// Only fires if this task starts after StartPageTime has already passed; m_isTimeToBlack
		// keeps it from running twice.
		if(Time.timeSinceLevelLoad > GameData.StartPageTime && !m_isTimeToBlack){
			m_isTimeToBlack = true;
			FXManager.Instance.screenToBlack (true, 0.3f, 100);
			m_languagePageGO.SetActive(true);
		}
		while (Time.timeSinceLevelLoad < GameData.StartPageTime) {
			yield return 0;
		}
		yield return StartCoroutine (m_fxMgr.screenToBlack_p (true, 0.1f, 100));
	}

	/// <summary>
	/// Hides the loading icon and logo, shows the language page, then blocks each frame until
	/// langeuagePress sets m_languageSelected.
	/// </summary>
	IEnumerator waitSelectLanguage(){
		m_fxMgr.setLoadingEnable (false);
		m_braveNiaLogoGO.SetActive (false);
		m_languagePageGO.SetActive (true);
		yield return StartCoroutine (m_fxMgr.screenToBlack_p (false, 0.1f, 100));
		while (!m_languageSelected) {
			yield return 0;
		}
		yield return StartCoroutine (m_fxMgr.screenToBlack_p (true, 0.1f, 100));
		m_fxMgr.setLoadingEnable (true);
	}

	IEnumerator waitInitFinishAndExit(){
		LogManager logMgr = LogManager.Instance;
		LeaderboardMgr leaderBoardMgr = LeaderboardMgr.Instance;
		// All three must be done; LogManager and LeaderboardMgr report through InitDone, and init
		// reports through m_init.
		while (!logMgr.InitDone 
		       || !leaderBoardMgr.InitDone
		       || !m_init) {
			yield return 0;
		}

		if (PlayerData.Instance.FinishInGameTutorial) {
			FlowManager.Instance.changeFlow (FlowManager.Flow.Menu);
		} else {
			FlowManager.Instance.changeFlow (FlowManager.Flow.Tutorial);
		}
	}

	IEnumerator doAllTask(){
		int i = 0;
		// The count is read once, so tasks added after this point are not run.
		int size = m_taskList.Count;
		while (i < size) {
			yield return StartCoroutine (m_taskList [i] ());
			i++;
		}
	}

	/// <summary>
	/// Saves the chosen language code, then re-runs GameData.Init and reloads achievement item
	/// names, before setting the flag that lets waitSelectLanguage continue.
	/// </summary>
	public void langeuagePress(string code){
		PlayerData.Instance.Language = code;
		PlayerData.Instance.save ();
		GameData.Init ();
		AchievementSys.Instance.loadItemName ();
		m_languageSelected = true;
	}
}
