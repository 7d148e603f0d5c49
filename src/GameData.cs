// ========================================
// 遊戲用的變數與常數
// ========================================

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Static store shared by the game: tuning constants, resource paths, per-run state fields, and
/// suit tables that Init loads from Resources text assets. The reset methods restore most of the
/// per-run fields.
/// </summary>
public class GameData {
	public static int TargetFrameRate 					= 60;					// 目標運算fps
	public static int StageMax 							= 5;					// 遊戲關卡總數
	public static int ArmorTypeMax						= 3;					// 裝備種類
	public static int SuitSize 							= 7;					// 套裝種類數
	public static int CoinBouns							= 3;					// 撞到金鷲掉幾個珠寶
	public static int InterstitialAdProbability			= 333;					// 0~999 有多大機率會放全螢幕廣告
	public static int SuitLvMax							= 100;					// 裝備最大強化等級

	/// <summary>
	/// Returns the cost under the smallest level key at or above level, since SortedDictionary
	/// enumerates keys in ascending order. With keys 10→1 and 20→2, levels 15 and 20 both give 2
	/// and level 25 gives int.MaxValue. A suit index past the loaded list also gives int.MaxValue,
	/// so before loadSuitRiceBall runs every call returns int.MaxValue. A negative suit passes the
	/// count check and throws from the indexer.
	/// </summary>
	static public int getSuitNeedRiceBall( int suit, int level ){
		if( m_suitRiceBallList.Count <= suit ){ 
			return int.MaxValue;
		}
		foreach (int i in m_suitRiceBallList[suit].Keys) 
		{
			if ( i >= level )
				return m_suitRiceBallList[suit][i];
		}
		return int.MaxValue;
			
	}
	public static int RocketCondition 					= 5;					// 火箭出場條件(掉套裝可得的珠寶)
	public static float StrikeEffectTime 				= 0.1f;					// 命中特效播放時間
	/// <summary>
	/// Equals 1/60 as a float, the frame length at TargetFrameRate.
	/// </summary>
	public static float FrameTime 						= 0.016666668f;			// 每個運算fps執行的時間
	public static float CameraSize						= 3.6f;					// 攝影機大小
	public static float CameraNear						= 0.1f;					// 攝影機 near cliping plane
	public static float CameraFar						= 30.0f;				// 攝影機 far cliping plane
	public static float AttackDelay						= 0.1f;					// 攻擊間隔時間
	public static float GenerateTime					= 5f;					// 場景產生的時間
	public static float ObjZ							= 5f;					// obj 的 z 軸 為了解決殘影 z軸固定 然後FPS拿掉殘影
	public static float InGameWaitTime					= 2f;					// 遊戲一開始播放片頭的時間
	public static float ExcellentTimeDiff				= 0.04f;				// 判斷excellent的時間差值
	public static float EnemyInvincibleTime				= 0.1f;					// 敵人無敵時間(0.1是因為只執行一次update。用來計算擊中後，會有多個collier)
	public static float GoldCoin						= 1f;					// 珠寶補正
	public static float RewardCuntingPreSceond			= 1000;					// 每秒鐘跑1000的珠寶
	public static float StartPageTime					= 2;					// 進遊戲後，片頭顯示的時間
	public static float Suit05CoinHight					= 4.5f;					// 03裝掉的珠寶高度
	public static float DropCoinGround					= -0.23f;				// 珠寶掉到地板的座標
	public static float DropChestGround					= 0.2f;					// 寶箱掉落的地板
	public static float CoinAnimeTime					= 0.5f;					// 珠寶動畫時間
	public static float AdVideoDelayTimeMax				= 60.0f;				// 廣告上次出現最大間距
	public static Vector3 CameraPos						= new Vector3(3.525141f, 3f, -10f);// 攝影機長開距離
	public static Vector3 HeadPos						= new Vector3(0.12f, 0.2f, 0);	// 人頭的位子
	public static Vector3 BodyPos						= new Vector3( 0.3f, -1.67f	,0);// 身體的位子
	public static Vector3 LegPos						= new Vector3( 0.35f, -2.82f, 0);// 腳的位子
	public static Vector3 HitScorePos					= new Vector3(0f , 0.7f, 0f);	// 擊中時分數的座標
	public static float ShadowHight						= 0.292f;				// 主角影子的高度
	public static float NotifyGoldBirdTime				= 2f;					// 通知金鷲來
	public static float NotifyGoldBirdFlashTime			= 0.2f;					// 閃爍時間
	public static float NotifyGoldBirdFlashTimes		= 3f;					// 總計閃爍次數
	public static float NotifyWarningTime				= 2f;					// 左右警告圖閃爍的時間
	public static float InGameBannerShowTime			= 15f;					// 遊戲中banner出現的時間
	public static Vector2 MoneyPackageRange				= new Vector2( 4f, 12f);// 金鷲金额補正
	public static float NetTimeOut						= 5f;					// 網路超時時間
	public static string m_enemyRootName				= "EnemyRoot";			// 敵人根物件的名稱

