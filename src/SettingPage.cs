/*
 * Drives a settings panel whose buttons toggle music, sound effects and the tutorial flag kept in
 * GameData and PlayerData. Start wires each button to a handler and sets each toggle sprite to
 * frame 1 when its flag is on, 0 when off; handlers flip the flag and refresh that sprite the same
 * way. Music and sound choices go to PlayerPrefs as 1 or 0. Closing hides m_root, then raises
 * OnExit.
 */
using UnityEngine;
using System;

public class SettingPage : MonoBehaviour {

	/// <summary>
	/// Raised after the panel hides itself, from either the exit button or returnKeyPress; may be
	/// left null.
	/// </summary>
	public System.Action           OnExit;
	public ClickBehaviour          m_exitButton;
	public ClickBehaviour          m_musicButton;
	public ClickBehaviour          m_soundFXButton;
	public ClickBehaviour          m_staffButton;
	public ClickBehaviour          m_tutorialButton;
	public SpriteEffect            m_musicSprite;
	public SpriteEffect            m_soundFXSprite;
	public SpriteEffect            m_tutorialSprite;
	public GameObject              m_root;
	public MenuPage                m_menuPage;

	private void Start () 
	{
		m_exitButton.OnClick += OnExitClick;
		m_musicButton.OnClick += OnMusicClick;
		m_soundFXButton.OnClick += OnSoundFXClick;
		m_staffButton.OnClick += OnStaffClick;
		m_tutorialButton.OnClick += OnTutorialClick;

		m_musicSprite.changeSprite(GameData.m_musicEanble ? 1 : 0);
		m_soundFXSprite.changeSprite(GameData.m_soundEnable ? 1 : 0);
		m_tutorialSprite.changeSprite( PlayerData.Instance.HasTutorial ? 1 : 0 );
		// Hidden at start, so OnStaffClick runs only if other code reactivates this button.
		m_staffButton.gameObject.SetActive( false );
	}

	public void show(bool enable)
	{
		m_root.SetActive( enable );
	}

	public void returnKeyPress() 
	{
		// OnExitClick never reads its argument, so a key press follows the same path as clicking
		// exit.
		OnExitClick(null);
	}

	private void OnExitClick(ClickBehaviour cb) 
	{
		show( false );
		FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);
		
		if( OnExit != null ) {
			OnExit();
		}
	}

	private void OnMusicClick(ClickBehaviour cb) 
	{
		GameData.m_musicEanble = !GameData.m_musicEanble;
		m_musicSprite.changeSprite(GameData.m_musicEanble ? 1 : 0);
		FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);

		// MenuPage receives the new music state before it is saved under GameData.MusicKey.
		m_menuPage.bgmEnable( GameData.m_musicEanble );
		PlayerPrefs.SetInt(GameData.MusicKey, GameData.m_musicEanble ? 1 : 0);
	}

	private void OnSoundFXClick(ClickBehaviour cb) 
	{									
		GameData.m_soundEnable = !GameData.m_soundEnable;
		m_soundFXSprite.changeSprite(GameData.m_soundEnable ? 1 : 0);		
		FXManager.Instance.Enable = GameData.m_soundEnable;
		FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);
		PlayerPrefs.SetInt(GameData.SoundKey, GameData.m_soundEnable ? 1 : 0);
	}

	private void OnStaffClick(ClickBehaviour cb) 
	{
		FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);
	}

	private void OnTutorialClick(ClickBehaviour cb) 
	{
		// Only the flag and its sprite change here; this handler plays no click sound and writes
		// no PlayerPrefs key.
		PlayerData.Instance.HasTutorial = !PlayerData.Instance.HasTutorial;
		m_tutorialSprite.changeSprite( PlayerData.Instance.HasTutorial ? 1 : 0 );
	}
	
}
