/*
 * Scales a button toward m_targetScale while it is pressed and back when it is released, driven by
 * ClickBehaviour's OnPress and OnUp. m_timer runs between 0 and m_totalTime: Press counts it up,
 * Up counts it down, and the ratio lerps between the original and target sizes. A BoxCollider2D,
 * if present, is resized by the inverse factor, so at full press its world size matches the
 * unpressed one.
 */
using UnityEngine;

public class ButtonEffect : MonoBehaviour
{
    public Vector3 m_targetScale = new Vector3(1.0f, 1.0f, 1.0f);
    public float m_totalTime;

    public ClickBehaviour m_clickBe;

    private BoxCollider2D m_collider = null;

    private Transform m_trans;
    private Vector3 m_originSize;
    private Vector3 m_targetSize;
    private Vector3 m_curSize;

    private Vector3 m_originColliderSize;
    private Vector3 m_targetColliderSize;
    private Vector3 m_curColliderSize;
    private Vector3 m_targetColliderScale;

    private State m_state;

    private float m_timer;

    private enum State
    {
        Normal,
        Press,
        Up,
    }

    void Start()
    {
        if (m_clickBe == null)
        {
            m_clickBe = gameObject.GetComponent<ClickBehaviour>();
        }

        if (m_clickBe != null)
        {
            m_clickBe.OnPress += OnPress;
            m_clickBe.OnUp += OnUp;
        }
        
        m_trans = transform;

        // Example: scale (2, 2, 1) with m_targetScale (0.9, 0.9, 1) gives a target of (1.8, 1.8,
        // 1).
        m_targetSize = m_curSize = m_originSize = m_trans.localScale;
        m_targetSize.Scale(m_targetScale);

        m_collider = collider2D as BoxCollider2D;

        if (m_collider != null)
        {
            // A target of 0.9 gives a collider factor of about 1.11, which cancels the smaller
            // transform scale.
            m_targetColliderScale.x = 1 / m_targetScale.x;
            m_targetColliderScale.y = 1 / m_targetScale.y;
            m_targetColliderScale.z = 1 / m_targetScale.z;
            m_targetColliderSize = m_curColliderSize = m_originColliderSize = m_collider.size;
            m_targetColliderSize.Scale(m_targetColliderScale);
        }
    }

    void Update()
    {
        if (m_state == State.Press)
        {
            m_timer += Time.deltaTime;
            // At the end the state becomes Normal and the pressed size holds until OnUp.
            if (m_timer > m_totalTime)
            {
                m_timer = m_totalTime;
                m_state = State.Normal;
            }

            float ratio = Mathf.InverseLerp(0, m_totalTime, m_timer);
            applySpriteSize(ratio);
            applyColliderSize(ratio);
        }
        else if (m_state == State.Up)
        {
            // Counting down from the current m_timer means a release mid-press reverses from the
            // current size without a jump.
            m_timer -= Time.deltaTime;
            if (m_timer < 0.0f)
            {
                m_timer = 0.0f;
                m_state = State.Normal;
            }

            float ratio = Mathf.InverseLerp(0, m_totalTime, m_timer);
            applySpriteSize(ratio);
            applyColliderSize(ratio);
        }
    }

    private void applyColliderSize(float ratio)
    {
        if (m_collider == null)
        {
            return;
        }
        m_curColliderSize = Vector3.Lerp(m_originColliderSize, m_targetColliderSize, ratio);
        m_collider.size = m_curColliderSize;
    }

    private void applySpriteSize(float ratio)
    {
        m_curSize = Vector3.Lerp(m_originSize, m_targetSize, ratio);
        m_trans.localScale = m_curSize;
    }

    private void OnPress()
    {
        m_state = State.Press;
    }

    private void OnUp()
    {
        m_state = State.Up;
    }
}