	// 音樂相關
	public static string MusicKey						= "Music";						// PlayerPrefs設定有無音樂
	public static string SoundKey						= "Sound";						// PlayerPrefs設定有無音效
	public static int[] ItemPrice 						= { 100, 300, 600, 900 };		// 道具價格

	public static float InvincibleTime					= 100f;							// 道具無敵持續時間

	// 小鷲搶米糰遊戲中用的數值

	public static int[] RiceBallSpend					= {1, 2, 3, 4, 5};				// 同時裝備幾套裝+1 = 消耗米糰數
	public static int[] BirdStageNumber					= {3,3,3,3,3};					// 鷲的場景重複出現的次數
	public static float[] BirdStageCoinRate				= {1f, 2.5f, 4f, 6f, 9f};		// 珠寶倍率
	public static float[] BirdStageTime					= {180f, 180f, 180f, 180f, 180f};// 鷲場景出現時間
	public static float BirdInitSpeedRatio				= 1.0f;							// 小鷲場景 主角起始速度
	public static int BirdStageCoinBase					= 100;							// 珠寶基本分數
	public static int BirdStageMax						= 5;							// 鷲場景種類數
	public static int BirdStageTakeDown					= 50;							// 每隻鷲珠寶提升的倍率
	public static int BirdStageStrike					= 25;							// 撞到每隻鷲珠寶提升的倍率
	public static int BirdStageCombo					= 10;							// 每個Combo珠寶提升的倍率
	public static int BirdStageTakeDownCoin				= 100;							// 基礎珠寶
	public static int BirdStageStrikeCoin				= 100;							// 撞到珠寶的點數
	public static int BirdStageComboCoin				= 100;							// 撞到珠寶的點數
	public static int BirdStageSceneCoin				= 50;							// 一幕場景填的珠寶
	public static int MaxRiceBall						= 5;							// 最多消耗米糰
	public static float RiceBallTime					= 600;							// 米糕回重的時間

	//主遊戲中用的數值

	public static int AccelerateScenes					= 3;							// 幾個場景後會加速
	public static float InitSpeedRatio					= 1.2f;							// 起始速度倍率
	public static float AccelerateRatio					= 0.16f;						// 加速倍率
	public static float RushSpeedTimeEndOffset			= 2f;							// Goal 後移多少結束
	public static float RushSpeedRatio					= 2.0f;							// RushSpeed的倍率
	public static int FirstContinueCoin					= 300;							// 第一次出現時的再戰金額
	public static int ContinueCoin						= 1000;							// 持續再戰的費用

	//放送中的數值
	public static float PopcornButtonShowHight			= -285;							// 顯示在畫面上的高度
	public static float PopcornButtonHideHight			= -421.15f;						// 顯示在畫面外的高度(安全高度)

	public static float ConnectingFlashTime				= 0.3f;							// Connecting硯滅的時間
	public static float HasVideoTime					= 1.5f;							// 有廣告的顯示秒數
	public static float NoVideoTime						= 3f;							// 無廣告的顯示秒數
	public static float PopcronFadeOutTime				= 1f;							// 廣告消失的時間(淡出時間)
	public static float PopcornButtonRiseTime			= 1f;							// 爆米花上升的時間

	public static Vector3 MessageHidePos				= new Vector3(0f, -480, 0f);	// 顯示在畫面外的高度(安全高度)
	public static Vector3 MessageShowPos				= new Vector3(0f, -330, 0f);	// 資訊顯示坐標
	public static float MessageUPTime					= 0.5f;							// 資訊顯示上升時間
	public static float MessageDownTime					= 0.5f;							// 資訊顯示下降時間
	public static float MessageStayTime					= 2f;							// 資訊顯示停留時間
	public static float MessageSpeedStayTime			= 1;							// 速度顯示的下使時間
	public static float MessageSpeedHideTime			= 0.2f;							// 速度顯示的閃爍時間
	public static int MessageSpeedShowTimes				= 3;							// 速度顯示的閃爍次數

