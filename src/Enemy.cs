/*
 * Drives an enemy that can be hit, knocked back, or wear armour. Enemies are chained into a doubly
 * linked list through Next and Prev. hit launches the enemy under gravity, and after 2 seconds it
 * is handed back to EnemyManager. The knockBack coroutine moves it along a decelerating arc until
 * it falls back to its start height or nears the next Giraffe's hit time. It then keeps the
 * collider off until the invincible time has passed. Armour comes from the DropItemManager pool
 * when that singleton exists, or otherwise is loaded from Resources. pause stops the motion in
 * Update, knockBack and rotateTo.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A marker PropertyAttribute with no members, applied to m_dropItemFlag below.
/// </summary>
public class FlagAttribute : PropertyAttribute
{

}

public class Enemy : MonoBehaviour
{
    public TextMesh m_timeInfoShow;
    public CollisionBehaviour m_collisionBehaviour;
    public EnemyManager m_enemyMgr;
    public FadeInEffectPlayer m_fdPlayer;
    public SpriteEffect m_spriteEffect;
    public HeavyRotation m_rotation;
    public SpriteRenderer m_spriteRenderer;
    public SpriteRenderer m_effectSprite;
    public TimeRemainTrigger m_timeRemainTrigger;
    public ColorTween m_colorTween;
    [FlagAttribute]
    public DropItem.DropItemType m_dropItemFlag;

    protected bool m_isDead = false;
    public bool Dead
    {
        get { return m_isDead; }
        set { m_isDead = value; }
    }

    private Transform m_transCache;
    private float m_hitTime;
    public float HitTime
    {
        get { return m_hitTime; }
        set { m_hitTime = value; }
    }
    public Vector2 m_minForce = new Vector2(1.0f, 5.0f);
    public Vector2 m_maxForce = new Vector2(2.0f, 10.0f);

    private float m_shadowFixedHeight;

    bool m_gravityEnable = false;
    bool m_pause = false;

    EnemyManager.EnemyType m_type = EnemyManager.EnemyType.Bird;
    public EnemyManager.EnemyType Type
    {
        get { return m_type; }
        set { m_type = value; }
    }

    public bool ShadowEnable
    {
        get
        {
            if (m_shadowObj == null)
            {
                return false;
            }
            return m_shadowObj.activeSelf;
        }
        set
        {
            if (m_shadowObj == null)
            {
                return;
            }
            m_shadowObj.SetActive(value);
        }
    }
    private GameObject m_shadowObj = null;
    private Enemy m_next = null;
    public Enemy Next
    {
        get { return m_next; }
        set { m_next = value; }
    }
    private Enemy m_prev = null;
    public Enemy Prev
    {
        get { return m_prev; }
        set { m_prev = value; }
    }
    public string Name
    {
        get;
        set;
    }
    void Awake()
    {
        m_transCache = transform;
        m_shadowObj = Common.deepFind(gameObject, "shadow");
    }
    private Vector3 gravityDelta;
    private Vector3 m_v3Temp;
    void Update()
    {
        // gravityDelta builds up only after hit turns gravity on. Resetting it in reset stops an
        // old fall carrying over into the next use.
        if (m_gravityEnable && !m_pause)
        {
            gravityDelta.y += Physics.gravity.y * Time.deltaTime;
            m_transCache.position += gravityDelta * Time.deltaTime;
        }

        // Applied every frame, so the shadow stays at a fixed world height while the body rises or
        // falls.
        setShadowHeight(m_shadowFixedHeight);
    }
    public virtual void hit(bool isExcellent, bool hasGloves)
    {
        if (!m_isDead)
        {
            ShadowEnable = false;
            m_isDead = true;
            // The default forces, with stage speed 3, give x in 4..5 and y in 5..10. A normal hit
            // halves x to 2..2.5 and drops y to 0, so the enemy slides and tilts instead of flying
            // and spinning.
            Vector3 force = new Vector3(UnityEngine.Random.Range(m_minForce.x + GameData.getStageSpeed(), m_maxForce.x + GameData.getStageSpeed()),
                UnityEngine.Random.Range(m_minForce.y, m_maxForce.y), 0);
            if (isExcellent)
            {
                gravityDelta += force;
                m_rotation.enabled = true;
            }
            else
            {
                force.x *= 0.5f;
                force.y = 0;
                gravityDelta += force;
                StartCoroutine(rotateTo(-45));
            }
            m_gravityEnable = true;
            collider2D.enabled = false;
            if (hasGloves)
            {
                m_colorTween.enabled = true;
                if (m_effectSprite != null)
                {
                    m_effectSprite.gameObject.SetActive(true);
                }
            }
            // Both calls use method names as strings. Invoke returns the enemy to EnemyManager 2
            // seconds later.
            SendMessage("dead", SendMessageOptions.DontRequireReceiver);
            Invoke("disableSelf", 2);
        }
        // Runs even when the enemy is already dead, so a repeated hit still raises the sort order.
        setSpriteLayer(4);
    }
    private void disableSelf()
    {
        m_enemyMgr.deleteEnemy(this);
    }
    public void setShadowFixedHeight(float height)
    {
        m_shadowFixedHeight = height;
    }
    /// <summary>
    /// Sets the shadow back to its fixed local x offset first, then forces its world y to the given
    /// height.
    /// </summary>
    public void setShadowHeight(float height)
    {
        if (m_shadowObj != null)
        {
            m_v3Temp.x = 0.2965469f;
            m_v3Temp.y = 0.0f;
            m_v3Temp.z = 0.0f;
            m_shadowObj.transform.localPosition = m_v3Temp;
            m_v3Temp = m_shadowObj.transform.position;
            m_v3Temp.y = height;
            m_shadowObj.transform.position = m_v3Temp;
        }
    }
    public void addArmor(DropItem.DropItemType armorType, Vector3 pos, int spriteIndex = 0)
    {
        DropItemManager di = DropItemManager.Instance;
        if (di != null)
        {
            GameObject go = di.addArmor(armorType, spriteIndex);
            Common.changGOParent(go, gameObject, true, true);
            go.transform.localPosition = pos;
        }
        else
        {
            string path = GameData.HeadArmorPath;
            switch (armorType)
            {
                case DropItem.DropItemType.BodyArmor:
                    path = GameData.BodyArmorPath;
                    break;
                case DropItem.DropItemType.LegArmor:
                    path = GameData.LegArmorPath;
                    break;
            }
            GameObject go = UnityEngine.Object.Instantiate(Resources.Load(path)) as GameObject;
            Common.changGOParent(go, gameObject, true, true);
            go.transform.localPosition = pos;
            if (spriteIndex != 0)
            {
                Armor ar = go.GetComponent<Armor>();
                ar.changeSprite(spriteIndex);
            }
        }
    }
    public void removeArmor(string name)
    {
        DropItemManager di = DropItemManager.Instance;
        if (di != null)
        {
            GameObject armor = Common.deepFind(gameObject, name);
            if (armor != null)
            {
                // The armour is detached before being pooled so the pool gets a root object rather
                // than one still under this enemy.
                armor.transform.parent = null;
                di.deleteItem(armor);
            }
        }
        else
        {
            GameObject armor = Common.deepFind(gameObject, name);
            if (armor != null)
            {
                UnityEngine.Object.DestroyImmediate(armor);
            }
        }
    }
    public IEnumerator knockBack()
    {
        float timer = 0;
        collider2D.enabled = false;
        ShadowEnable = false;
        Vector3 pos = m_transCache.position;
        Vector3 knockBackVelocity = new Vector3(GameData.m_speed * 4.0f, GameData.m_speed, 0);
        float checkY = pos.y;
        bool stop = false;
        // Finds the first Giraffe later in the chain, if any; its hit time is where this knockback
        // stops.
        Enemy next = m_next;
        while (next != null && next.m_type != EnemyManager.EnemyType.Giraffe)
        {
            next = next.Next;
        }
        while (!stop)
        {
            // Stops early when the time at the current x is within 0.4 of that Giraffe's HitTime,
            // and the enemy drops straight back to its start height.
            if (next != null)
            {
                float diff = Mathf.Abs(GameData.getTimeFromPosX(pos.x) - next.HitTime);
                if (diff < 0.4f)
                {
                    pos.y = checkY;
                    stop = true;
                }
            }
            // This can't trigger on the first pass, because pos.y equals checkY. It fires once the
            // arc has risen and come back below the start.
            if (pos.y < checkY)
            {
                pos.y = checkY;
                stop = true;
            }
            m_transCache.position = pos;

            if (!m_pause)
            {
                // Starts at (4 × speed, speed) and loses (6, 27) per second, giving a short arc.
                // The timer counts only unpaused time.
                pos += knockBackVelocity * Time.deltaTime;
                knockBackVelocity -= new Vector3(6.0f, 27.0f, 0) * Time.deltaTime;
                timer += Time.deltaTime;
            }
            yield return new WaitForEndOfFrame();
        }
        // HitTime is recomputed from where the enemy landed, so later checks against it use the
        // new spot.
        m_hitTime = GameData.getTimeFromPosX(m_transCache.position.x);
        ShadowEnable = true;
        knockBackVelocity = Vector3.zero;
        // Invincibility counts from the start of the knockback, flight time included. This wait
        // doesn't check for pause.
        while (timer < GameData.EnemyInvincibleTime)
        {
            timer += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        collider2D.enabled = true;
    }
    public void pause(bool enable)
    {
        m_pause = enable;
        m_fdPlayer.pause(enable);
        if (m_spriteEffect != null)
        {
            m_spriteEffect.pause(enable);
        }

        if (m_rotation != null)
        {
            m_rotation.setPause(enable);
        }
    }
    public void reset()
    {
        if (m_collisionBehaviour != null)
        {
            m_collisionBehaviour.OnContact = null;
        }
        if (m_fdPlayer != null)
        {
            m_fdPlayer.reset();
        }
        if (m_effectSprite != null)
        {
            m_effectSprite.gameObject.SetActive(false);
        }
        m_pause = false;
        m_rotation.enabled = false;
        m_colorTween.enabled = false;
        collider2D.enabled = true;
        ShadowEnable = true;
        m_isDead = false;
        m_gravityEnable = false;
        // Clears the list links so a pooled enemy doesn't keep pointers into an old chain.
        m_next = null;
        m_prev = null;
        gravityDelta = Vector3.zero;
        setSpriteLayer(1);
    }
    public void setSpriteLayer(int order)
    {
        if (m_spriteRenderer != null)
        {
            m_spriteRenderer.sortingOrder = order;
            // The effect sprite and any worn armour (child DropItems) are drawn one order higher.
            // For example, after hit the body is at 4, and the effect and armour are at 5.
            if (m_effectSprite != null)
            {
                m_effectSprite.sortingOrder = order + 1;
            }
        }

        DropItem[] allItems = GetComponentsInChildren<DropItem>();
        foreach (DropItem di in allItems)
        {
            di.setSpriteLayer(order + 1);
        }
    }
    private IEnumerator rotateTo(float angle)
    {
        Vector3 eulerAngle = m_transCache.eulerAngles;
        // Moves 35% of the remaining gap on each unpaused frame. From 0 toward -45 that gives
        // -15.75, then about -25.99, and it ends once Common.compareFloat reports a match within
        // 0.0001. The angle lives in a local copy, so Unity's 0–360 euler wrap doesn't affect the
        // loop.
        while (!Common.compareFloat(angle, eulerAngle.z, 0.0001f))
        {
            if (!m_pause)
            {
                eulerAngle.z = Mathf.Lerp(eulerAngle.z, angle, 0.35f);
                m_transCache.eulerAngles = eulerAngle;
            }
            yield return new WaitForEndOfFrame();
        }
    }
}
