using UnityEngine;

/// <summary>
/// While enabled and not paused, spins about the local point m_rotateCenter at m_speed degrees a
/// second.
/// </summary>
public class HeavyRotation : MonoBehaviour
{
    public Vector3 m_rotateCenter;
    public float m_speed = -720f;

    private bool m_pause;

    public void setPause(bool pause)
    {
        m_pause = pause;
    }

    void Update()
    {
        if (m_pause)
        {
            return;
        }
        Transform trans = transform;
        Vector3 euler = trans.localEulerAngles;
        // The pivot keeps its place: pos + R(a)c = pos' + R(a + d)c.
        Vector3 pivot = trans.localPosition + rotate(m_rotateCenter, euler.z);
        euler.z += m_speed * Time.deltaTime;
        trans.localEulerAngles = euler;
        trans.localPosition = pivot - rotate(m_rotateCenter, euler.z);
    }

    private static Vector3 rotate(Vector3 v, float degrees)
    {
        float r = degrees * Mathf.PI / 180f;
        float c = Mathf.Cos(r), s = Mathf.Sin(r);
        return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
    }
}
