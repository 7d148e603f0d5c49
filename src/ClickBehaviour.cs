using UnityEngine;

/// <summary>
/// Button of the sprite UI: OnPress when its collider is pressed, OnUp when released, and
/// OnClick(this) when released over it.
/// </summary>
public class ClickBehaviour : MonoBehaviour
{
    public System.Action<ClickBehaviour> OnClick;
    public System.Action OnPress;
    public System.Action OnUp;

    void OnMouseDown()
    {
        if (OnPress != null)
        {
            OnPress();
        }
    }

    void OnMouseUp()
    {
        if (OnUp != null)
        {
            OnUp();
        }
    }

    void OnMouseUpAsButton()
    {
        if (OnClick != null)
        {
            OnClick(this);
        }
    }
}
