/*
 * Shows the upgrade panel for one suit and applies an upgrade when the player owns enough
 * materials. show stores the suit index and calls updateSuitState. That method reads the suit's
 * level from PlayerData, picks the effect and button sprites, and fills up to three material
 * fields from MenuPage's material table for that suit and level. It caches that level's data and
 * whether every material is affordable. confirmPress depends on that cache. It raises the level,
 * subtracts the materials, saves, and then either refreshes the panel or closes it at level 10.
 * hide invokes OnExit.
 */
using UnityEngine;

public class SuitUpgradePage : MonoBehaviour {

	public System.Action OnExit;

	public ClickBehaviour m_closeButton;
	public ClickBehaviour m_confirmButton;
	public SpriteEffect m_suitName;
	public SpriteEffect m_nextLevel;
	public SpriteEffect m_confirm;
	public MaterialField[] m_materialField;

	public GameObject m_beforeEffect;
	public GameObject m_afterEffect;

	public MenuPage m_menuPage;

	private int m_suitIndex;
	private int m_curLevel;
	private MenuPage.Level m_curLevelData;
	private bool m_hasEnough;

	// Use this for initialization
	void Start () {
		// Both buttons pass themselves to the handlers; neither handler reads that argument, so
		// returnKeyPress can pass null.
		m_closeButton.OnClick += new System.Action<ClickBehaviour> (closePress);
		m_confirmButton.OnClick += new System.Action<ClickBehaviour> (confirmPress);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void show(int suitIndex){
		gameObject.SetActive (true);
		m_suitIndex = suitIndex;
		updateSuitState ();
	}

	public void hide(){
		gameObject.SetActive (false);
		if (OnExit != null) {
			OnExit();
		}
	}

	// default call from menu (android back key)
	public void returnKeyPress(){
		closePress (null);
	}

	private void updateSuitState(){

		m_suitName.changeSprite (m_suitIndex);
		PlayerData pd = PlayerData.Instance;
		// A suit's level is stored as a PlayerData item at Suit1 plus the suit index, so suit 2
		// reads item Suit1 + 2.
		m_curLevel = (int)pd.getItem ((int)GameData.Item.Suit1 + m_suitIndex);
		m_nextLevel.changeSprite (m_curLevel);

		int total_effet = 6;
		// At level 0 there is no earlier look, so the before-effect is hidden and its sprites are
		// left unchanged.
		m_beforeEffect.SetActive (m_curLevel != 0);
		for (int i = 0; i < total_effet; i++) {
			Transform child = m_beforeEffect.transform.GetChild(i);
			// Among the first six children, only those whose name contains the suit number (index
			// + 1) stay active; for suit index 0 that is "1".
			child.gameObject.SetActive(child.name.Contains((m_suitIndex + 1).ToString()));
			if(m_curLevel != 0){
				SpriteEffect currentEffect = child.gameObject.GetComponent<SpriteEffect>();
				currentEffect.changeSprite( m_curLevel - 1 );
			}
		}

		for (int i = 0; i < total_effet; i++) {
			Transform child = m_afterEffect.transform.GetChild(i);
			child.gameObject.SetActive(child.name.Contains((m_suitIndex + 1).ToString()));
			SpriteEffect currentEffect = child.gameObject.GetComponent<SpriteEffect>();
			currentEffect.changeSprite( m_curLevel );
		}

		// change button text
		if (m_curLevel == 0) {
			// Button sprite 0 is used at level 0 and sprite 1 at any higher level.
			m_confirm.changeSprite (0);
		} else {
			m_confirm.changeSprite (1);
		}

		// set material
		 m_curLevelData = m_menuPage.SuitsMaterialList [m_suitIndex] [m_curLevel];
		// Materials are looked up by suit and current level; fields past the count for that level
		// are hidden, so two materials show fields 0 and 1 and hide field 2.
		int maxMaterialAmount = 3;
		m_hasEnough = true;
		for (int i = 0; i < maxMaterialAmount; i++) {
			if(i < m_curLevelData.Data.Count){
				m_materialField[i].show();
				MenuPage.Material data = m_curLevelData.Data[i];
				// Any material with an amount greater than what the player owns makes the whole
				// upgrade unaffordable.
				if(data.Amount > (int)pd.getItem(data.Type)){
					m_hasEnough = false;
				}
				m_materialField[i].setData(data.Amount, data.Type, data.Amount <= (int)pd.getItem(data.Type));
			}else{
				m_materialField[i].hide();
			}
		}
	}

	private void closePress(ClickBehaviour cb){
		hide ();
		FXManager.Instance.playAudioEffect (FXManager.AudioEffectType.Button_Down);
	}

	private void confirmPress(ClickBehaviour cb){

		// Uses the state cached by the last updateSuitState call, so show must have run first.
		if (m_hasEnough) {
			PlayerData pd = PlayerData.Instance;
			// upgrade!
			pd.setItem ((int)GameData.Item.Suit1 + m_suitIndex, m_curLevel + 1);
			//apply material
			foreach (MenuPage.Material data in m_curLevelData.Data) {
				// Each required amount is subtracted from the player's stock; affordability was
				// checked earlier, so no count drops below zero.
				pd.setItem (data.Type, pd.getItem (data.Type) - data.Amount);
			}
			// On reaching level 10 the panel closes instead of refreshing, so no material row for
			// level 10 is read.
			if (m_curLevel + 1 == 10) {
				hide ();
				pd.save ();
			} else {
				updateSuitState ();
				pd.save ();
				FXManager.Instance.playAudioEffect (FXManager.AudioEffectType.Suit_Make);
			}
		} else {
			FXManager.Instance.playAudioEffect (FXManager.AudioEffectType.No_Function);
		}
	}
}
