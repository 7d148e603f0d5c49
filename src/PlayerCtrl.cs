/*
 * Turns screen touches or direct calls into one of three attacks (kick, punch, head), and each
 * attack fires animator triggers, callbacks and a sprite effect. The height of a touch on screen
 * picks the attack. init must run first: it derives the band thresholds from the screen positions
 * of three collider transforms and finds the Rigidbody2D that the Dead setter uses. Each attack
 * sets a busy flag that blocks further attacks until endAttack runs after AttackDelayTime through
 * Invoke. A touch counts only on the frame it begins, and the press flag clears once all touches
 * lift.
 */
using UnityEngine;
using System;

public class PlayerCtrl : MonoBehaviour {

	/// <summary>
	/// Down maps to kick, Middle to punch and Up to head; Max matches no branch in attack.
	/// </summary>
	public enum AttackType{
		Down,
		Middle,
		Up,
		Max,
	}

	/// <summary>
	/// Fires for every attack that plays an animation, before the type-specific OnKick, OnPunch or
	/// OnHead callback.
	/// </summary>
	public Action OnAttack;

	public Action OnPunch;

	public Action OnHead;

	public Action OnKick;

	public Animator m_animator;

	public SpriteEffect m_headEffect;

	public SpriteEffect m_punchEffect;

	public SpriteEffect m_kickEffect;

	/// <summary>
	/// Enabled or disabled together by setFeverEffectEnable.
	/// </summary>
	public ColorTween[] m_colorTweens;

	/// <summary>
	/// init reads these as [0] kick, [1] punch and [2] head reference points; their screen Y values
	/// set the touch bands.
	/// </summary>
	public Transform[] m_colliderTrans;

    public bool HeadAttack
    {
        get {return m_headAttack;}
        set {m_headAttack = value;}
    }

    /// <summary>
    /// When false, attack skips the head animation and the callbacks for an Up attack.
    /// </summary>
    private bool m_headAttack = true;

    public bool PunchAttack
    {
        get { return m_punchAttack; }
        set { m_punchAttack = value; }
    }

    private bool m_punchAttack = true;

    public bool KickAttack
    {
        get { return m_kickAttack; }
        set { m_kickAttack = value; }
    }

    private bool m_kickAttack = true;
	
    private bool m_attacking;

    private bool m_dead;

    /// <summary>
    /// True while a touch is held, so a held finger triggers only one attack.
    /// </summary>
    private bool m_press;

    public bool Dead
    {
        get { return m_dead; }
        set
        {
            m_dead = value;
            // Making the body kinematic stops physics from moving a dead player; this relies on
            // init having found m_rigidBody.
            m_rigidBody.isKinematic = value;
        }
    }

    private float m_attackDelayTime;

    public float AttackDelayTime
    {
        get { return m_attackDelayTime; }
        set { m_attackDelayTime = value; }
    }

    private float m_kickRange;

    public float KickRange
    {
        get { return m_kickRange; }
        set { m_kickRange = value; }
    }

    private float m_punchRange;

    public float PunchRange
    {
        get { return m_punchRange; }
        set { m_punchRange = value; }
    }


    private float m_headRange;

    public float HeadRange
    {
        get { return m_headRange; }
        set { m_headRange = value; }
    }

	/// <summary>
	/// Subtracted from the effect position in attack, shifting the spawned effect 175 units along
	/// x.
	/// </summary>
	private Vector3 AttackEffectOffset = new Vector3(175, 0, 0);

    private Camera m_camera;

    private Transform m_trans;

    public Transform Trans
    {
        get { return m_trans; }
        set { m_trans = value; }
    }

    private Rigidbody2D m_rigidBody;

	void Start () 
    {
        
	}
	
	
	void Update () 
    {
        inputUpdate();
	}

    void endAttack()
    {
        m_attacking = false;
    }

