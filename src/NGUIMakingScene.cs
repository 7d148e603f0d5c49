/*
 * Harness for trying out UI pages and effects in one scene. Start checks the menu, reward and
 * in-game pages in that order and initializes the first one active in the hierarchy; if none is
 * active, it drives FXManager instead. For the in-game and FX cases it appends a key handler to
 * OnUpdate, which Update invokes every frame, so keys trigger page or effect calls with random
 * values.
 */
using UnityEngine;
using System.Collections;

public class NGUIMakingScene : MonoBehaviour {

	public PrestartMainPage menu;
	public RewardScene reward;
	public InGameUIPage ingame;
	public FXManager fxmgr;

	/// <summary>
	/// Starts as an empty lambda so Update can invoke it with no null check when no handler is
	/// added.
	/// </summary>
	System.Action OnUpdate = () => {};
	
	/// <summary>
	/// Runs as a coroutine so the menu and reward init coroutines are awaited.
	/// </summary>
	IEnumerator Start () {

		if (menu.gameObject.activeInHierarchy) {
			yield return StartCoroutine(menu.init());
		} else if (reward.gameObject.activeInHierarchy){
			// Sized to Item.Max; only slots 0 and 1 get random amounts from 99 to 999998, since
			// the int overload of Random.Range excludes its maximum.
			GameData.m_rewardItem = new float[(int)GameData.Item.Max];
			GameData.m_rewardItem[0] = Random.Range(99,999999);
			GameData.m_rewardItem[1] = Random.Range(99,999999);

			yield return StartCoroutine(reward.init(true));
		} else if (ingame.gameObject.activeInHierarchy) {
			ingame.pageInit();
			// The back key goes to the in-game page.
			FlowManager.Instance.ReturnKeyPress = ingame.returnKeyPress;
			OnUpdate += inGameUIUpdate;
		} else {
			fxmgr = FXManager.Instance;
			OnUpdate += fxUpdate;
		}
	}
	
	// Update is called once per frame
	void Update () {
		OnUpdate.Invoke();
	}

	/// <summary>
	/// Each frame pushes the current coin and score into the page; the keys below trigger page
	/// calls with random arguments.
	/// </summary>
	void inGameUIUpdate () {
		var playerData = PlayerData.Instance;
		ingame.setCoin(playerData.getCoin());
		ingame.setScore((int)playerData.Score);

		if (Input.GetKeyUp(KeyCode.S)) {
			// Adds 100 to 4999 points, which setScore shows on the next frame.
			playerData.Score += Random.Range(100, 5000);
		}

		if (Input.GetKeyUp(KeyCode.C)) {
			ingame.setCombo(Random.Range(0, 4));
		}

		if (Input.GetKeyUp(KeyCode.X)) {
			ingame.showComboScore(Random.Range(100, 1200));
		}

		if (Input.GetKeyUp(KeyCode.M)) {
			StartCoroutine(ingame.showSceneMessage(Random.Range(0, 3), Random.Range(0, 2) == 1));
		}

		if (Input.GetKeyUp(KeyCode.O)) {
			StartCoroutine(ingame.openChestProc(Random.Range(0, 6), -500));
		}

		if (Input.GetKeyUp(KeyCode.T)) {
			StartCoroutine(ingame.continueProc());
		}

		if (Input.GetKeyUp(KeyCode.G)) {
			ingame.showNotifyBirdIcon();
		}

		if (Input.GetKeyUp(KeyCode.W)) {
			ingame.showWarningIcon();
		}
	}

	/// <summary>
	/// Q, W and T flip the loading, double and rush effects based on whether each is active now; E
	/// and R fade to black and back; the letter keys below spawn sprite effects at the origin or
	/// show and hide the dialog, tap and omamori.
	/// </summary>
	void fxUpdate () {

		if (Input.GetKeyUp(KeyCode.Q)) {
			fxmgr.setLoadingEnable(!fxmgr.m_loading.gameObject.activeInHierarchy);
		}
		
		if (Input.GetKeyUp(KeyCode.W)) {
			fxmgr.setDoubleEffectEnable(!fxmgr.m_doubleEffect.gameObject.activeInHierarchy);
		}
		
		if (Input.GetKeyUp(KeyCode.E)) {
			fxmgr.screenToBlack(true, 0.1f, 100);
		}
		
		if (Input.GetKeyUp(KeyCode.R)) {
			fxmgr.screenToBlack(false, 0.1f, 100);
		}
		
		if (Input.GetKeyUp(KeyCode.T)) {
			fxmgr.setRushEffectEnable(!fxmgr.m_rushEffect.gameObject.activeInHierarchy);
		}
		
		if (Input.GetKeyUp(KeyCode.A)) {
			fxmgr.addSpriteEffect(FXManager.SpriteEffectType.Hit, Vector3.zero, 0);
		}
		
		if (Input.GetKeyUp(KeyCode.S)) {
			fxmgr.addSpriteEffect(FXManager.SpriteEffectType.Excellent, Vector3.zero, 0);
		}
		
		if (Input.GetKeyUp(KeyCode.D)) {
			fxmgr.addSpriteEffect(FXManager.SpriteEffectType.HeadTouch, Vector3.zero, 0);
		}

		if (Input.GetKeyUp(KeyCode.F)) {
			fxmgr.addSpriteEffect(FXManager.SpriteEffectType.PunchTouch, Vector3.zero, 0);
		}

		if (Input.GetKeyUp(KeyCode.G)) {
			fxmgr.addSpriteEffect(FXManager.SpriteEffectType.KickTouch, Vector3.zero, 0);
		}

		if (Input.GetKeyUp(KeyCode.Z)) {
			fxmgr.addSpriteEffect(FXManager.SpriteEffectType.HitArmor, Vector3.zero, 0);
		}

		if (Input.GetKeyUp(KeyCode.X)) {
			// The Number effect takes a random 0 to 9998 as its last argument.
			fxmgr.addSpriteEffect(FXManager.SpriteEffectType.Number, Vector3.zero, Random.Range(0, 9999));
		}

		if (Input.GetKeyUp(KeyCode.C)) {
			fxmgr.showFelisDialog(Random.Range(0, 3), Random.Range(0, 2), "Yeah Yeah Yeah");
		}

		if (Input.GetKeyUp(KeyCode.V)) {
			fxmgr.hideFelisDialog();
		}

		if (Input.GetKeyUp(KeyCode.B)) {
			fxmgr.showTap(Vector3.zero);
		}

		if (Input.GetKeyUp(KeyCode.N)) {
			fxmgr.hideTap();
		}
		if (Input.GetKeyUp(KeyCode.H)) {
			fxmgr.setOmamoriEnable(true);
		}
		if (Input.GetKeyUp(KeyCode.J)) {
			fxmgr.setOmamoriEnable(false);
		}
	}
}
