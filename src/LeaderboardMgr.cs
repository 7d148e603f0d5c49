using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;

public class LeaderboardMgr : MonoSingleton<LeaderboardMgr> {
	public Action<bool> OnBusy;
	bool				m_authenticated	= false;
	bool				m_loginStatus	= false;
	bool				m_init			= false;
	string				AuthenKey 		= "LeaderboardAuthen";
	string				LeaderboardKey	= "Score";
	bool				m_busy			= false;
	string				m_nextDo		= string.Empty;
	long				m_highScore		= 0;
	DebugDisplay		m_display;

	public bool InitDone {
		get {return m_init;}
	}

	public long HighScore{
		get { return m_highScore;}
	}

	public void init () {
		m_display = DebugDisplay.Instance;
		#if UNITY_ANDROID
		LeaderboardKey = "YOUR_LEADERBOARD_ID";
		GooglePlayGames.PlayGamesPlatform.Activate();
		m_authenticated = PlayerPrefs.GetInt(AuthenKey) == 1;
		if ( m_authenticated ) {
			socialAuth();
		}else {
			m_init = true;
		}
		#elif UNITY_IPHONE
		m_authenticated = PlayerPrefs.GetInt(AuthenKey) == 1;
		if ( m_authenticated ) {
			socialAuth();
		}else {
			m_init = true;
		}
		#else
		#endif
	}

	public void showLeaderboard( ){
		if ( !m_init || m_busy )
			return;
		if ( !m_authenticated ) {
			if ( Common.hasInternet() ) {
				setBusy(true);
				socialAuth();
				m_nextDo = "showLeaderboard";
			}
		} else {
			if ( m_loginStatus )
				Social.ShowLeaderboardUI();
		}
	}

	public void updateScore( int score ){
		// 尚未初始化，只好先直接跳開
		if( !m_init ) {
			return;
		}
		// 允可且目前無忙碌狀態
		if ( m_loginStatus && !m_busy ) {
			Social.ReportScore( score, LeaderboardKey, reportScoreEvent );
			setBusy( true );
		}
	}

	void socialAuth(){
		Social.localUser.Authenticate ( authenticateEvent);
	}

	void setBusy( bool busy ){
		if ( busy == m_busy )
			return;
		m_busy = busy;
		FXManager.Instance.setLoadingEnable(busy);
		if( OnBusy != null ){
			OnBusy( busy );
		}
	}

	void authenticateEvent ( bool success ) {
		setBusy(false);
		if ( success ) {
			m_authenticated = true;
			m_loginStatus = true;
			PlayerPrefs.SetInt( AuthenKey, 1 );
			PlayerPrefs.Save();
			if ( !string.IsNullOrEmpty( m_nextDo ) ) {
				Invoke( m_nextDo, 1.0f);
				m_nextDo = string.Empty;
			}else {
                #if UNITY_ANDROID
				Social.LoadScores( LeaderboardKey, onScoreLoaded);
                #elif UNITY_IOS
                UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform.ShowDefaultAchievementCompletionBanner(false);
                Social.LoadScores(LeaderboardKey, onScoreLoaded);
                #endif
			}
		} else {
			// A failed sign-in, such as one at start-up while offline, is tried again from the
			// ranking button.
			m_authenticated = false;
		}
		m_init = true;
	}

	void reportScoreEvent ( bool success ) {
		setBusy(false);
	}

    void iosOnScoreLoaded(bool result){
       
    }

	void onScoreLoaded(IScore[] scores) {
		if(scores.Length > 0) {
			// The board lists the top players first; only this player's own entry is their high score.
			foreach (var score in scores) {
				if (score.userID == Social.localUser.id) {
					m_highScore = score.value;
					break;
				}
			}
			PlayerData pd = PlayerData.Instance;
			long scoreNow = (long)pd.Score;
			if ( scoreNow < m_highScore ) {
				pd.Score = m_highScore;
				pd.save();
			}else if ( scoreNow > m_highScore ){
				updateScore( (int)pd.Score);
			}
		}
	}
}