    void inputUpdate()
    {
		// Input is ignored during an attack's cooldown or after death, and m_press is not updated
		// in those frames.
		if (m_attacking || Dead) 
		{
			return;
		}
		if (Input.touchCount>0)
		{
			Vector3 tPoint = Input.GetTouch(0).position;
			if (!m_press)
			{
				m_press = true;
				// Bands are checked from the bottom up. Example: collider screen Y values of 100,
				// 300 and 500 give KickRange 200 and PunchRange 400, so a touch at y 250 punches
				// and one at y 450 head-attacks.
				if (tPoint.y < KickRange)
				{
					// The touch point is converted by FXManager.TransToScreenCenter before it
					// becomes the effect position.
					tPoint = FXManager.TransToScreenCenter(tPoint);
					attack(AttackType.Down, tPoint);
				}
				else if (tPoint.y < PunchRange)
				{
					tPoint = FXManager.TransToScreenCenter(tPoint);
					attack(AttackType.Middle, tPoint);
				}
				else if (tPoint.y < HeadRange)
				{
					tPoint = FXManager.TransToScreenCenter(tPoint);
					attack(AttackType.Up, tPoint);
				}
			}
		}
		else 
		{
			m_press = false;
		}
    }

    [ContextMenu("Init")]
    public void init()
    {
        m_camera = Camera.main;
        m_trans = transform;
        if (m_colliderTrans.Length > 0 && m_camera != null)
        {
            // Screen-space Y of each reference point; the midpoint between two neighbours becomes
            // the boundary between their bands.
            var downY = m_camera.WorldToScreenPoint(m_colliderTrans[0].position).y;
            var middleY = m_camera.WorldToScreenPoint(m_colliderTrans[1].position).y;
            var upY = m_camera.WorldToScreenPoint(m_colliderTrans[2].position).y;
            KickRange = (downY + middleY) / 2;
            PunchRange = (upY + middleY) / 2;
            // Everything above the punch boundary, up to the top of the screen, counts as a head
            // attack.
            HeadRange = Screen.height;
        }

        // Searches this object and its children, so the body may sit on a child object.
        m_rigidBody = gameObject.GetComponentInChildren<Rigidbody2D>();
    }

    /// <summary>
    /// Button-style entry points pass Vector3.zero, so the effect spawns at the negated
    /// AttackEffectOffset.
    /// </summary>
    public void headAttack()
    {
        attack(AttackType.Up, Vector3.zero);
    }

    public void punchAttack()
    {
        attack(AttackType.Middle, Vector3.zero);
    }

    public void kickAttack()
    {
        attack(AttackType.Down, Vector3.zero);
    }

    public void attack(AttackType type, Vector3 ePos)
    {
        if (m_attacking || Dead)
        {
            return;
        }
        // Starts as KickTouch so the Down branch needs no assignment; the other branches overwrite
        // it.
        FXManager.SpriteEffectType effectType = FXManager.SpriteEffectType.KickTouch;
        if (type == AttackType.Down && m_kickAttack)
        {
			m_animator.SetTrigger("kick");

			invokeCallback();

			if (OnKick != null)
			{
				OnKick();
			}
        }
		else if (type == AttackType.Middle && m_punchAttack)
		{
			m_animator.SetTrigger("punch");
            
            effectType = FXManager.SpriteEffectType.PunchTouch;
			invokeCallback();

			if (OnPunch != null) 
			{
				OnPunch();
			}
		}
		else if (type == AttackType.Up && m_headAttack)
		{
			m_animator.SetTrigger("head");

            effectType = FXManager.SpriteEffectType.HeadTouch;
			invokeCallback();

			if (OnHead != null) 
			{
				OnHead();
			}
		}

        // Without an FXManager instance the effect is skipped, but the cooldown below still
        // starts.
        if (FXManager.Instance != null)
        {
            FXManager.Instance.addSpriteEffect(effectType, ePos-AttackEffectOffset, 0);
        }
		m_attacking = true;
		// endAttack is invoked by name after m_attackDelayTime seconds, which ends the cooldown.
		Invoke("endAttack", m_attackDelayTime);
    }

	public void pauseAnime()
	{
		m_animator.SetTrigger("pause");
	}

	public void resumeAnime()
	{
		m_animator.SetTrigger("resume");
	}

    public void setColor(Color color)
    {
        // Renderers are looked up on every call, so sprites added later are also tinted.
        var sprites = gameObject.GetComponentsInChildren<SpriteRenderer>();
        foreach(var sprite in sprites)
        {
            sprite.color = color;
        }
    }

    public void setFeverEffectEnable(bool enable)
    {
        for(int i=0, l=m_colorTweens.Length; i<l; i++)
        {
            m_colorTweens[i].enabled = enable;
            if (!enable)
            {
                // Disabling a tween also resets it.
                m_colorTweens[i].reset();
            }
        }
    }

    void invokeCallback()
    {
        if (OnAttack != null)
        {
            OnAttack();
        }
    }
}