	// 裝備中使用的數值
	public static Vector3 MaxDropForce					= new Vector3(10f, 5f, 0);		// 裝備彈跳的最大力量
	public static Vector3 MinDropForce					= new Vector3(5f, 2f, 0);		// 裝備彈跳最小力量
	public static Vector3 MaxDropImpact					= new Vector3(10f, 20f, 0);		// 裝備被擊飛的最大衝量
	public static Vector3 MinDropImpact					= new Vector3(5f, 10f, 0);		// 裝備被擊飛的最小衝量

	/// <summary>
	/// ArmorGroundAngle, ArmorGroundPos and ArmorRotateCenter each hold 15 rows, the same as
	/// StageMax times ArmorTypeMax.
	/// </summary>
	public static float[] ArmorGroundAngle				= {-7.85f, 0, -16.71f, 4.93f, -99.27f, 0, -169.82f, 249.5f, -85.8f, 7.82f, 85.13f, -73.87f, 0, 0, -142.11f};	// 裝備掉落角度
	public static float[,] ArmorGroundPos				= {{0 , 0.77f}
															  ,{0 , 0.42f}
															  ,{0 , 0.26f}
															  ,{0, 0}
															  ,{4.17f, 0.06f}
															  ,{0 , 0.26f}
															  ,{1.31f, 0.82f}
															  ,{9.83f, 0.1f}
															  ,{0, 0}
															  ,{0, 0}
															  ,{7.75f, 0.31f}
															  ,{0, 0}
															  ,{0, 0}
															  ,{0, 0.41f}
															  ,{0, 0.21f}};			// 裝備掉落地面的高度

	public static float[,] ArmorRotateCenter			= {{-0.09f, -0.19f}
		,{-0.05f , -0.11f}
		,{0.04f , 0f}
		,{-0.06f, 0.22f}
		,{-0.13f, -0.04f}
		,{0f , 0.08f}
		,{0.03f, 0.41f}
		,{-0.13f, 0.01f}
		,{-0.12f, 0.06f}
		,{-0.03f, 0.29f}
		,{-0.13f, 0}
		,{-0.07f , 0}
		,{-0.05f, 0.37f}
		,{-0.18f, -0.08f}
		,{-0.14f, 0}};	// 可以旋轉的中心點

	// Label用的數值
	public static int CoinScore							= 50;						// 金幣的點數
	public static int GiraffeScore_Hit					= 100;						// 長頸鹿打到的點數
	public static int GiraffeScore_Strike				= 200;						// 撞到長頸鹿的點數
	public static int BirdScore_Hit						= 150;						// 小鷲命中獲得的點數 
	public static int BirdScore_Strike					= 300;						// 小鷲撞到獲得的點數
	public static int GoldBirdScore_Hit					= 250;						// 金烏打到獲得的點數
	public static int GoldBirdScore_Strike				= 500;						// 撞到金鳥獲得的點數
	public static int ArmorScore						= 80;						// 裝備人物獲得的點數
	public static int[,]	ComboScore					= { {10, 50},				// Combo累計獲得的點數
															{ 20, 100},
															{ 30, 150},
															{ 40, 200},
															{ 50, 250},
															{ 60, 300},
															{ 70, 350},
															{ 80, 400},
															{ 90, 450},
															{ 100, 500},
															{ 99999999, 1000} };
	public static int ComboBaseScore					= 50;						// 組合基本分數
	public static int ComboAddScore						= 50;						// 組合增加的分數
	public static float HitScoreStayTime				= 0.6f;						// 顯示分數的持續時間
	public static float HitScoreJumpTime				= 0.3f;						// 顯示分數上升的時間

	// 小鷲用的數值
	public static int GoldBirdDropRate					= 1000;						// 金鳥掉落珠寶的機率
	public static float GoldBirdSceneTime				= 10;						// 金鳥場景持續時間
	public static float ChestTime						= 5f;						// 寶箱出現後，顯示在主角上面的時間

	public static float[] ChestMoneyPackage				= { 50, 50, 50 };			// 寶箱掉落轉盤獲得珠寶的機率
	public static float[] GoldBridChestRate				= { 100, 0, 0 };			// 打金鳥掉落轉盤的機率

	public static float[] ChestDropItem					= { 25, 5, 40, 10, 10, 10};	// 寶箱掉落道具的機率

	public static float[] RushTime						= { 15f, 15f, 15f};			// 不同LV吃到串糖時的持續時間
	public static float[] DoubleTimeMax					= { 20f, 20f, 20f};			// 連續吃到雙倍時間寶箱時能累加的最大時間


// ==============記錄狀態用的變數==========================================

