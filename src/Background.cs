/*
 * Collects every ScrollingTextureC under this object at Start, stores each one's two original
 * scroll speeds and disables them, so nothing scrolls until setEnable(true). changeSpeedRatio
 * always scales from the stored originals rather than the current speeds, and normalSpeedRatio
 * puts the originals back.
 */
using UnityEngine;
using System.Collections.Generic;
public class Background : MonoBehaviour
{
    Dictionary<ScrollingTextureC, Vector2> m_dict = new Dictionary<ScrollingTextureC, Vector2>();
    void Start()
    {
        ScrollingTextureC[] roots = gameObject.GetComponentsInChildren<ScrollingTextureC>();
        foreach (ScrollingTextureC root in roots)
        {
            // The pair is stored with m_scrollSpeed as x and m_scrollSpeed2 as y, and both speed
            // methods read it back in that order.
            m_dict.Add(root, new Vector2(root.m_scrollSpeed, root.m_scrollSpeed2));
            root.enabled = false;
        }
    }
    public void changeSpeedRatio(float ratio)
    {
        foreach (ScrollingTextureC key in m_dict.Keys)
        {
            // Example: stored (2, 4) with ratio 0.5 gives 1 and 2; a later ratio of 2 gives 4 and
            // 8, because the stored values are never overwritten.
            key.m_scrollSpeed = m_dict[key].x * ratio;
            key.m_scrollSpeed2 = m_dict[key].y * ratio;
        }
    }
    public void normalSpeedRatio()
    {
        foreach (ScrollingTextureC key in m_dict.Keys)
        {
            key.m_scrollSpeed = m_dict[key].x;
            key.m_scrollSpeed2 = m_dict[key].y;
        }
    }
    public void setEnable(bool enable)
    {
        foreach (ScrollingTextureC key in m_dict.Keys)
        {
            key.enabled = enable;
        }
    }

    /// <summary>
    /// Weighted pick by m_probability: with weights 1 and 3 the total is 4, and a draw of 2.5 fails
    /// against 1, drops to 1.5, then passes against 3, so index 1 is returned; if no entry matches,
    /// the result stays 0.
    /// </summary>
    int randomGroup(List<ScrollingTextureC> group)
    {
        int no = 0;
        int length = group.Count;
        float probs = 0.0f;
        for (int i = 0; i < length; i++)
        {
            probs += group[i].m_probability;
        }

        float ret = Random.Range(0.0f, probs);

        for (int i = 0; i < length; i++)
        {
            if (ret < group[i].m_probability)
            {
                no = i;
                break;
            }
            else
            {
                ret -= group[i].m_probability;
            }
        }

        return no;
    }
}
