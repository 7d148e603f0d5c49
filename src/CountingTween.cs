/*
 * Animates a UILabel so it counts from its current integer to a target. The bool overload of
 * setValue either jumps straight to the value or arms Update to step toward it each frame. The
 * coroutine overload does the stepping itself and finishes when the target is reached. Both
 * overloads derive the rate from the size of the gap and SpeedRatio, and both share m_current and
 * m_target.
 */
using UnityEngine;
using System.Collections;

public class CountingTween : MonoBehaviour
{

    public UILabel m_label;

    /// <summary>
    /// Multiplies the counting rate; set it before calling setValue, since the rate is computed
    /// there.
    /// </summary>
    private int m_speedRatio = 1;
    private int m_current;
    private int m_target;
    private int m_playDiff;
    private bool m_countingOnUpdate;
    public int SpeedRatio
    {
        get { return m_speedRatio; }
        set { m_speedRatio = value; }
    }

    void Update()
    {
        if (m_countingOnUpdate && m_label != null)
        {
            int diff = (int)(m_playDiff * Time.deltaTime);
            float sign = Mathf.Sign(m_playDiff);
            // Steps under 10 shrink to a single unit, so small per-frame amounts advance the count
            // by 1.
            if (Mathf.Abs(diff) < 10)
            {
                diff = (int)sign;
            }
            // The step is clamped to the remaining gap, so the count lands exactly on m_target and
            // never overshoots.
            diff = System.Math.Min(System.Math.Abs(m_target - m_current), Mathf.Abs(diff)) * (int)sign;
            m_current += diff;
            m_label.text = m_current.ToString();

            if (m_current == m_target)
            {
                m_countingOnUpdate = false;
            }
        }
    }

    public void setValue(int value, bool withCounting)
    {
        if (!withCounting)
        {
            m_countingOnUpdate = false;
            m_target = m_current = value;
            m_label.text = m_current.ToString();
            return;
        }

        // A repeat call for the same target leaves a running count untouched.
        if (m_target == value)
            return;

        m_target = value;
        m_countingOnUpdate = true;

        int diff = m_target - m_current;
        int newDiffAbs = Mathf.Abs(diff);
        string newDiffPerSecStr = newDiffAbs.ToString();
        int length = newDiffPerSecStr.Length;
        // The rate per second is 5 × 10^(digits − 1) of the gap: counting from 0 to 4000 gives
        // 5000, which at 0.02 s per frame steps 100.
        m_playDiff = (int)Mathf.Pow(10f, length - 1) * 5 *
                (int)Mathf.Sign(diff) * m_speedRatio;
    }


    public IEnumerator setValue(int value)
    {
        m_countingOnUpdate = false;
        m_target = value;

        int diff = m_target - m_current;
        string newDiffPerSecStr = Mathf.Abs(diff).ToString();
        int length = newDiffPerSecStr.Length;
        m_playDiff = (int)Mathf.Pow(10f, length - 1) * 5 *
            (int)Mathf.Sign(diff) * m_speedRatio;

        while (m_current != m_target)
        {
            int deltaCoin = (int)(m_playDiff * Time.deltaTime);
            // Unlike Update, only a zero step is bumped to 1; any step of 1 or more is kept.
            if (Mathf.Abs(deltaCoin) <= 0)
            {
                deltaCoin = 1 * (int)Mathf.Sign(m_playDiff);
            }

            deltaCoin = System.Math.Min(System.Math.Abs(m_target - m_current), Mathf.Abs(deltaCoin)) * (int)Mathf.Sign(deltaCoin);
            m_current += deltaCoin;
            m_label.text = m_current.ToString();
            // Advances one step per frame.
            yield return 0;
        }

        m_label.text = m_current.ToString();
    }
}