	// 寄存當前的遊戲資訊
	public static int m_coinScore						= 0;					// 目前珠寶數量
	public static int m_armorScore						= 0;					// 完整裝備總數
	public static float m_speed							= 10;					// 當前遊戲速度 (基本速度)
	/// <summary>
	/// Neither reset method touches this field, m_coinScore, m_armorScore, m_fps or
	/// m_birdStageSceneIndex, so resetting a run leaves them as they were.
	/// </summary>
	public static float m_speedAdded					= 1;					// 速度用
	public static Vector3 m_checkPos					= Vector3.zero;			// 音樂起始軸的位置
	public static float m_standByTime					= 0.2f;					// 音樂起始時間
	public static float m_bpm							= 150;					// 音樂的 BPM
	public static float m_partitionTime					= 0;					// 四分音符的時間
	/// <summary>
	/// Multiplies m_speed in getStageSpeed. resetVariable sets it to InitSpeedRatio and
	/// birdResetVariable sets it to BirdInitSpeedRatio.
	/// </summary>
	public static float m_speedRatio					= 1;					// 總體速度倍率
	/// <summary>
	/// getTimeRemain measures distance from this transform, so it must be assigned before those
	/// calls or they throw NullReferenceException.
	/// </summary>
	public static Transform m_checkPointTrans			= null;					// 音符基準點
	/// <summary>
	/// Must be assigned before getStageRealSpeed is called, which reads its velocity.x.
	/// </summary>
	public static TranslateTween m_cameraTransTween		= null;					// 攝影機移動轉換元件
	/// <summary>
	/// culFPS accumulates into m_fpsTimer and m_frames and publishes the count to m_fps about once
	/// per second.
	/// </summary>
	public static float m_fpsTimer						= 0;					// 運算每秒幾次的timer
	public static float m_frames						= 0;					// 目前運算次數
	public static float m_fps							= 0;					// 目前每秒運算次數
	public static int m_continueTimes					= 1;					// 目前再戰的次數

	public static int m_videoAdRemind					= 1;					// 多場平台沒廣告
	public static int m_birdStageSceneIndex				= 0;					// 目前小鷲場景的index
	public static bool m_musicEanble					= true;					// 音樂是否啟用
	public static bool m_soundEnable					= true;					// 音效是否啟用
	public static bool m_adColonyVisiable				= false;				// 是否有多場的廣告
	public static bool m_interstitialVisiable			= false;				// 播完影片korack是否要出現
	public static bool m_bannerVisiable					= false;				// banner秀出來的狀況
	public static bool m_playPrestartTutorial			= false;				// 玩家是否看過教學

	// 裝備用遊戲物件引用
	public static List<List<Level>> m_suitsMaterialList	= new List<List<Level>>();	// 裝備每種等級所需物品的數量 ( Lv 0 == 不存在，每次使用要先-1 )
	
	// 道具引用用的List
	public static List<int> m_gameItemFlag				= new List<int>();			// 道具使用狀況 0 = 可用 / 1 = 使用中  [ 0 = 極快, 1 = 無敵 , 2 = 分身 , 3 = 全網 ]
	/// <summary>
	/// Built by loadSuitEffect for levels 1 to SuitLvMax, so index 0 holds level 1.
	/// </summary>
	public static List<List<List<int>>> m_suitEffectList = new List<List<List<int>>>();	// 裝備的效果 [ SuitLV ] [ suitIndex ][ effectIndex ]
	/// <summary>
	/// One ascending level→cost table per suit, filled by loadSuitRiceBall and read by
	/// getSuitNeedRiceBall.
	/// </summary>
	public static List<SortedDictionary<int, int>> m_suitRiceBallList = new List<SortedDictionary<int, int>>();	// 裝備LV對應的米糰消耗
	/// <summary>
	/// Number of effect values each suit has in a level row. loadSuitEffect reads these first and
	/// uses them to split every level row.
	/// </summary>
	public static List<int> m_suitKeyNumber				= new List<int>();			// 所有裝備要吃到的次數
	
