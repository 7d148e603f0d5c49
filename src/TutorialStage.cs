/*
 * Builds the in-game tutorial scene and plays a scripted list of steps read from the
 * InGameTutorial CSV. The init coroutine loads the player, background, camera tween, UI and fade
 * data over several frames. It then fills m_nodeList and starts tutorialFlowProc. Each step runs
 * an action and then waits on its finish condition before the next step begins. PlayerCtrl attack
 * events set flags that the punch, kick and head waits read. Enemy collisions score hits, drop
 * coins, and mark named enemies as attackable once they reach the recycle collider.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialStage : MonoBehaviour {

	/// <summary>
	/// One tutorial step. The generic fields mean different things per TaskName: ScreenBlack turns
	/// Float1 into a flag (0.5 or more is true) and passes Float2 as the second argument, while
	/// TapIcon uses Float1 and Float2 as the x and y of the icon.
	/// </summary>
	private class Node{
		public string TaskName;
		public bool Boolean1;
		public int Int1;public int Int2;public float Float1;public float Float2;
		public float FinishFloat1;
		public string String1;
		public string FinishType;
	}

	/// <summary>
	/// Reused for each tap icon position; z stays 0.
	/// </summary>
	private Vector3 m_v3Temp = new Vector3 (0, 0, 0);

	// flow data
	private List<Node> m_nodeList = new List<Node> ();

	// Object
	public Transform m_checkObj;

	public DropItemManager m_dropItemMgr;

	// black sprite
	public SpriteRenderer m_black1;
	public SpriteRenderer m_black2;

	public GameObject m_strikeDemo;

	/// <summary>
	/// Per-enemy record keyed by the name from a DropEnemy step; Attackable becomes true when that
	/// enemy touches a col_recycle collider.
	/// </summary>
	public class Object{
		public string Name = string.Empty;
		public bool Attackable = false;
	}
	/// <summary>
	/// Dictionary.Add throws on a repeated key, so each DropEnemy name must be unique.
	/// </summary>
	private Dictionary<string, Object> m_objectList = new Dictionary<string, Object>();

	private GameObject m_mainRoleGO;
	private GameObject m_enemyRootGO;
	private PlayerCtrl m_playerCtrl;
	private PlayerData m_playerData;
	private BackgroundMgr m_background;
	private TranslateTween m_cameraTransTween;
	private AudioSource m_audio;
	private InGameUIPage m_ui;
	private FXManager m_fxMgr;
	private EnemyManager m_enemyMgr;

	/// <summary>
	/// Set by PlayerCtrl's attack events; each wait clears its flag first, so only an attack made
	/// after the wait starts ends it.
	/// </summary>
	private bool m_headAttack = false;
	private bool m_punchAttack = false;
	private bool m_kickAttack = false;

	public GameObject m_attackableCheck;
	public GameObject[] m_attackBlack;

	// Use this for initialization
	public IEnumerator init () {
		// Routes the back key to an empty handler while the tutorial runs; tutorialFlowProc clears
		// it after the last step.
		FlowManager.Instance.ReturnKeyPress = returnKeyPress;
		yield return StartCoroutine (FXManager.Instance.screenToBlack_p (true, 1.0f, 100));
		m_playerData = PlayerData.Instance;
		float speed = 5.0f;
		// setup map data
		GameData.resetVariable ();
		GameData.m_speed = speed;
		//load and instaniate all game data
		// instaniate player and enable control
		m_mainRoleGO = Instantiate (Resources.Load (GameData.MainRolePrefabPath[m_playerData.CurSuit])) as GameObject;
		m_playerCtrl = m_mainRoleGO.GetComponent<PlayerCtrl> ();
		m_playerCtrl.AttackDelayTime = GameData.AttackDelay;
		// enable attack
		m_playerCtrl.OnHead += OnHeadAttack;
		m_playerCtrl.OnPunch += OnPunchAttack;
		m_playerCtrl.OnKick += OnKickAttack;
		// The yields between loading steps spread the work over several frames.
		yield return new WaitForEndOfFrame();
		// load and instaniate background
		GameObject backgroundObj = Instantiate (Resources.Load (GameData.BackgroundPrefabPath)) as GameObject;
		m_background = backgroundObj.GetComponent<BackgroundMgr> ();
		yield return new WaitForEndOfFrame();
		// create Enemy gameobjcet list.
		m_enemyRootGO = GameObject.Find (GameData.m_enemyRootName);
		// Reuses an enemy root of that name if one already exists; otherwise creates one.
		if (m_enemyRootGO == null) {
			m_enemyRootGO = new GameObject(GameData.m_enemyRootName);
		}
		yield return new WaitForEndOfFrame();
		GameData.setupCamera ();
		Camera camera = Camera.main;
		camera.transform.position = GameData.CameraPos;
		// The camera tween is added disabled and is only enabled once all setup has finished.
		m_cameraTransTween = camera.gameObject.AddComponent<TranslateTween> ();
		GameData.m_cameraTransTween = m_cameraTransTween;
		m_cameraTransTween.enabled = false;
		//reset parent
		m_mainRoleGO.transform.parent = camera.gameObject.transform;
		gameObject.transform.parent = camera.gameObject.transform;
		Common.changGOParent (backgroundObj, camera.gameObject, false, true);
		backgroundObj.transform.parent = null;
		// init Player
		m_playerCtrl.init ();
		// The attackable check is reparented under the parent of the player's first collider, so
		// it follows the player.
		m_attackableCheck.transform.parent = m_playerCtrl.m_colliderTrans[0].transform.parent;	
		yield return new WaitForEndOfFrame();
		//setup audio
		m_audio = gameObject.audio;
		m_audio.enabled = GameData.m_musicEanble;
		yield return new WaitForEndOfFrame();
		// load and instaniate ui page
		GameObject go = Instantiate (Resources.Load (GameData.InGameUIPath)) as GameObject;
		m_ui = go.GetComponent<InGameUIPage> ();
		m_ui.pageInit ();
		m_ui.setHudEnable (false);
		yield return new WaitForEndOfFrame();
		// get FX manager
		m_fxMgr = FXManager.Instance;
		Instantiate (Resources.Load(GameData.FadeInDataPath));
		yield return new WaitForEndOfFrame();
		GameData.m_checkPointTrans = m_checkObj;
		GameData.m_checkPos = m_checkObj.position;
		GameData.m_speed = 5.0f;
		// Time per beat in seconds; at 120 bpm this gives 0.5.
		GameData.m_partitionTime = 60.0f / GameData.m_bpm;
		// get dialog from csv
		loadNodeList();
		m_enemyMgr = EnemyManager.Instance;
		m_background.init ();
		setStageSpeed (speed);
		m_cameraTransTween.enabled = true;
		m_background.setTweenEnable (true);
		// Track 3 is turned off, and setStageSpeed sets the speed of track 0 only.
		m_background.setTrackEnable (3, false);
		StartCoroutine (tutorialFlowProc ());
	}

	private void setStageSpeed(float speed){
		m_cameraTransTween.m_velocity.x = speed;
		m_background.setTrackSpeed (0, speed);
	}

	/// <summary>
	/// Runs the steps strictly in order, each to completion; a step that never finishes stops the
	/// whole tutorial there.
	/// </summary>
	private IEnumerator tutorialFlowProc(){
		int i = 0;
		int size = m_nodeList.Count;
		while (i < size) {
			yield return StartCoroutine(nodeProc(m_nodeList[i]));
			i++;
		}
		FlowManager.Instance.ReturnKeyPress = null;
	}

	/// <summary>
	/// Two phases: the action for TaskName, then the wait named by FinishType. Names not listed do
	/// nothing in that phase.
	/// </summary>
	private IEnumerator nodeProc(Node node){
		switch (node.TaskName) {
		case "ScreenBlack" : yield return StartCoroutine(m_fxMgr.screenToBlack_p(node.Float1 >= 0.5f, node.Float2, 100)); break;
		case "Dialog" : m_fxMgr.showFelisDialog(node.Int1, node.Int2, node.String1); yield return new WaitForSeconds(0.2f); break;// to let NGUI wake up, else it will flicker
		// Sets every attack flag as one step. showAttackTutorial later clears two of them, leaving
		// a single attack type.
		case "LockAttack" : m_playerCtrl.Dead = true; m_playerCtrl.HeadAttack = true; m_playerCtrl.PunchAttack = true; m_playerCtrl.KickAttack = true; break;
		// Only Dead is cleared; the attack flags set by LockAttack or showAttackTutorial stay as
		// they are.
		case "UnlockAttack" : m_playerCtrl.Dead = false; break;
		case "TapIcon" : m_v3Temp.x = node.Float1; m_v3Temp.y = node.Float2;
			if(node.Boolean1){
				m_fxMgr.showTap(m_v3Temp);
			}else{
				m_fxMgr.hideTap();
			}
			break;
		case "ShowAttackTutorial" : showAttackTutorial(node.Int1); break;
		case "HideAttackTutorial" : hideAttackTutorial (); break;
		case "DropEnemy" : dropEnemy(node.Int1, node.Int2, node.String1); break;
		case "Wait" : yield return new WaitForSeconds(node.Float1); break;
		case "Pause" : pause(node.Boolean1); break;
		// Requests the menu, then marks the in-game tutorial as finished and saves. StartingPage
		// reads that flag to skip the language step and go to the menu.
		case "End" : FlowManager.Instance.changeFlow(FlowManager.Flow.Menu);
			m_playerData.FinishInGameTutorial = true; m_playerData.save(); break;
		case "HideDialog" : m_fxMgr.hideFelisDialog(); break;
		case "ShowStrike" :
			m_strikeDemo.SetActive(node.Boolean1);
			break;
		// The name must belong to an enemy registered by an earlier DropEnemy step; otherwise the
		// dictionary lookup throws.
		case "WaitBeAttack" : yield return StartCoroutine(attackableWaiting(node.String1));
			break;
		}

		// finishing condition
		switch (node.FinishType) {
		case "AnyTap" : yield return StartCoroutine(anyTapWaiting()); break;
		case "Punch" : yield return StartCoroutine(punchWaiting()); break;
		case "Head" : yield return StartCoroutine(headWaiting()); break;
		case "Kick" : yield return StartCoroutine(kickWaiting()); break;
		case "Wait" : yield return new WaitForSeconds(node.FinishFloat1); break;
		}

	}

	private IEnumerator attackableWaiting(string name){
		while (!m_objectList [name].Attackable) {
			yield return new WaitForEndOfFrame();
		}
	}

	private IEnumerator punchWaiting(){
		m_punchAttack = false;
		while (!m_punchAttack) {
			yield return 0;
		}
	}

	private IEnumerator kickWaiting(){
		m_kickAttack = false;
		while (!m_kickAttack) {
			yield return 0;
		}
	}

	private IEnumerator headWaiting(){
		m_headAttack = false;
		while (!m_headAttack) {
			yield return 0;
		}
	}

	/// <summary>
	/// Ends when touchCount rises by exactly one between frames, for example from 0 to 1. A rise
	/// from 0 to 2 in a single frame does not end it, and the first check compares a frame with
	/// itself.
	/// </summary>
	private IEnumerator anyTapWaiting(){
		int count = Input.touchCount;
		while (count - Input.touchCount != -1) {
			count = Input.touchCount;
			yield return 0;
		}
		yield break;
	}

	/// <summary>
	/// Reads rows Node_0, Node_1 and onward until a key is missing, so a gap in the numbering ends
	/// the list. Each row holds the task name, that task's fields in a fixed order, the finish
	/// type, and, for a Wait finish, its seconds.
	/// </summary>
	private void loadNodeList(){
		CSVLoader csv = new CSVLoader ();
		CSVLoader allTextCSV = GameData.m_allTextCSV;
		TextAsset ta = Resources.Load ("InGameTutorial") as TextAsset;
		csv.setAllStr (ta.text);
		int i = 0;
		while (csv.searchKey ("Node_" + i)) {
			Node node = new Node();
			node.TaskName = csv.getString();
			switch(node.TaskName){
			case "ScreenBlack": node.Float1 = csv.getFloat(); node.Float2 = csv.getFloat(); break;
			case "Dialog": node.String1 = csv.getString();
				// A dialog key is replaced by its text from the shared text CSV; if it is not
				// found, the key itself is kept as the text and a message is logged.
				if(allTextCSV.searchKey(node.String1)){
					node.String1 = allTextCSV.getString();
				}else{
					Common.sysPrint("Dialog Text Not Found : " + node.String1);
				}
				node.Int1 = csv.getInt(); node.Int2 = csv.getInt();
				break;
			// bool.Parse accepts only true or false in any case and throws on other text.
			case "TapIcon": node.Boolean1 = bool.Parse(csv.getString()); node.Float1 = csv.getFloat(); node.Float2 = csv.getFloat(); break;
			case "ShowAttackTutorial": node.Int1 = csv.getInt(); break;
			case "DropEnemy": node.Int1 = csv.getInt(); node.Int2 = csv.getInt(); node.String1 = csv.getString(); break;
			case "Wait": node.Float1 = csv.getFloat(); break;
			case "Pause": node.Boolean1 = bool.Parse(csv.getString()); break;
			case "ShowStrike": node.Boolean1 = bool.Parse(csv.getString()); break;
			case "WaitBeAttack": node.String1 = csv.getString(); break;
			}
			node.FinishType = csv.getString();
			switch(node.FinishType){
			case "Wait": node.FinishFloat1 = csv.getFloat(); break;
			}
			i++;
			m_nodeList.Add(node);
		}
	}

	/// <summary>
	/// Type 0 keeps HeadAttack set, 2 keeps KickAttack, and any other value keeps PunchAttack. The
	/// type also indexes m_attackBlack, so it must be within that array.
	/// </summary>
	private void showAttackTutorial(int type){
		if (type == 0) {
			m_playerCtrl.PunchAttack = false;
			m_playerCtrl.KickAttack = false;
		} else if (type == 2) {
			m_playerCtrl.PunchAttack = false;
			m_playerCtrl.HeadAttack = false;
		} else {
			m_playerCtrl.KickAttack = false;
			m_playerCtrl.HeadAttack = false;
		}
		m_attackBlack [type].SetActive (true);
	}

	private void hideAttackTutorial(){
		foreach (GameObject go in m_attackBlack) {
			go.SetActive(false);
		}
		m_fxMgr.hideTap ();
	}

	/// <summary>
	/// Converts a world position to screen pixels, then lets FXManager convert it to the
	/// coordinates used for sprite effects.
	/// </summary>
	private Vector3 TransWorldPosToNGUI(Vector3 pos){
		// get player screen position
		Vector3 returnPos = Camera.main.WorldToScreenPoint(pos);
		return FXManager.TransToScreenCenter(returnPos);
	}

	private void dropEnemy(int type, int armor, string name){
		BlockData.Node node = new BlockData.Node ();
		node.enemyType = type;
		node.dropItemFlag = armor;
		node.y = 3.602027f;

		// The enemy is given a time 2 seconds after the time that matches the check object's
		// current x position.
		float time = GameData.getTimeFromPosX (m_checkObj.position.x) + 2.0f;
		m_enemyMgr.addEnemy(node, time, 0, OnEnemyContect, false, false, name);
		Object enemy = new Object ();
		enemy.Name = name;
		m_objectList.Add (name , enemy);
	}
	
	private void pause(bool value){
		m_cameraTransTween.enabled = !value;
		m_background.setTweenEnable (!value);
	}

	/// <summary>
	/// Two cases: touching col_provider scores a hit, and touching col_recycle marks a registered
	/// enemy as attackable; other tags are ignored.
	/// </summary>
	private void OnEnemyContect(CollisionBehaviour collisionObj){
		// set ground and disable
		if( collisionObj.OtherObj.tag == "col_provider" ){
			// disable gameobject
			GameObject col = collisionObj.OtherObj;
			// Disables the touched object.
			col.SetActive(false);
			// get ememy comonent
			Enemy enemy = collisionObj.gameObject.GetComponent<Enemy>();
			
			// count score
			bool excellent = Mathf.Abs(enemy.HitTime-GameData.getTimeFromPosX(m_checkObj.position.x)) <= GameData.ExcellentTimeDiff;
			enemy.hit(excellent, false);
			// put score on screen
			Vector3 screenPos = TransWorldPosToNGUI(collisionObj.OtherCollider2D.transform.position);
			m_fxMgr.addSpriteEffect (excellent? FXManager.SpriteEffectType.Excellent : FXManager.SpriteEffectType.Hit, screenPos, 0);

			// put coin
			int coin = 0;
			if(enemy.Type==EnemyManager.EnemyType.Bird || enemy.Type==EnemyManager.EnemyType.GoldBird){
				// Birds and gold birds give 5 coins on an excellent hit and 3 otherwise; other
				// enemies give 0, yet addCoin is still called.
				coin = excellent ? 5 : 3;
			}
			m_dropItemMgr.addCoin (coin, enemy.gameObject.transform.position, OnCoinContect, false);
		} else if (collisionObj.OtherObj.tag == "col_recycle") {
			Enemy enemy = collisionObj.gameObject.GetComponent<Enemy>();
			string name = enemy.Name;
			if(m_objectList.ContainsKey(name)){
				m_objectList[name].Attackable = true;
			}
		}
	}

	private void OnCoinContect(CollisionBehaviour collisionObj){
		// Only contact with a col_eat collider collects the coin.
		if (collisionObj.OtherObj.tag == "col_eat") {
			dropItemContectSetting (collisionObj);
			FXManager.Instance.playCoinAudio();
		}
	}

	/// <summary>
	/// Disables the item and its collider, then sends it toward the object it touched.
	/// </summary>
	private void dropItemContectSetting(CollisionBehaviour collisionObj){
		DropItem dropItem = collisionObj.gameObject.GetComponent<DropItem>();
		dropItem.enabled = false;
		dropItem.collider2D.enabled = false;
		dropItem.beginToTarget (collisionObj.OtherObj.transform);
	}

	private void OnHeadAttack(){
		m_headAttack = true;
	}

	private void OnPunchAttack(){
		m_punchAttack = true;
	}

	private void OnKickAttack(){
		m_kickAttack = true;
	}

	/// <summary>
	/// Empty, so the back key does nothing while the tutorial runs.
	/// </summary>
	private void returnKeyPress(){

	}

}
