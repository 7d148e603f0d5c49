using UnityEngine;

/// <summary>
/// 输入系统
/// </summary>
public class SInput : MonoSingleton<SInput> {
		
	private InputReceiver m_inputReceiver;

	public InputReceiver InputReceiver
	{
		get { return m_inputReceiver; }
		set { m_inputReceiver = value; }
	}

	// Use this for initialization
	private void Start () {
	
	}
	
	// Update is called once per frame
	private void Update () {

		if (m_inputReceiver != null)
		{
			m_inputReceiver.MoveAxis.x = Input.GetAxis("Horizontal");
			m_inputReceiver.MoveAxis.y = Input.GetAxis("Vertical");
			// GetButtonDown is true for a single frame, so Attack and Block read as one-frame
			// presses.
			m_inputReceiver.Attack = Input.GetButtonDown("Fire1");
			m_inputReceiver.Block = Input.GetButtonDown("Fire2");
		}
	}
}
