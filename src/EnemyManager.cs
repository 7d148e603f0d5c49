/*
 * Spawns enemies from pooled prefabs under one shared root object and keeps them both in a list
 * and in a chain linked through Prev and Next, with the newest enemy as the tail. Requests built
 * from level data go through addEnemy with a node; they are queued, and Update turns one queued
 * request per frame into a real enemy through addEnemyReal. addEnemyReal places the enemy by its
 * time, gives it armor, fade-in and drop flags, and can attach a timed trigger that raises
 * OnGoldBirdNotify or OnWarningNotify. deleteEnemy hands the object back to the pool. In the
 * editor, OnDrawGizmos rebuilds the list from the root's children and shows each enemy's time.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyManager : MonoSingleton<EnemyManager>
{
#region define
	public enum EnemyType
	{
		Bird,
		Giraffe,
		GoldBird,
	}

	/// <summary>
	/// Static, so every manager shares one counter; it is used only for object names and never
	/// resets, so names go Enemy_0, Enemy_1 and so on.
	/// </summary>
	private static int EnemyCount = 0;
#endregion

#region member

	public System.Action OnGoldBirdNotify;
	public System.Action OnWarningNotify;
	private GameObject m_enemyRootGO;
	private List<Enemy> m_enemyList = new List<Enemy>();
	/// <summary>
	/// Tail of the Prev/Next chain; each new enemy links behind it, and HasEnemy reads only this
	/// enemy.
	/// </summary>
	private Enemy m_lastEnemy;
	/// <summary>
	/// Pending spawn requests, drained at one per frame by Update.
	/// </summary>
	private Queue<AddEnemyData> m_addEnemyQue = new Queue<AddEnemyData>();
	private ReuseManager m_reuseMgr = new ReuseManager();

	class AddEnemyData
	{
		public BlockData.Node node;
		public float objTime;
		public int sceneIndex;
		public System.Action<CollisionBehaviour> OnContact;
		public bool hasGoldNotify;
		public bool hasWarningNotify;
		public string name = string.Empty;
	}
#endregion

#region public
	/// <summary>
	/// Checks only the newest enemy: older live enemies don't count, and after the tail is deleted
	/// this is false until another enemy is added.
	/// </summary>
	public bool HasEnemy
	{
		get
		{
			if (m_lastEnemy == null) {
				return false;
			} else {
				if (m_lastEnemy.Dead) {
					return false;
				}
			}
			return true;
		}	
	}
#endregion

#region private & protect
	void Update () 
	{
		// At most one request is turned into an enemy per frame, so five queued requests take five
		// frames.
		if (m_addEnemyQue.Count != 0) {
			AddEnemyData data = m_addEnemyQue.Dequeue();
			this.addEnemyReal(data.node, data.objTime, data.sceneIndex, data.OnContact, data.hasGoldNotify, data.hasWarningNotify, data.name);
		}
	}

	void OnDrawGizmos()
	{
		this.checkEnemyRoot();
		this.checkEnemyList();
		if (BlockEditorPage.Instance != null) {
			updateEnemyTimeText();
		}
	}

	void OnDestroy()
	{
		Destroy(m_Instance);
	}

	/// <summary>
	/// Spawns at once, skipping the queue; the enum value indexes GameData.EnemysPath, so Giraffe
	/// loads the prefab at index 1.
	/// </summary>
	public Enemy addEnemy(EnemyType type, Vector3 pos)
	{
		this.checkEnemyRoot();
		GameObject obj = m_reuseMgr.get(Resources.Load<GameObject>(GameData.EnemysPath [(int)type])) as GameObject;
		obj.SetActive(true);
		Common.changGOParent(obj, m_enemyRootGO, false, true);
		obj.transform.position = pos;
		obj.name = "Enemy_" + EnemyCount;
		EnemyCount++;
		Enemy enemy = obj.GetComponent<Enemy>();
		// Reset runs before Type and the links are set, so it can't overwrite them.
		enemy.reset();
		enemy.Type = type;
		m_enemyList.Add(enemy);
		enemy.Prev = m_lastEnemy;
		if (m_lastEnemy != null) {
			m_lastEnemy.Next = enemy;
		}
		m_lastEnemy = enemy;
		return enemy;
	}

	public void addEnemy(BlockData.Node node, float objTime, int sceneIndex, System.Action<CollisionBehaviour> OnContact = null, 
		bool hasGoldNotify = false, bool hasWarningNotify = false, string name = "")
	{
		AddEnemyData data = new AddEnemyData();
		data.node = node;
		data.objTime = objTime;
		data.sceneIndex = sceneIndex;
		data.OnContact = OnContact;
		data.hasGoldNotify = hasGoldNotify;
		data.hasWarningNotify = hasWarningNotify;
		data.name = name;
		m_addEnemyQue.Enqueue(data);
	}

	public void addEnemyReal(BlockData.Node node, float objTime, int sceneIndex, System.Action<CollisionBehaviour> OnContact = null,
		bool hasGoldNotify = false, bool hasWarning = false, string name = "")
	{
		// The node's numbers are cast straight to the enums without a range check.
		EnemyType type = (EnemyType)node.enemyType;
		Vector3 pos = new Vector3(0, 0, GameData.ObjZ);
		// X comes from the hit time, Y from the node, and Z is the fixed GameData.ObjZ.
		pos.x = GameData.getPosFromTime(objTime);
		pos.y = node.y;
		Enemy enemy = addEnemy(type, pos);
		enemy.Name = name;
		enemy.m_dropItemFlag = (DropItem.DropItemType)node.dropItemFlag;
		enemy.HitTime = objTime;
		FadeInEffectPlayer fdPlayer = enemy.gameObject.GetComponent<FadeInEffectPlayer>();
		fdPlayer.m_fadeInType = (FadeInEffectPlayer.FadeInType)node.fadeInType;
		fdPlayer.m_startTime = node.fadeInTime;
		// Each armor bit is tested on its own, so one enemy can get head, body and leg armor
		// together.
		if ((enemy.m_dropItemFlag & DropItem.DropItemType.HeadArmor) != 0) {
			enemy.addArmor(DropItem.DropItemType.HeadArmor, GameData.HeadPos, sceneIndex);
		}
		if ((enemy.m_dropItemFlag & DropItem.DropItemType.BodyArmor) != 0) {
			enemy.addArmor(DropItem.DropItemType.BodyArmor, GameData.BodyPos, sceneIndex);
		}
		if ((enemy.m_dropItemFlag & DropItem.DropItemType.LegArmor) != 0) {
			enemy.addArmor(DropItem.DropItemType.LegArmor, GameData.LegPos, sceneIndex);
		}
		// Added with +=, so handlers from earlier uses of a reused object stay attached unless
		// removed elsewhere.
		enemy.m_collisionBehaviour.OnContact += OnContact;
		enemy.m_enemyMgr = this;
		fdPlayer.init();
		enemy.m_fdPlayer = fdPlayer;
		enemy.setShadowFixedHeight(GameData.ShadowHight);
		// If both flags are set, only the gold notify is hooked up.
		if (hasGoldNotify || hasWarning) {
			TimeRemainTrigger trt = enemy.m_timeRemainTrigger;
			// Fire time is the notify time plus two flash-time steps per flash; for example 1 +
			// 0.1 × 3 × 2 = 1.6.
			trt.m_triggerTime = GameData.NotifyGoldBirdTime + 
				GameData.NotifyGoldBirdFlashTime * GameData.NotifyGoldBirdFlashTimes * 2;
			if (hasGoldNotify) {
				trt.CallBack += goldBirdNotify;
			} else {
				trt.CallBack += warningNotify;
			}
			// The trigger measures from the spawn position, not from where the enemy moves.
			trt.m_useRefPos = true;
			trt.m_refPos = pos;
		}
	}

	public void deleteEnemy(Enemy enemy)
	{
		// Armor is removed by the same three flag bits that added it in addEnemyReal.
		if ((enemy.m_dropItemFlag & DropItem.DropItemType.HeadArmor) != 0) {
			enemy.removeArmor("head");
		}
		if ((enemy.m_dropItemFlag & DropItem.DropItemType.BodyArmor) != 0) {
			enemy.removeArmor("body");
		}
		if ((enemy.m_dropItemFlag & DropItem.DropItemType.LegArmor) != 0) {
			enemy.removeArmor("leg");
		}
		enemy.Dead = true;
		// Flags are cleared only after the armor checks above have read them, so the pooled object
		// starts clean.
		enemy.m_dropItemFlag = 0;
		enemy.gameObject.SetActive(false);
		m_enemyList.Remove(enemy);
		// The pool may hand this object out as the next enemy, which must not link to itself.
		if (enemy == m_lastEnemy) {
			m_lastEnemy = null;
		}
		m_reuseMgr.back(enemy.gameObject);
	}

	/// <summary>
	/// Only forgets the enemies; their objects are not deactivated or returned to the pool.
	/// </summary>
	public void clean()
	{
		m_enemyList.Clear();
		m_lastEnemy = null;
	}

	public void pause(bool value)
	{
		int size = m_enemyList.Count;
		for (int i = 0; i < size; i ++) {
			m_enemyList[i].pause(value);
		}
	}

	public void retry()
	{
		// World x of the screen's right edge; only giraffes at or left of it are hit.
		float screenRightX = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0)).x;
		int size = m_enemyList.Count;
		for (int i = 0; i < size; i ++) {
			Enemy enemy = m_enemyList[i];
			if (enemy.Type == EnemyType.Giraffe) {
				if (enemy.transform.position.x < screenRightX) {
					enemy.hit(true, false);
				}
			}
		}
	}

	void checkEnemyList()
	{
		// Only the counts are compared; if they differ, the list is rebuilt in child order.
		int size = m_enemyRootGO.transform.childCount;
		if (size != m_enemyList.Count) {
			m_enemyList.Clear();
			for (int i = 0; i < size; i ++) {
				m_enemyList.Add(m_enemyRootGO.transform.GetChild(i).GetComponent<Enemy>());
			}
		}
	}

	void checkEnemyRoot()
	{
		// Reuses a root found by name before creating a new one.
		if (m_enemyRootGO == null) {
			m_enemyRootGO = GameObject.Find(GameData.m_enemyRootName);
			if (m_enemyRootGO == null) {
				m_enemyRootGO = new GameObject(GameData.m_enemyRootName);
			}
		}
	}

	void updateEnemyTimeText()
	{
		int size = m_enemyList.Count;
		for (int i = 0; i < size; i ++) {
			m_enemyList[i].m_timeInfoShow.gameObject.SetActive(true);
			// Three decimals, for example 1.5 shows as "1.500"; the label is written only when its
			// text changes.
			string str = GameData.getTimeInfo(m_enemyList[i].gameObject).ToString("f3");
			if (m_enemyList[i].m_timeInfoShow.text != str) {
				m_enemyList[i].m_timeInfoShow.text = str;
			}
		}
	}

	void goldBirdNotify()
	{
		if (OnGoldBirdNotify != null) {
			OnGoldBirdNotify();
		}
	}

	void warningNotify()
	{
		if (OnWarningNotify != null) {
			OnWarningNotify();
		}
	}
#endregion
}