	// 檔案路徑
	public static string ResourcesPath					= "Assets/Resources/";
	public static string DebugDisplayPrefabPath			= "DebugDisplay";
	public static string StartingPagePrefabPath			= "StartingPage";
	public static string MenuPagePrefabPath				= "Prestart";
	public static string StageManagerPrefabPath			= "StageManager";
	public static string BirdRushPrefabPath				= "BirdRushStage";
	public static string TutorialPrefabPath				= "TutorialStage";
	public static string BackgroundPrefabPath			= "Background1";
	public static string StageDataPath					= "StageData/";
	public static string IndexFilePath					= "BlockData/IndexFile";
	public static string BlockDataPath					= "BlockData/";
	public static string FadeInDataPath					= "FadeInData";
	public static string FXManagerPath					= "FXManager";
	public static string InGameUIPath					= "InGameUI_ngui";
	public static string[] EnemysPath					= { "EnemyBird", "EnemyGiraffe", "EnemyBird_Gold" };					// Enemy的Prefab路徑
	public static string CoinPath						= "coin";					// coin 的 prefab
	public static string JewelPath						= "jewel";					// jewel 的 prefab
	public static string DoublePath						= "double";					// double 的 prefab
	public static string WingPath						= "coin";					// 米糰 的 prefab
	public static string HeadArmorPath					= "armor_head";				// head 的 prefab
	public static string BodyArmorPath					= "armor_body";				// body 的 prefab	
	public static string LegArmorPath					= "armor_leg";				// leg 的 prefab
	public static string RewardPrefabPath				= "Reward";					// 掉落珠寶動畫
	public static string[] MainRolePrefabPath			= { "MainRole_01", "MainRole_02", "MainRole_03", "MainRole_04", "MainRole_05", "MainRole_06", "MainRole_07"};	// 主角的的prefab的路徑

// -------------- 遊戲常數 -------------------------------

	// 道具旗標
	public enum GameItem {
		FrontAlpha 	= 0, 
		Invincible 	= 1,
		Gloves		= 2,
		Net			= 3,
		Max			= 4,
	};

	// 道具掉落的道具
	public enum Item {
		Coin 		= 0,				// 珠寶數量 int
		Score		= 1,				// 點數 int
		Scene1_head = 2,				// 場景1頭 int
		Scene1_body	= 3,				// 場景1身體
		Scene1_leg	= 4,				// 場景1腳
		Scene2_head = 5,				// 場景2頭
		Scene2_body	= 6,				// 場景2身體
		Scene2_leg	= 7,				// 場景2腳
		Scene3_head = 8,				// 場景3頭
		Scene3_body	= 9,				// 場景3身體
		Scene3_leg	= 10,				// 場景3腳
		Scene4_head = 11,				// 場景4頭
		Scene4_body	= 12,				// 場景4身體
		Scene4_leg	= 13,				// 場景4腳
		Scene5_head = 14,				// 場景5頭
		Scene5_body	= 15,				// 場景5身體
		Scene5_leg	= 16,				// 場景5腳
		Suit1		= 17,				// 公主襪
		Suit2		= 18,				// 限定頭盔
		Suit3		= 19,				// 熊熊圍兜
		Suit4		= 20,				// 珍珠腰帶
		Suit5		= 21,				// 帥氣手套
		Suit6		= 22,				// 限定翅膀
		Suit7		= 23,				// 限定尾巴
		Max			= 24,				// 道具數量
	};

	/// <summary>
	/// Equals 24, the count of Item values before Max.
	/// </summary>
	public static int m_maxItem							= (int)Item.Max;		// PlayerData 的道具數量

	// alltext 裡標籤文字的欄位
	public static class TextsCSV {
		public const int ACHIEVEMENT_TEXT				= 0;
		public const int BESTSCORE_TEXT					= 0;
	}

	// 素材名稱和素材數量
	public struct Material {
		public Material ( int type, int amount ) {
			Type	= type;
			Amount	= amount;
		}
		public int Type;		// 素材Type
		public int Amount;		// 該素材的數量
	}

	// 套裝強化的需求
	public struct Level{
		public List<Material> Data;	// 該等級的所有素材
	}

	// 文字檔
	public static CSVLoader m_allTextCSV				= null;	// all text

	/// <summary>
	/// These three methods index m_gameItemFlag by the GameItem value. cleanGameItemFlags must have
	/// filled the list first (Init does), or they throw ArgumentOutOfRangeException. GameItem.Max
	/// itself is always out of range.
	/// </summary>
	public static void addGameItemFlags( GameItem itemFlag ){
		m_gameItemFlag[ (int) itemFlag ] = 1;
	}

	public static void removeGameItemFlags( GameItem itemFlag ){
		m_gameItemFlag[ (int) itemFlag ] = 0;
	}

	/// <summary>
	/// Any nonzero entry counts as active, though add and remove only write 1 and 0.
	/// </summary>
	public static bool hasGameItemFlags( GameItem itemFlag ){
		return m_gameItemFlag[ (int) itemFlag ] != 0;
	}

	/// <summary>
	/// Because Clear runs first, count is always 0. The loop therefore appends GameItem.Max zeros,
	/// leaving four inactive flags whatever the list held before.
	/// </summary>
	public static void cleanGameItemFlags(){
		m_gameItemFlag.Clear();
		int count = m_gameItemFlag.Count;
		for ( int i = 0; i < ((int)GameItem.Max) - count; ++i ) {
			m_gameItemFlag.Add(0);
		}
	}
	public static float[] m_rewardItem					= null;

