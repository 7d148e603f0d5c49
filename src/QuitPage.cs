using UnityEngine;

/// <summary>
/// QuitPage.
/// This class controll the quit page.
/// </summary>
public class QuitPage : UIPage 
{
    // Member variables need to set in editor.
    public UILabel m_mainText;
    public UILabel m_yesText;
    public UILabel m_noText;


    #region GameLoop

    /// <summary>
    /// Init.
    /// </summary>
    public override void pageInit()
    {
        base.pageInit();
        GameData.setUILabelTextFromCSV(m_mainText, 0);
        GameData.setUILabelTextFromCSV(m_yesText, 0);
        GameData.setUILabelTextFromCSV(m_noText, 0);
    }

    /// <summary>
    /// Callback when press return key.
    /// </summary>
    public override void returnKeyPress()
    {
        base.returnKeyPress();
        // Back acts as "No".
        onNoPress();
    }

    #endregion

    #region Button

    /// <summary>
    /// Callback when yes bottom press.
    /// </summary>
    public void onYesPress()
    {
        Application.Quit();
        FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);
    }

    /// <summary>
    /// Callback when no bottom press.
    /// </summary>
    public void onNoPress()
    {
        FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        // Hides the page and notifies listeners of the close.
        pageHide();
        OnPageClose();
    }

    #endregion
}
