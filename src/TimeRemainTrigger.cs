/*
 * Calls CallBack once, when GameData.getTimeRemain for this object's x position (or a fixed
 * reference x) drops below m_triggerTime. It then clears CallBack, so nothing fires again until a
 * new callback is assigned.
 */
using UnityEngine;
using System;

public class TimeRemainTrigger : MonoBehaviour {

    Transform m_trans;

    public Action CallBack;

    public float m_triggerTime;

    public Vector3 m_refPos = Vector3.zero;

    public bool m_useRefPos;

    void Awake()
    {
        m_trans = transform;
    }

    

	void Start () {
        
	}
	

	void Update () {

        if (CallBack != null)
        {
            float remainTime = 0;
            if (m_useRefPos)
            {
                remainTime = GameData.getTimeRemain(m_refPos.x);
            }
            else
            {
                remainTime = GameData.getTimeRemain(m_trans.position.x);
            }
            if (remainTime < m_triggerTime)
            {
                CallBack();
                CallBack = null;
            }
        }
	}

    
}
