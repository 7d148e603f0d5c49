/*
 * Simulates a dropped pickup or loose armour piece falling under gravity to a set ground height,
 * then hands itself back to DropItemManager. The manager sets it up through reset, GroundY,
 * Velocity and enableCollistion. Update then moves a cached position m_pos and writes it to the
 * transform each frame. Either TranslateToTaget arriving or a destroyLater timer ends in
 * destroySelf, which returns the object to the manager's pool. While an enemy wears the armour,
 * armorReset switches Update off so the piece just follows its parent.
 */
using UnityEngine;

public class DropItem : MonoBehaviour
{
    public CollisionBehaviour m_collision;
    public TranslateToTaget m_translateToTaget;
    public DropItemManager m_dropItemMgr;
    public SpriteEffect m_sprite;
    public HeavyRotation m_rotation;
    public SpriteRenderer m_spriteRenderer;
    public Coin m_coin;
    [System.FlagsAttribute]
    public enum DropItemType
    {
        Na = 0,
        HeadArmor = 1,
        BodyArmor = 2,
        LegArmor = 4,
        MoneyPackage = 8,
        Rush = 16,
        DoubleMoney = 32,
        Fever = 64,
        Chest1 = 128,
        Chest2 = 256,
        Chest3 = 512,
        DoubleArmorUp = 1024,
        DoubleArmorMiddle = 2048,
        DoubleArmorDown = 4096,
    }
    private bool m_onGround = false;
    public bool HasHorizonDrag
    {
        get { return m_hasHorizonDrag; }
        set { m_hasHorizonDrag = value; }
    }
    private bool m_hasHorizonDrag = true;
    /// <summary>
    /// Subscribes destroySelf once per instance, so reusing the object from the pool never adds a
    /// second handler.
    /// </summary>
    void Awake()
    {
        m_trans = transform;
        m_pos = m_trans.position;
        if (m_translateToTaget != null)
        {
            m_translateToTaget.OnArrive += destroySelf;
        }
        m_collider = collider2D;
    }
    private float m_groundY;
    public float GroundY
    {
        get { return m_groundY; }
        set { m_groundY = value; }
    }
    private float m_groundAngle;
    public float GroundAngle
    {
        get { return m_groundAngle; }
        set { m_groundAngle = value; }
    }
    private Transform m_trans;
    private Vector3 m_pos;
    private Vector3 m_velocity = Vector3.zero;
    private Collider2D m_collider;
    public Vector3 Velocity
    {
        get { return m_velocity; }
        set { m_velocity = value; }
    }
    void Update()
    {
        // Gravity builds only while the item is above ground. On the ground, velocity.y is left
        // unchanged, so the clamp below is what holds the item at GroundY.
        if (m_pos.y > m_groundY)
        {
            m_velocity.y += Physics.gravity.y * Time.deltaTime;
        }
        else
        {
            m_pos.y = m_groundY;
            // Runs only on the first grounded frame: the item snaps to GroundAngle and its spin
            // stops.
            if (!m_onGround)
            {
                m_onGround = true;
                m_trans.eulerAngles = new Vector3(0, 0, m_groundAngle);
                if (m_rotation != null)
                {
                    m_rotation.enabled = false;
                }
            }
        }
        // Drag is a fixed 0.99 per frame, not scaled by deltaTime, so it depends on frame count;
        // for example x = 5 becomes 4.95 after one frame. It applies only to x of zero or more, or
        // when HasHorizonDrag is true.
        if (m_velocity.x >= 0 && m_hasHorizonDrag)
        {
            m_velocity.x *= 0.99f;
        }
        m_pos += m_velocity * Time.deltaTime;
        if (m_pos.y < m_groundY)
        {
            m_pos.y = m_groundY;
        }
        m_trans.position = m_pos;
    }
    public void pause(bool enable)
    {
        // Switching off the component stops Update, so the item freezes in place.
        this.enabled = !enable;
        if (m_sprite != null)
        {
            m_sprite.pause(enable);
        }
    }
    public void destroyLater(float second)
    {
        Invoke("destroySelf", second);
    }
    /// <summary>
    /// Clears OnContact because callers add handlers with +=, and old handlers would otherwise pile
    /// up across reuses. The collider stays off until enableCollistion runs, so a new item can't be
    /// touched the instant it spawns.
    /// </summary>
    public void reset(Vector3 pos)
    {
        this.enabled = true;
        if (m_collision != null)
        {
            m_collision.OnContact = null;
            m_collision.enabled = true;
        }
        if (m_collider != null)
        {
            m_collider.enabled = false;
        }
        if (m_translateToTaget != null)
        {
            m_translateToTaget.enabled = false;
        }
        m_trans.position = pos;
        m_pos = pos;
        m_onGround = false;
    }
    public void enableCollistion(float second)
    {
        // Uses Invoke with the method name as a string, so renaming enableCollistion_p would
        // silently break this.
        Invoke("enableCollistion_p", second);
    }
    /// <summary>
    /// Sets m_onGround to true and disables the component, so a worn piece neither falls nor gets
    /// the landing snap.
    /// </summary>
    public void armorReset()
    {
        if (m_collision != null)
        {
            m_collision.OnContact = null;
            m_collision.enabled = true;
        }
        if (m_translateToTaget != null)
        {
            m_translateToTaget.enabled = false;
        }
        if (m_collider != null)
        {
            m_collider.enabled = true;
        }
        if (m_rotation != null)
        {
            m_rotation.enabled = false;
        }
        m_onGround = true;
        this.enabled = false;
        setSpriteLayer(2);
    }
    /// <summary>
    /// Needs m_translateToTaget, because there is no null check here.
    /// </summary>
    public void beginToTarget(Transform trans)
    {
        m_translateToTaget.enabled = true;
        m_translateToTaget.Target = trans;
    }
    public void detachArmor()
    {
        m_rotation.enabled = true;
    }
    /// <summary>
    /// The piece was moved as a child while Update was off, so m_pos is refreshed here; otherwise
    /// the next Update would jump it back to a stale spot.
    /// </summary>
    public void armorImpact()
    {
        m_rotation.enabled = true;
        m_pos = m_trans.position;
    }
    public void setSpriteLayer(int order)
    {
        if (m_spriteRenderer != null)
        {
            m_spriteRenderer.sortingOrder = order;
        }
    }
    private void enableCollistion_p()
    {
        m_collider.enabled = true;
    }
    /// <summary>
    /// This is also the target of OnArrive and destroyLater. It needs m_dropItemMgr to be assigned
    /// first.
    /// </summary>
    private void destroySelf()
    {
        gameObject.SetActive(false);
        m_dropItemMgr.deleteItem(gameObject);
    }
}
