using UnityEngine;

/// <summary>
/// 旋转动画
/// </summary>
public class RotateTween : MonoBehaviour {

	public Vector3 m_from;
	public Vector3 m_to;
	public float m_time;
	private float m_timer;
	private Transform m_transCache;

	private void Awake()
	{
		m_transCache = transform;
	}

	// Use this for initialization
	private void Start () {

		m_transCache.eulerAngles = m_from;
	}
	
	// Update is called once per frame
	private void Update () {

		// InverseLerp clamps to 0..1, so rotation holds at m_to after m_time; with m_time 0 it
		// stays at m_from.
		m_transCache.eulerAngles = Vector3.Lerp(m_from, m_to, Mathf.InverseLerp(0, m_time, m_timer));
		
		m_timer += Time.deltaTime;
	}
}
