using UnityEngine;

public class LanguagePage :UIPage
{
    /// <summary>
    /// Saves the language and reloads the game text, then re-enters the menu flow so the screens
    /// pick up the new text.
    /// </summary>
    public void languagePress(string code)
    {
        MonoSingleton<FXManager>.Instance.playAudioEffect( FXManager.AudioEffectType.Button_Down);
        MonoSingleton<PlayerData>.Instance.Language = code;
        MonoSingleton<PlayerData>.Instance.save();
        GameData.Init();
        AchievementSys.Instance.loadItemName();
        MonoSingleton<FlowManager>.Instance.changeFlow(FlowManager.Flow.Menu);
    }

    public void closePress()
    {
        MonoSingleton<FXManager>.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        pageHide();
        OnPageClose();
    }

    public override void returnKeyPress()
    {
        base.returnKeyPress();
        MonoSingleton<FXManager>.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        pageHide();
        OnPageClose();
    }
}
