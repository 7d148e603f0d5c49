/*
 * Plays a sprite sequence on the attached SpriteRenderer by scheduling one frame step at a time
 * with Invoke, each step scheduling the next. Awake splits m_totelTime evenly across the sprites,
 * and Start begins playback when m_startAwake is set. A non-looping run stops on its last sprite
 * and is then destroyed, handed to the FXManager, or hidden.
 */
using UnityEngine;

/// <summary>
/// 序列帧动画效果
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteEffect : MonoBehaviour {

	public float m_totelTime = 1;
	public bool m_loop;
	public bool m_startAwake;
	public bool m_autoDestroy;						//播放最后一帧自动销毁
	public bool m_autoDisable;						//播放最后一帧时自动隐藏节点

	public Sprite[] m_sprites;
	private int m_curSpriteIndex;
	private float m_timePerIndex;
	private bool m_isEnd;							//是否已经播放结束
	private SpriteRenderer m_spriteRender;
	private FXManager m_fxManager;

	public bool End
	{
		get { return m_isEnd; }
		set { m_isEnd = value; }
	}

    public SpriteRenderer SpriteRendererRef
    {
        get { return m_spriteRender; }
    }

	public int SpriteSize
	{
		get { return m_sprites.Length; }
	}

	public FXManager Manager
	{
		get { return m_fxManager; }
		set { m_fxManager = value; }
	}

	// Use this for initialization
	void Awake () {

		if (m_sprites != null && m_sprites.Length > 0)
		{
			// E.g. 1 second over 4 sprites gives 0.25 seconds per step; with no sprites, this and
			// the renderer stay unset.
			m_timePerIndex = m_totelTime / m_sprites.Length;
			m_spriteRender = gameObject.GetComponent<SpriteRenderer>();
		}
	}

	// Use this for initialization
	void Start () {
		
		if (m_startAwake)
		{
			play();
		}
	}
    	
	// Update is called once per frame
	void Update () {
		
	}

	
	public void play()
	{
		if (m_timePerIndex >= 0)
		{
			Invoke("changeSprite", m_timePerIndex);
		}
	}

	public void changeSprite(int index)
	{
		if (index < m_sprites.Length && m_spriteRender != null && gameObject.activeSelf)
		{
			m_curSpriteIndex = index;
			m_spriteRender.sprite = m_sprites[m_curSpriteIndex];
		}
	}

	public void pause(bool enable)
	{
		if (enable)
		{
			if (IsInvoking("changeSprite"))
			{
				CancelInvoke("changeSprite");
			}
		}
		else
		{
			play();
		}
	}

	public void reset()
	{
		m_curSpriteIndex = 0;
		// Only clears state; nothing is scheduled until play is called.
		m_isEnd = false;
	}

	private void changeSprite()
	{
		if (m_isEnd) { return; }

		// The index advances before drawing, so the first step after play shows sprite 1; with
		// looping it wraps from the last sprite back to 0.
		m_curSpriteIndex = (m_curSpriteIndex + 1) % m_sprites.Length;

		m_spriteRender.sprite = m_sprites[m_curSpriteIndex];

		if (m_loop == false && (m_curSpriteIndex == m_sprites.Length - 1) )
		{
			m_isEnd = true;

			if (m_autoDestroy)
			{
				Invoke("distroySelf", m_timePerIndex);
			}
			else if (m_autoDisable)
			{
				gameObject.SetActive(false);
			}
		}
		else
		{
			Invoke("changeSprite", m_timePerIndex);
		}
	}

	private void distroySelf()
	{
		if (m_fxManager == null)
		{
			GameObject.Destroy(gameObject);
		}
		else
		{
			m_fxManager.deleteSpriteEffect(this);
		}
	}
}
