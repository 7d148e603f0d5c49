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
		// Fifteen labels are filled from item slots 2 through 16; m_itemTexts must hold at least
		// 15 entries or the loop throws.
		int num = 15;
		PlayerData instance = PlayerData.Instance;
		for (int i = 0; i < num; i++)
		{
			this.m_itemTexts[i].text = instance.getItem(2 + i).ToString();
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
