/*
 * Runs the language picker: a chosen code is saved, game text and achievement names reload, and
 * the flow returns to the menu.
 */
using UnityEngine;

public class LanguagePage :UIPage
{
    public void languagePress(string code)
    {
        FXManager.Instance.playAudioEffect( FXManager.AudioEffectType.Button_Down);
        PlayerData.Instance.Language = code;
        PlayerData.Instance.save();
        GameData.Init();
        AchievementSys.Instance.loadItemName();
        FlowManager.Instance.changeFlow(FlowManager.Flow.Menu);
    }

    public void closePress()
    {
        FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        pageHide();
        OnPageClose();
    }

    public override void returnKeyPress()
    {
        base.returnKeyPress();
        FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        pageHide();
        OnPageClose();
    }
}
