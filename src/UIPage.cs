using UnityEngine;

/// <summary>
/// UIPage.
/// This is the base class of ugui.
/// </summary>
public class UIPage : MonoBehaviour 
{
    private bool m_inputActive;

    /// <summary>
    /// Both start as empty delegates, so they can be invoked without a null check.
    /// </summary>
    public System.Action OnPageClose = delegate () { };
    public System.Action OnPageOpen = delegate () { };
    

    /// <summary>
    /// Gets a value indicating whether this <see cref="UIPage"/> input active.
    /// </summary>
    /// <value><c>true</c> if input active; otherwise, <c>false</c>.</value>
    public bool InputActive
    {
        // Subclasses check this before handling buttons, scrolling and taps.
        get
        { 
            return m_inputActive; 
        }
        set
        { 
            m_inputActive = value; 
        }
    }

    /// <summary>
    /// This function is called when page show.
    /// </summary>
    public virtual void pageShow()
    {
        // It is a default page show behaviour, but may be some pages will have different behaviours.
        gameObject.SetActive(true);
        // A shown page accepts input immediately.
        InputActive = true;
    }

    /// <summary>
    /// This function is called when page hide.
    /// </summary>
    public virtual void pageHide()
    {
        // It is a default page hide behaviour, but may be some pages will have different behaviours.
        gameObject.SetActive(false);

        // inputactive should be set to false when page hides.
        InputActive = false;
    }

    /// <summary>
    /// When page init.
    /// </summary>
    public virtual void pageInit()
    {
    }

    /// <summary>
    /// When return key pressed.
    /// </summary>
    public virtual void returnKeyPress()
    {
    }

}
