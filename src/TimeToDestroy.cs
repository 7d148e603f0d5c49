using UnityEngine;

/// <summary>
/// 自我销毁
/// </summary>
public class TimeToDestroy : MonoBehaviour {

	public FXManager m_manger;
	public float m_time;
	private float m_timer;
	public bool m_hide;					//隐藏而不销毁
	

	// Use this for initialization
	private void Start () {
	
	}

	public void start()
	{
		m_timer = m_time;
	}
	
	// Update is called once per frame
	private void Update () {

		// m_timer is 0 until start() loads m_time, so without that call removal happens on the
		// first Update.
		if (m_timer > 0)
		{
			m_timer -= Time.deltaTime;
		}
		else
		{
			if (m_manger == null)
			{
				if (!m_hide)
				{
					GameObject.Destroy(gameObject);
				}
				else
				{
					gameObject.SetActive(false);
				}
			}
			else
			{
				m_manger.deleteNumberEffect(this);
			}
		}
	}
}
