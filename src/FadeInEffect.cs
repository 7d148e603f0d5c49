/*
 * Plays a one-time entrance animation as an object nears arrival. FadeInEffectPlayer picks and
 * configures an IFadeInEffect component in init() according to m_fadeInType. Each frame it asks
 * GameData.getTimeRemain how long remains for its x position and calls play() once when that drops
 * to m_startTime. FallDownEffect drops the object from 6 units above its rest point,
 * NodeYMoveEffect swings y along a sine between two nodes, and TransXMoveEffect is a tween started
 * after the object is shifted right. pause and stop forward to the chosen effect, and reset clears
 * state so init can configure it again.
 */
using UnityEngine;
public class FadeInEffectPlayer : MonoBehaviour
{
    public FadeInType m_fadeInType = FadeInType.None;
    private Transform m_trans;

    //analysis
    public float m_startTime = -1;

    /// <summary>
    /// The effect chosen in init; null before init and after reset, so Update must not run before
    /// init for any type but None.
    /// </summary>
    private IFadeInEffect m_source;

    /// <summary>
    /// Set once the trigger time is reached; it keeps Update from calling play again and lets
    /// pause(false) resume only effects that have already started.
    /// </summary>
    private bool m_playing = false;
    private float m_posX;
    private float m_arriveRemainTime;
    private bool m_dead = false;    //播放结束或者回收，彻底无法再播放！

    public enum FadeInType
    {
        None,
        FallDown,
        Wave,
        Fast
    }

    void Awake()
    {
        m_trans = transform;
    }

    void Start()
    {

    }

    void Update()
    {
        // Example: FallDown has m_startTime 1.3 and Length 1, so it starts 1.3 before arrival and
        // lands 0.3 before.
        m_arriveRemainTime = GameData.getTimeRemain(m_posX);
        if (m_arriveRemainTime <= m_startTime && !m_playing)
        {
            m_playing = true;
            m_source.play();
        }
    }

    /// <summary>
    /// Stops the effect and sets m_dead, after which pause(false) can no longer restart it.
    /// </summary>
    void dead()
    {
        stop();
        m_dead = true;
    }

    public void stop()
    {
        if (m_source != null)
        {
            m_source.stop();
        }
    }

    /// <summary>
    /// true stops the effect; false resumes it only if it had already started and is not dead.
    /// </summary>
    public void pause(bool value)
    {
        if (m_source != null && !m_dead)
        {
            if (value)
            {
                m_source.stop();
            }
            else if (m_playing)
            {
                m_source.play();
            }
        }
    }

    public void init()
    {
        // Re-enabled first because a previous None init turns the component off.
        enabled = true;
        m_trans = transform;
        // Captured before the Fast branch moves the object, so the trigger time is measured from
        // the resting x.
        m_posX = m_trans.position.x;
        if (m_fadeInType == FadeInType.None)
        {
            enabled = false;
            return;
        }
        else if (m_fadeInType == FadeInType.FallDown)
        {
            // An existing component is reused so repeated init calls do not stack effects.
            m_source = gameObject.GetComponent<FallDownEffect>();
            if (m_source == null)
            {
                m_source = gameObject.AddComponent<FallDownEffect>();
            }
            (m_source as FallDownEffect).enabled = true;
            m_source.Length = 1f;
            m_startTime = 1.3f;
            // Must run after Length is set; it records the current position as the rest point and
            // raises the object.
            m_source.init();
        }
        else if (m_fadeInType == FadeInType.Wave)
        {
            NodeYMoveEffect e = gameObject.GetComponent<NodeYMoveEffect>();
            if (e == null)
            {
                e = gameObject.AddComponent<NodeYMoveEffect>();
            }
            // Nodes and Length are set before init because init converts the current y into a time
            // using both.
            e.Nodes = FadeInDataCtr.Instance.m_waveNodes;
            m_source = e;
            m_source.Length = 2f;
            // Length 2 gives a start 4 before arrival.
            m_startTime = m_source.Length * 2;
            m_source.init();
            e.enabled = true;
        }
        else if (m_fadeInType == FadeInType.Fast)
        {
            TransXMoveEffect e = gameObject.GetComponent<TransXMoveEffect>();
            if (e == null)
            {
                e = gameObject.AddComponent<TransXMoveEffect>();
            }
            float v = GameData.m_speed * 1.5f;
            e.Length = 2f;
            e.m_velocity.x = -v;
            // The object is moved right by v × Length, the distance covered at velocity -v over
            // Length seconds.
            m_trans.position = m_trans.position + new Vector3(v * e.Length, 0, 0);
            m_source = e;
            m_source.init();
            // Disabled again so the tween waits for play.
            e.stop();
        }
        // Fast never sets m_startTime, so on a first init it falls back to Length, 2.
        if(m_startTime <= 0)
        {
            m_startTime = m_source.Length;
        }
    }


    /// <summary>
    /// Does not remove effect components or restore position; the next init reuses them.
    /// </summary>
    public void reset()
    {
        m_dead = false;
		m_playing = false;
        stop();
        m_source = null;
    }
}

