/*
 * Pages through the tutorial images and enters the game from the last page. Each press of the
 * enter button (or of the back key, routed here through FlowManager) moves to the next sprite. On
 * the last page, the button switches to its second sprite, and the next press changes the flow to
 * Game. A separate toggle flips PlayerData.HasTutorial and saves it; the check icon is shown while
 * HasTutorial is false.
 */
using UnityEngine;

public class TutorialPage : MonoSingleton<TutorialPage> {

	public ClickBehaviour m_neverShowBe;
	public ClickBehaviour m_enterGameBe;
	public GameObject m_neverShowCheckIcon;
	public SpriteEffect m_sprites;
	public SpriteEffect m_buttonSprites;

	private bool m_exit;
	private bool m_enable;
	private int m_curSpriteIndex;

	// Use this for initialization
	void Start () {
		GameData.setupCamera ();
		m_neverShowBe.OnClick += new System.Action<ClickBehaviour> (neverShowClickEvent);
		m_enterGameBe.OnClick += new System.Action<ClickBehaviour> (enterGameClickEvent);
		refreshNeverShowIcon ();
		FlowManager.Instance.ReturnKeyPress = new System.Action (returnKeyPress);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// m_enable starts false, so the last page does not leave until this is called with true.
	/// </summary>
	public void Enable(bool enable){
		m_enable = enable;
	}

	public void returnKeyPress(){
		enterGameClickEvent (null);
	}

	private void refreshNeverShowIcon(){
		bool play = !PlayerData.Instance.HasTutorial;
		m_neverShowCheckIcon.SetActive (play);
	}

	private void neverShowClickEvent(ClickBehaviour cb){
		PlayerData.Instance.HasTutorial = !PlayerData.Instance.HasTutorial;
		refreshNeverShowIcon ();
		PlayerData.Instance.save ();
	}

	private void enterGameClickEvent(ClickBehaviour cb){
		if (m_curSpriteIndex == m_sprites.SpriteSize - 1) {
			// m_exit makes the flow change happen at most once, and clearing ReturnKeyPress stops
			// the back key from reaching this page afterwards.
			if(!m_exit && m_enable){
				m_exit = true;
				FlowManager.Instance.ReturnKeyPress = null;
				FlowManager.Instance.changeFlow (FlowManager.Flow.Game);
			}
		} else {
			m_curSpriteIndex++;
			m_sprites.changeSprite (m_curSpriteIndex);
			if(m_curSpriteIndex == m_sprites.SpriteSize - 1){
				m_buttonSprites.changeSprite(1);
			}
		}
	}
}
