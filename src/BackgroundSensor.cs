/*
 * Each frame compares a 12.8-wide cell centred on the tile with the main camera's left edge.
 * OnCloseCamera fires when the left bound comes within 0.4 of that edge, and OnExit when the right
 * bound passes it. Each callback is cleared after firing, so it runs once until it is subscribed
 * again.
 */
using UnityEngine;
using System;

public class BackgroundSensor : MonoBehaviour
{
    public Action<BackgroundSensor> OnExit;
    public Action<BackgroundSensor> OnCloseCamera;

    private float m_leftBound;
    private float m_rightBound;

    private Transform m_transCache;
    private Camera m_camera;

    public float m_probability;
    public BackgroundSensor[] m_group;

    private Rect m_cellRect = new Rect(0, 0, 12.8f, 7.2f);

    public bool HasCallBack;

	// Use this for initialization
	void Start ()
    {
        m_transCache = this.transform;
        m_camera = Camera.main;
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Shows whether an OnCloseCamera handler is still pending.
        HasCallBack = OnCloseCamera != null;

        m_leftBound = m_transCache.position.x - m_cellRect.width * 0.5f;
        m_rightBound = m_transCache.position.x + m_cellRect.width * 0.5f;

        // Screen point (0, 0) gives the camera's left edge in world x.
        float camLeft = m_camera.ScreenToWorldPoint(new Vector3(0, 0, 0)).x;

        if (m_rightBound < camLeft)
        {
            if (OnExit != null)
            {
                OnExit(this);
                OnExit = null;
            }
        }

        if(m_leftBound < camLeft + 0.4f)
        {
            if (OnCloseCamera != null)
            {
                OnCloseCamera(this);
                OnCloseCamera = null;
            }
        }
	}

    public void reset()
    {
        OnCloseCamera = null;
        OnExit = null;
    }
}