	/// <summary>
	/// Restores the same fields as resetVariable. The only difference is m_speedRatio, which starts
	/// at BirdInitSpeedRatio (1.0) here instead of InitSpeedRatio (1.2).
	/// </summary>
	public static void birdResetVariable() {
		// 寄存當前的遊戲資訊
		m_speed			= 10;
		m_standByTime	= 0.2f;					// 音樂起始時間
		m_bpm			= 150;
		m_partitionTime	= 0;					// 四分音符的時間
		m_speedRatio	= BirdInitSpeedRatio;
		m_continueTimes	= 1;					// 再戰的次數
		m_checkPos		= Vector3.zero;			// 回到檢查點時要設定的主角位置
		m_videoAdRemind		= 1;					// 已經有幾次沒出影片了？
		m_frames			= 0;					// fps中 frame的數量
		m_fpsTimer			= 0;					// fpsTimer
	}

	/// <summary>
	/// Scales the base of 100 by the stage's rate and rounds. Index 1 gives 2.5 × 100 = 250, index
	/// 4 gives 900, and any index of 5 or more gives 0. A negative index throws.
	/// </summary>
	public static int getBirdBaseCoin( int index) {
		if ( index >= BirdStageCoinRate.Length )
			return 0;
		return Mathf.RoundToInt( BirdStageCoinRate[index] * BirdStageCoinBase );
	}

	/// <summary>
	/// Sets per-run fields back to their start values. This includes m_continueTimes = 1, so
	/// getContinueCoin returns the first-continue price again.
	/// </summary>
	public static void resetVariable() {
		// 寄存當前的遊戲資訊
		m_speed					= 10;			// 當前遊戲速度
		m_standByTime			= 0.2f;			// 音樂起始時間
		m_bpm					= 150;			// 音樂的 BPM
		m_partitionTime			= 0;			// 四分音符的時間
		m_speedRatio			= InitSpeedRatio;
		m_continueTimes			= 1;			// 再戰的次數
		m_checkPos				= Vector3.zero;	// 回到檢查點時要設定的主角位置
		m_videoAdRemind		= 1;					// 已經有幾次沒出影片了？
		m_frames			= 0;					// fps中 frame的數量
		m_fpsTimer			= 0;					// fpsTimer
	}

	// 計算現在遊戲的速度
	public static float getStageSpeed() {
		// Base speed times the ratio: after resetVariable this is 10 × 1.2 = 12.
		return m_speed * m_speedRatio;
	}

	public static float getStageRealSpeed() {
		// Throws NullReferenceException until m_cameraTransTween is assigned.
		return m_cameraTransTween.m_velocity.x;
	}

	// 取得音樂開始的位置
	public static float getMusicStartX(){
		// The music timeline starts at the checkpoint plus the distance covered during the
		// stand-by time at base speed. With defaults this is 0 + 0.2 × 10 = 2.
		return m_checkPos.x + m_standByTime * m_speed;
	}

	/// <summary>
	/// Inverse of getPosFromTime. Both use m_speed alone, not the ratio used by getStageSpeed. With
	/// defaults, x = 12 gives (12 − 2) / 10 = 1 second, and getPosFromTime(1) gives 12 back.
	/// Positions before x = 2 give negative times.
	/// </summary>
	public static float getTimeFromPosX( float posX ) {
		float musicStartX = getMusicStartX();
		return ( posX - musicStartX ) / m_speed;
	}

	public static float getPosFromTime( float sumTime ) {
		float musicStartX = getMusicStartX();
		return musicStartX + sumTime * m_speed;
	}

	/// <summary>
	/// Maps an object's x position onto the music timeline through getTimeFromPosX.
	/// </summary>
	public static float getTimeInfo( GameObject go ) {
		return getTimeFromPosX( go.transform.position.x );
	}


	/// <summary>
	/// Uses the absolute distance, so objects on either side of the checkpoint give a positive
	/// time. It divides by getStageSpeed, which includes m_speedRatio: a distance of 6 at speed 12
	/// gives 0.5 seconds.
	/// </summary>
	public static float getTimeRemain( Transform trans )
	{	return 	Mathf.Abs( trans.position.x - m_checkPointTrans.position.x ) / getStageSpeed();
	}

	public static float getTimeRemain( float posX ){
		return Mathf.Abs( posX - m_checkPointTrans.position.x ) / getStageSpeed();
	}

