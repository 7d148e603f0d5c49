/*
 * Eases this object toward a target Transform each frame. Once it is within Offset of the target,
 * it snaps onto it, raises OnArrive and, if AutoDestroy is set, destroys itself shortly after.
 */
using System;
using UnityEngine;

/// <summary>
/// 位置移动到某个位置
/// </summary>
public class TranslateToTaget : MonoBehaviour {

    public System.Action OnArrive;

    public Transform Target
    {
        get { return m_target; }
        set { m_target = value; }
    }

    public float SpeedRatio
    {
        get { return m_speedRatio; }
        set { m_speedRatio = value; }
    }

    public bool AutoDestroy
    {
        get { return m_autoDestroy; }
        set { m_autoDestroy = value; }
    }

    public float Offset
    {
        get { return m_offset; }
        set { m_offset = value; }
    }
    
    private Transform m_target;
    private Transform m_trans;
    private bool m_autoDestroy;
    private float m_speedRatio = 0.4f;
    private float m_offset = 0.5f;
    
    // Use this for initialization
    private void Start () {

        m_trans = transform;
    }
    
    // Update is called once per frame
    private void Update () {
        // Target must be assigned before the first Update, since its position is read every frame;
        // Offset is the tolerance given to the comparison.
        if (Common.compareVector3(m_trans.position, m_target.position, Offset))
        {

            // Arrival is handled once; the owner enables the component again for its next move.
            enabled = false;
            if (OnArrive != null)
            {
                OnArrive();
            }
            // The snap happens after OnArrive, so handlers still see the pre-snap position.
            m_trans.position = m_target.position;
         
            if (AutoDestroy)
            {
                Invoke("DestroySelf", 0.1f);
            }
        }
        else
        {
            // Each frame moves a fixed fraction of the remaining gap: with 0.4 and 10 units left,
            // it moves 4 and then 2.4.
            m_trans.position = Vector3.Lerp(m_trans.position, m_target.position, m_speedRatio);
        }
    }

    private void DestroySelf()
    {
        GameObject.Destroy(gameObject);
    }
}
