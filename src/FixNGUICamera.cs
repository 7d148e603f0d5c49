using UnityEngine;

public class FixNGUICamera : MonoBehaviour
{
	private Camera m_camera;

	void Start()
	{
		m_camera = gameObject.GetComponent<Camera>();
		if (m_camera != null)
		{
            // Orthographic size scales with the aspect ratio measured against 9:16; a 1080x1920
            // screen gives 1, and a taller 1080x2160 screen gives 1.125.
            m_camera.orthographicSize = (1.0f)*(Screen.height / (float)Screen.width)*0.5625f;  
		}
	}
}
