using UnityEngine;

/// <summary>
/// The sorting layer and order for this object's sprite renderer, applied on Awake.
/// </summary>
public class SetSpriteLayer : MonoBehaviour
{
    public string m_sortingLayerName = "Default";
    public int m_layer;

    public string SortingLayerName
    {
        get { return m_sortingLayerName; }
    }

    public int Layer
    {
        get { return m_layer; }
    }

    void Awake()
    {
        Renderer r = GetComponent<Renderer>();
        if (r != null)
        {
            r.sortingLayerName = m_sortingLayerName;
            r.sortingOrder = m_layer;
        }
    }
}
