/*
 * Fills fifteen labels with the player's counts of fifteen consecutive items each time the page
 * opens. Hiding it plays a button sound and fires OnPageClose.
 */
using UnityEngine;

public class PrestartAllItemPage : UIPage
{
	public UILabel[] m_itemTexts;

	public override void pageInit()
	{
		base.pageInit();
	}

	public override void pageShow()
	{
		base.pageShow();
		PlayerData playerData = PlayerData.Instance;
		// m_itemTexts must hold at least 15 labels.
		for (int i = 0; i < 15; i++)
		{
			this.m_itemTexts[i].text = playerData.getItem((int)GameData.Item.Scene1_head + i).ToString();
		}
	}

	public override void pageHide()
	{
		base.pageHide();
		FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);
		this.OnPageClose();
	}

	public override void returnKeyPress()
	{
		base.returnKeyPress();
		this.pageHide();
	}

	public void exitPress()
	{
		this.pageHide();
	}
}
