using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Object pool keyed by prefab. get hands back an idle copy of the prefab, or makes one (an NGUI
/// child of Parent when NGUIObj is set); back takes a copy back. Copies keep their old state, so
/// callers activate and reset them.
/// </summary>
public class ReuseManager
{
    private Dictionary<GameObject, List<GameObject>> m_idle = new Dictionary<GameObject, List<GameObject>>();
    private Dictionary<GameObject, GameObject> m_prefabOf = new Dictionary<GameObject, GameObject>();

    public bool NGUIObj
    {
        get;
        set;
    }

    public GameObject Parent
    {
        get;
        set;
    }

    public Object get(GameObject prefab)
    {
        List<GameObject> idle;
        if (m_idle.TryGetValue(prefab, out idle))
        {
            while (idle.Count > 0)
            {
                GameObject reused = idle[idle.Count - 1];
                idle.RemoveAt(idle.Count - 1);
                if (reused != null)
                {
                    return reused;
                }
            }
        }
        GameObject go = NGUIObj ? NGUITools.AddChild(Parent, prefab) : Object.Instantiate(prefab) as GameObject;
        m_prefabOf[go] = prefab;
        return go;
    }

    /// <summary>
    /// A component stands for its GameObject; objects this pool did not make are ignored.
    /// </summary>
    public void back(Object obj)
    {
        GameObject go = obj is Component ? ((Component)obj).gameObject : obj as GameObject;
        GameObject prefab;
        if (go == null || !m_prefabOf.TryGetValue(go, out prefab))
        {
            return;
        }
        List<GameObject> idle;
        if (!m_idle.TryGetValue(prefab, out idle))
        {
            idle = new List<GameObject>();
            m_idle.Add(prefab, idle);
        }
        if (!idle.Contains(go))
        {
            idle.Add(go);
        }
    }

    public void clear()
    {
        m_idle.Clear();
        m_prefabOf.Clear();
    }
}
