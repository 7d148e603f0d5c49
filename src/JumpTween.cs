using UnityEngine;

/// <summary>
/// A hop: the local position rises by m_targetPos and comes back over m_totalTime seconds, from
/// the current local position or a given one.
/// </summary>
public class JumpTween : MonoBehaviour
{
    public Vector3 m_targetPos = new Vector3(0f, 50f, 0f);
    public float m_totalTime = 0.3f;

    private Vector3 m_startPos;
    private float m_timer;
    private bool m_playing;

    public bool IsPlaying
    {
        get { return m_playing; }
    }

    public void reset()
    {
        m_playing = false;
        m_timer = 0;
    }

    public void play()
    {
        play(transform.localPosition);
    }

    public void play(Vector3 pos)
    {
        m_startPos = pos;
        transform.localPosition = pos;
        m_timer = 0;
        m_playing = true;
    }

    void Update()
    {
        if (!m_playing)
        {
            return;
        }
        m_timer += Time.deltaTime;
        float t = Mathf.InverseLerp(0, m_totalTime, m_timer);
        // 4t(1-t) rises from 0 to 1 at half time and falls back to 0.
        transform.localPosition = m_startPos + m_targetPos * (4f * t * (1f - t));
        if (t >= 1f)
        {
            m_playing = false;
        }
    }
}
