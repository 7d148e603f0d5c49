using UnityEngine;

public class AchiRewardPage : UIPage {

	// same as index of enuMgr
	private const int RocketIndex = (int)ITEM.HELICOPTER;
	// for search csv key if this reward is rocket
	private const string RocketKey = "RocketObtainText";

	public UILabel m_applyButtonText;
	public UILabel m_titalText;
	public UILabel m_rewardAmountText;
	public UILabel m_rocketObtainText;
	public UISprite m_iconBoardSprite;
	public GameObject m_iconRootGO;

	public override void pageInit (){
		base.pageInit ();
		GameData.setUILabelTextFromCSV (m_applyButtonText, 0, string.Empty);
		GameData.setUILabelTextFromCSV (m_titalText, 0, string.Empty);
		// The button and title use key index 0 with no key. The rocket line looks up RocketKey.
		GameData.setUILabelTextFromCSV (m_rocketObtainText, 0, RocketKey);
	}

	//be called after page show, use to set icon texture if needed
	public void pageSetup(int rewardType, int amount){
		// find icon and show
		Common.setChildInaciveButThis (m_iconRootGO, rewardType.ToString ());
		m_rewardAmountText.text = amount.ToString ();
		// if it is rocket, unable to icon board and amount
		m_iconBoardSprite.enabled = rewardType != RocketIndex;
		m_rewardAmountText.enabled = rewardType != RocketIndex;
	}

	public override void returnKeyPress (){
		base.returnKeyPress ();
		// The back key and the exit button both close through pageHide, so OnPageClose always
		// runs.
		pageHide ();
	}

	public override void pageShow(){
		base.pageShow ();
		FXManager.Instance.playAudioEffect (FXManager.AudioEffectType.Chest_Apper);
	}

	public override void pageHide (){
		base.pageHide ();
		OnPageClose ();
	}

	public void exitPress(){
		pageHide ();
	}

}
