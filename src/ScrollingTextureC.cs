/*
 * Scrolls the renderer's main texture offset every frame and raises OnScrollingEnd each time the
 * horizontal offset passes one full unit.
 */
using UnityEngine;

public class ScrollingTextureC : MonoBehaviour {

	public float m_scrollSpeed = 0.9f;
	public float m_scrollSpeed2 = 0.9f;
	public float m_probability = 100;
	private Vector2 m_offset = new Vector2(0, 0);
	

	public System.Action<ScrollingTextureC> OnScrollingEnd;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		m_offset.x += m_scrollSpeed2 *Time.deltaTime;
		m_offset.y -= m_scrollSpeed *Time.deltaTime;

		renderer.material.mainTextureOffset = m_offset;
		// Subtracting 1 keeps the overshoot, so 1.02 becomes 0.02 and the scroll stays even.
		if(m_offset.x >= 1) {
			m_offset.x -= 1.0f;
			if(OnScrollingEnd != null)
				OnScrollingEnd(this);
		}
	}
}
