using UnityEngine;

public class TranslateTween : MonoBehaviour {

	public Vector3 m_velocity = Vector3.zero;
	public bool m_local = false;					//是否本地坐标
	private Transform m_transCache;

	private void Awake()
	{
		m_transCache = transform;
	}

	// Use this for initialization
	private void Start () {
	
	}
	
	// Update is called once per frame
	private void Update () {
	
		// Zero velocity skips the write, leaving the transform to other movers.
		if (m_velocity.sqrMagnitude > 0)
		{
			if (!m_local)
			{
				m_transCache.position = m_transCache.position + m_velocity * Time.deltaTime;
			}
			else
			{
				// Velocity is in units per second along the parent's axes here.
				m_transCache.localPosition = m_transCache.localPosition + m_velocity * Time.deltaTime;
			}
		}
	}

    /// <summary>
    /// 便于动画面板调用
    /// </summary>
    private void StopTransTween()
    {
        enabled = false;
    }
}