public class FallDownEffect : MonoBehaviour, IFadeInEffect
{
    private bool m_playing = false;
    private float m_timer;
    private Transform m_trans;

    /// <summary>
    /// Rest position that the animation ends on.
    /// </summary>
    private Vector3 m_oldPos = Vector3.zero;
    private Vector3 m_startPos = Vector3.zero;


    #region interface
    public float Length
    {
        get;
        set;
    }

    public void play()
    {
        m_playing = true;
    }

    public void stop()
    {
        m_playing = false;
    }

    public void init()
    {
        m_trans = transform;
        m_timer = 0;
        m_oldPos = m_trans.position;
        m_startPos = new Vector3(m_oldPos.x, m_oldPos.y + 6, m_oldPos.z);
        m_trans.position = m_startPos;
    }
    #endregion

    void Start()
    {
        // FadeInEffectPlayer may have run init already; a second init would take the raised
        // position as the rest point.
        if (m_trans == null)
        {
            init();
        }
    }

    void Update()
    {
        if (m_playing)
        {
            m_timer += Time.deltaTime;
            // Clamping the timer lands the object exactly on m_oldPos; e.g. with Length 1, 0.5 s
            // in it sits 3 units above.
            if (m_timer >= Length)
            {
                stop();
                m_timer = Length;
            }
            m_trans.position = Vector3.Lerp(m_startPos, m_oldPos, m_timer / Length);
        }
    }
}

/// <summary>
/// Moves y along a sine between Nodes[0] and Nodes[1], one full cycle every Length seconds,
/// starting at nodes[0]+nodes[1] midpoint when the timer is 0.
/// </summary>
public class NodeYMoveEffect : MonoBehaviour, IFadeInEffect
{
    private bool m_playing = false;
    private float m_timer;
    private Transform[] m_nodes;
    private Transform m_trans;

    public Transform[] Nodes
    {
        get
        {
            return m_nodes;
        }
        set
        {
            m_nodes = value;
        }
    }
    #region interface
    public float Length
    {
        get;
        set;
    }

    public void play()
    {
        // Fewer than two nodes leaves the effect idle, since updatePos reads both.
        if (m_nodes == null || m_nodes.Length < 2)
        {
            return;
        }
        m_playing = true;
    }

    public void stop()
    {
        m_playing = false;
    }

    public void init()
    {
        m_trans = transform;
        // Starting the timer from the current y lets the sine continue from where the object
        // stands instead of jumping.
        m_timer = posYToTime(m_trans.position.y);
    }
    #endregion

    void Awake()
    {
        m_trans = transform;
    }

    void Update()
    {
        updatePos(Time.deltaTime);
    }

    void updatePos(float time)
    {
        if (!m_playing)
        {
            return;
        }
        //fix
        m_timer += time;
        // Wraps the timer into one period; e.g. Length 2 and timer 2.5 gives 1.25 then 0.25 × 2 =
        // 0.5.
        if (m_timer > Length)
        {
            m_timer = m_timer / Length;
            m_timer = (m_timer - Mathf.Floor(m_timer)) * Length;
        }

        float durationTimeRate = Mathf.InverseLerp(0, Length, m_timer);

        float lerpTime = Mathf.Lerp(0, Mathf.PI * 2, durationTimeRate);

        // Example: timer 0.5 of Length 2 gives rate 0.25, angle π/2, sine 1, mapped to 1, so y
        // reaches Nodes[1].
        float nowSin = Mathf.Sin(lerpTime);
        nowSin = Mathf.InverseLerp(-1, 1, nowSin);
        float nowTargetY = Mathf.Lerp(m_nodes[0].position.y, m_nodes[1].position.y, nowSin);
        Vector3 v = m_trans.position;
        v.y = nowTargetY;
        m_trans.position = v;
    }

    /// <summary>
    /// Inverse of updatePos: y at Nodes[1] gives sine 1, asin π/2, rate 0.25, so a quarter of
    /// Length; negative angles are mapped into the last quarter so sin(2π·rate) returns the same
    /// value.
    /// </summary>
    float posYToTime(float y)
    {
        float lerpTime = Mathf.InverseLerp(m_nodes[0].position.y, m_nodes[1].position.y, y);
        float sin = Mathf.Lerp(-1, 1, lerpTime);

        sin = Mathf.Asin(sin);
        float rate = Mathf.InverseLerp(0, Mathf.PI * 2, sin);
        if (sin < 0)
        {
            rate = 1 - Mathf.InverseLerp(0, -Mathf.PI * 2, sin);
        }

        return Mathf.Lerp(0, Length, rate);
    }
}

/// <summary>
/// play and stop map to the component's enabled flag; Length is only read by FadeInEffectPlayer.
/// </summary>
public class TransXMoveEffect : TranslateTween, IFadeInEffect
{
    #region interface
    public float Length
    {
        get;
        set;
    }

    public void play()
    {
        enabled = true;
    }

    public void stop()
    {
        enabled = false;
    }

    public void init()
    {

    }
    #endregion
}
