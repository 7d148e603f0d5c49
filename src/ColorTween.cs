using UnityEngine;

/// <summary>
/// While enabled, the SpriteRenderer's colour pulses between its start colour and m_color, one
/// round trip every m_time seconds. reset puts the start colour back.
/// </summary>
public class ColorTween : MonoBehaviour
{
    public Color m_color = new Color(1f, 0.4f, 0.4f, 1f);
    public float m_time = 0.3f;

    private SpriteRenderer m_renderer;
    private Color m_startColor;
    private float m_timer;

    void Awake()
    {
        m_renderer = GetComponent<SpriteRenderer>();
        if (m_renderer != null)
        {
            m_startColor = m_renderer.color;
        }
    }

    void Update()
    {
        if (m_renderer == null)
        {
            return;
        }
        m_timer += Time.deltaTime;
        float t = (m_timer % m_time) / m_time;
        m_renderer.color = Color.Lerp(m_startColor, m_color, t < 0.5f ? t * 2f : 2f - t * 2f);
    }

    public void reset()
    {
        m_timer = 0;
        if (m_renderer != null)
        {
            m_renderer.color = m_startColor;
        }
    }
}