	/// <summary>
	/// Counts calls until more than one second of frameTime has built up, then publishes the count
	/// as m_fps and restarts both counters. Time beyond the second is dropped. The return value is
	/// the last published count, which is 0 only before the first full second.
	/// </summary>
	public static float culFPS( float frameTime ) {
		m_fpsTimer += frameTime;
		++ m_frames;
		if ( m_fpsTimer > 1 ) {
			m_fps = m_frames;
			m_frames = 0;
			m_fpsTimer = 0;			
		}
		return m_fps;
	}

	/// <summary>
	/// The first continue costs FirstContinueCoin (300). After that the price is (m_continueTimes −
	/// 1) × ContinueCoin, so times 2 costs 1000 and times 3 costs 2000.
	/// </summary>
	public static int getContinueCoin(){
		return ( m_continueTimes == 1 ? FirstContinueCoin : ( m_continueTimes - 1) * ContinueCoin );
	}

	/// <summary>
	/// Uses the main camera, or instantiates the Main Camera prefab from Resources if there is
	/// none. Dividing height/width by 0.5625 (9/16) keeps the visible width at 2 × 3.6 × 16/9 =
	/// 12.8 world units on any aspect. A 16:9 landscape screen keeps size 3.6, while a 1080×1920
	/// portrait screen gets about 11.4.
	/// </summary>
	public static void setupCamera(){
		Camera cam = Camera.main;
		if (cam == null) {
			cam = Object.Instantiate(Resources.Load<Camera>("Main Camera")) as Camera;
		}
		cam.orthographicSize = CameraSize * ((float)Screen.height / (float)Screen.width) / 0.5625f;
	}

	/// <summary>
	/// Loads the text asset named alltext_ plus the player's language, so PlayerData.Instance must
	/// be ready first. The asset must exist for that language, since Resources.Load returns null
	/// for a missing one and reading file.text then throws.
	/// </summary>
	public static void loadAllText(){
		// 取得目前token
		string language = PlayerData.Instance.Language; 
		TextAsset file = Resources.Load( "alltext_" + language ) as TextAsset;
		m_allTextCSV = new CSVLoader();
		m_allTextCSV.setAllStr( file.text );
	}

	/// <summary>
	/// Reads a row Suit_j_i for every suit j and every level i below SuitLvMax. Each nonzero column
	/// k becomes a Material of type k, so a row of 0, 3, 0, 5 yields (1, 3) and (3, 5). A missing
	/// row is logged and still adds an empty Level, which keeps the list index equal to the level.
	/// Entries are appended, so a second call adds another full set after the first.
	/// </summary>
	public static void loadSuitLV(){
		CSVLoader csvLoader = new CSVLoader();
		TextAsset file = Resources.Load( "suit" ) as TextAsset;
		csvLoader.setAllStr( file.text );
		
		int maxSuitLV = GameData.SuitLvMax;
		for( int j = 0; j < GameData.SuitSize; ++ j ) {

			List<Level> Materials = new List< Level >();
			for( int i = 0; i < maxSuitLV; ++i ) {
				Level lv;
				lv.Data = new List<Material>();
				string searchStr = "Suit_" + j + "_" + i;	// 目前搜尋用的字串
				if ( csvLoader.searchKey( searchStr ) ) {
					int paraCount = csvLoader.getParameterCount();
					for( int k = 0; k < paraCount; ++k ) {
						int amount = csvLoader.getInt( k );
						if ( amount == 0 ) {
							continue;
						}
						Material mate = new Material( k , amount );
						lv.Data.Add( mate );
					}
				}else {
					Common.sysPrint( "Key not found " + searchStr );
				}
				Materials.Add( lv );	// 放入該等級
			}
			m_suitsMaterialList.Add( Materials );
		}
	}
	
	/// <summary>
	/// First reads the keyNumber row. The count for suit i comes from the column whose index is the
	/// sum of the earlier suits' counts: with counts 2 and 1, suits 0 and 1 read columns 0 and 2,
	/// and suit 2 reads column 3. Then, for each level row named 1 to SuitLvMax, it calls the
	/// parameterless getInt that many times per suit, in suit order.
	/// </summary>
	public static void loadSuitEffect(){
		CSVLoader csvLoader = new CSVLoader();
		TextAsset file = Resources.Load( "suitEffect" ) as TextAsset;
		csvLoader.setAllStr( file.text );
		
		// 裝備效果個數
		csvLoader.searchKey( "keyNumber" );
		int offSet = 0;
		for( int i = 0; i < GameData.SuitSize; ++ i ) {
			int keyNum = csvLoader.getInt( offSet );
			m_suitKeyNumber.Add( keyNum );
			offSet = ( offSet + keyNum );
		}
		
		// 每裝等的數值
		for( int i = 1; i < (GameData.SuitLvMax + 1) ; ++ i ) {
			csvLoader.searchKey( i.ToString() );
			List< List<int> > suitEffects = new List<List<int>>( ); 
			for( int j = 0; j < GameData.SuitSize; ++ j ) {
				List<int> effects = new List<int>();
				for ( int z = 0, num = m_suitKeyNumber[j] ; z < num; ++ z ) {
					effects.Add( csvLoader.getInt( ) );
				}
				suitEffects.Add( effects );
			}
			m_suitEffectList.Add( suitEffects );
		}
	}
	
