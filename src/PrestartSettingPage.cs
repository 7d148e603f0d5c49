/*
 * Shows the music, sound-effect and language settings, and keeps the audio toggles, GameData
 * flags, PlayerPrefs and the main page's music in step. Back and the close button both end in
 * closePress, which fires OnPageClose.
 */
using System;
using UnityEngine;

public class PrestartSettingPage : UIPage
{
	public UILabel m_musicText;

	public UILabel m_fxText;

	public UILabel m_languageSettingText;

	public UILabel m_versionText;

	public UIToggle m_musicButton;

	public UIToggle m_fxButton;

	public PrestartMainPage m_main;

	public UIPage m_languagePage;

	private FXManager m_fxMgr;

	public override void pageInit()
	{
		base.pageInit();
		GameData.setUILabelTextFromCSV(this.m_musicText, 0, string.Empty);
		GameData.setUILabelTextFromCSV(this.m_fxText, 0, string.Empty);
		GameData.setUILabelTextFromCSV(this.m_languageSettingText, 0, string.Empty);
		this.m_musicButton.value = GameData.m_musicEanble;
		this.m_fxButton.value = GameData.m_soundEnable;
		this.m_fxMgr = FXManager.Instance;
		this.m_languagePage.pageInit();
		this.m_languagePage.OnPageClose += this.subPageClose;
		this.m_versionText.text = CurrentBundleVersion.version;
	}

	public override void returnKeyPress()
	{
		base.returnKeyPress();
		this.closePress();
	}

	/// <summary>
	/// This only re-routes Back, because input was not disabled when the language page opened.
	/// </summary>
	public void subPageClose()
	{
		FlowManager.Instance.ReturnKeyPress = this.returnKeyPress;
	}

	public void closePress()
	{
		if (!base.InputActive)
		{
			return;
		}
		base.InputActive = false;
		this.pageHide();
		this.OnPageClose();
		this.m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);
	}

	public void musicPress()
	{
		// Acts only when the toggle differs from GameData, so repeated events cause no extra sound
		// or write; the choice is stored as 1 or 0.
		if (!base.InputActive || this.m_musicButton.value == GameData.m_musicEanble)
		{
			return;
		}
		this.m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);
		GameData.m_musicEanble = this.m_musicButton.value;
		this.m_main.setBGMEnable(GameData.m_musicEanble);
		PlayerPrefs.SetInt(GameData.MusicKey, GameData.m_musicEanble ? 1 : 0);
	}

	public void fxPress()
	{
		if (!base.InputActive || this.m_fxButton.value == GameData.m_soundEnable)
		{
			return;
		}
		// The flag and FXManager.Enable are updated before the click sound plays.
		GameData.m_soundEnable = this.m_fxButton.value;
		this.m_fxMgr.Enable = GameData.m_soundEnable;
		this.m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);
		PlayerPrefs.SetInt(GameData.SoundKey, GameData.m_soundEnable ? 1 : 0);
	}

	public void languagePress()
	{
		this.m_fxMgr.playAudioEffect(FXManager.AudioEffectType.Button_Down);
		this.m_languagePage.pageShow();
		FlowManager.Instance.ReturnKeyPress = this.m_languagePage.returnKeyPress;
	}
}
