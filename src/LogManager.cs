/*
 * Sends analytics events through FlurryManager. init is a coroutine that turns logging on only
 * outside the Unity editor and only when there is an internet connection, then reads or creates a
 * stored device ID and sends start-up events with each suit level and each achievement value.
 * onceGame and leaderboardClick return early unless init enabled logging, so they record nothing
 * when called before it or when logging stayed off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LogManager : MonoSingleton<LogManager> {
	public struct OnceGameData {
		public int				OnigiriUse;
		public int				VideoPress;
		public int				StageMode;
		public int				SuitIndex;
		public int 				SuitLV;
		public int				Score;
		public int 				Coin;
		public float 			Time;
		public List< int >		Items;
	}

	public bool InitDone { get; set; }

	private bool 		m_enable 			= false;
	public	FlurryManager m_flurry;
	private string		m_deviceID			= string.Empty;


	void Start(){

	}

	void Update(){

	}

	/// <summary>
	/// Every return path sets InitDone to true, so callers waiting on it proceed whether or not
	/// logging was enabled.
	/// </summary>
	public IEnumerator init() {
		InitDone = false;

		DebugDisplay dd = DebugDisplay.Instance;
		if ( Application.platform == RuntimePlatform.OSXEditor 
		    || Application.platform == RuntimePlatform.WindowsEditor ) {
			InitDone = true;
			yield break;
		}
		m_enable = true;

		m_enable = Common.hasInternet();
		if ( !m_enable ) {
			InitDone = true;
			yield break;
		}

		m_deviceID = GetDeviceID();
		yield return StartCoroutine( sendAPPStart() );
		InitDone = true;
	}

	/// <summary>
	/// The Items list is serialized with Common.toMiniJson into a single Item entry.
	/// </summary>
	public void onceGame( OnceGameData onceGameData ){
		if ( !m_enable )
			return;
		
		Hashtable table = new Hashtable();
		table["OnigiriUse"] = onceGameData.OnigiriUse;
		table["VideoPress"] = onceGameData.VideoPress;
		table["StageMode"] = onceGameData.StageMode;
		table["SuitIndex"] = onceGameData.SuitIndex;
		table["SuitLV"] = onceGameData.SuitLV;
		table["Score"] = onceGameData.Score;
		table["Coin"] = onceGameData.Coin;
		table["Time"] = onceGameData.Time;
		table["Item"] = Common.toMiniJson( onceGameData.Items );
		FlurryManager.logEvent( "OnceStage", table );
	}

	public void leaderboardClick(){
		if ( !m_enable )
			return;

		FlurryManager.logEvent( "RankingClick" );
	}

	/// <summary>
	/// m_flurry must be assigned before this runs. It logs one SuitLV event keyed suit_0 to suit_6
	/// and one Achievement event keyed achi_0 upward, then ends in the same step.
	/// </summary>
	IEnumerator sendAPPStart() {
		m_flurry.init();
		if ( m_deviceID != null )
			FlurryManager.setUserID( m_deviceID );

		// 現在的裝備狀況
		PlayerData pd = PlayerData.Instance;
		Hashtable suitTable = new Hashtable();
		for ( int i = 0; i < GameData.SuitSize; ++i ){
			suitTable[ "suit_" + i ] = pd.getSuitLevel( i );
		}
		FlurryManager.logEvent( "SuitLV", suitTable );

		// 成就概況
		Hashtable achiTable = new Hashtable();
		AchievementSys achiSys = AchievementSys.Instance;
		for ( int i = 0; i < achiSys.Number; ++i ) {
			achiTable[ "achi_" + i ] = achiSys.getValue( i );
		}
		FlurryManager.logEvent( "Achievement", achiTable );
		yield break;
	}

	/// <summary>
	/// Reuses the ID saved under deviceId. When that value is missing or empty, it stores
	/// SystemInfo.deviceUniqueIdentifier there, so later launches report the same user ID.
	/// </summary>
	string GetDeviceID(){
		string uniqueID = PlayerPrefs.GetString ("deviceId", null );
		if( uniqueID == null || uniqueID.Length == 0 ) {
			uniqueID = SystemInfo.deviceUniqueIdentifier;
			PlayerPrefs.SetString("deviceId", uniqueID);
			PlayerPrefs.Save();
		}
		return uniqueID;
	}
}