	/// <summary>
	/// Reads the suit count from the SuitMax row, then for each suit reads rows Suit_i_0, Suit_i_1
	/// and onward until one is missing. Column 0 is the level key and column 1 the cost. A gap ends
	/// the scan, so Suit_i_3 is ignored when Suit_i_2 is absent. A repeated level key makes
	/// SortedDictionary.Add throw ArgumentException.
	/// </summary>
	public static void loadSuitRiceBall(){
		CSVLoader csvLoader = new CSVLoader();
		TextAsset file = Resources.Load( "suitRiceBall" ) as TextAsset;
		csvLoader.setAllStr( file.text );
		
		csvLoader.searchKey( "SuitMax" );
		int suitMax = csvLoader.getInt();
		for ( int i = 0; i < suitMax; ++i ) 
		{
			SortedDictionary<int, int> dic = new SortedDictionary<int,int>();
			int index = 0;
			string key = "Suit_" + i + "_" + index;
			while(csvLoader.searchKey( key ) )
			{
				dic.Add( csvLoader.getInt(0), csvLoader.getInt(1) );
				key = "Suit_" + i + "_" + ++index;
			}
			m_suitRiceBallList.Add( dic );
		}
	}

	/// <summary>
	/// Text loading needs PlayerData's language. The three suit loaders only append to their lists,
	/// and cleanGameItemFlags runs last to set the four item flags to inactive.
	/// </summary>
	public static void Init(){
		loadAllText();
		loadSuitLV();
		loadSuitEffect();
		loadSuitRiceBall();
		cleanGameItemFlags();
	}

	/// <summary>
	/// With no key, the label's GameObject name is the lookup key, and index picks the column. If
	/// the key is absent, the label keeps its current text. loadAllText must have loaded
	/// m_allTextCSV first.
	/// </summary>
	public static void setUILabelTextFromCSV( UILabel textObj, int index = 0, string key = "" ){
		string searchStr = key;
		if ( string.IsNullOrEmpty( searchStr ) ) {
			searchStr = textObj.gameObject.name;
		}
		if ( m_allTextCSV.searchKey( searchStr ) ) {
			textObj.text = m_allTextCSV.getString( index );
		}
	}

	// 取得各套裝是否可以強化
	public static List<bool> getMaterialEnableArray(){
		// A false entry means the suit cannot be upgraded now. That happens for suit 6 while its
		// getSuitLevel is 0, for any suit at SuitLvMax, and for any suit whose next-level
		// materials exceed what the player holds. Only the first three materials of a level are
		// compared.
		int suitSize = GameData.SuitSize;
		// The argument only sets capacity; the list starts empty and the loop adds each entry.
		List<bool> enableArray = new List<bool>( suitSize );
		PlayerData pd = PlayerData.Instance;

		for ( int i = 0; i < suitSize; ++i ) {
			enableArray.Add( true );	// 目前選單設為可強化
			if( i == 6 && pd.getSuitLevel(6) == 0 ){
				enableArray[i] = false;
				continue;
			}

			// lvNow indexes the material table, which holds levels 0 to SuitLvMax − 1. The
			// max-level check below keeps level 100 from indexing past its end.
			int lvNow = (int) pd.getItem( (int)Item.Suit1 + i );	// 目前套裝強化
			if ( lvNow == GameData.SuitLvMax ){
				enableArray[i] = false;
				continue;
			}

			Level lvData = GameData.m_suitsMaterialList[i][lvNow];
			for ( int j = 0 ; j < 3; ++j ) {
				if ( j < lvData.Data.Count ) {
					Material material = lvData.Data[j];
					// For example, if the level needs 500 of item type 0 and getItem(0) returns
					// 300, the suit is marked false. The loop keeps going, but a false is never
					// set back to true.
					if ( material.Amount > (int) pd.getItem(material.Type) ) {
						enableArray[i] = false;
					}
				}
			}
		}
		return enableArray;
	}
}
