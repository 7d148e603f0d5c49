/*
 * Shakes the object's local position and rotation by easing it between its starting pose and
 * offset targets for Times legs. Awake records the starting pose, picks the first target and
 * starts at once when AutoPlay is set. play restarts the shake around the current pose. Update
 * eases toward the target and, on arrival, counts a leg and picks the next one.
 */
using System;
using UnityEngine;

/// <summary>
/// 震动动画
/// </summary>
public class ShockTween : MonoBehaviour {

	public Vector3 MaxOnceRange;
	public Vector3 MinOnceRange;
	public Vector3 OnceRotate;
	public int Times = 1;
	public bool HasRotate;
	public float speed = 0.3f;
	public bool HasRandom = true;
	public bool AutoPlay = true;

	private bool m_playing;
	private int m_curTimes;
	private Vector3 TargetPos;
	private Vector3 OriginPos;
	private Vector3 TargetAngle;
	private Vector3 OriginAngle;
	private Transform m_transCache;
	
	private void Awake()
	{
		m_transCache = transform;
		OriginPos = m_transCache.localPosition;
		OriginAngle = m_transCache.localEulerAngles;
		applyTarget();

		if (AutoPlay)
		{
			m_playing = true;
		}
	}
    
	// Update is called once per frame
	private void Update () 
	{
		if (!m_playing) { return; }

		// Arrival is a match within 0.001 through Common.compareVector3; the pose is then snapped
		// exactly onto the target.
		if (Common.compareVector3(m_transCache.localPosition, TargetPos, 0.001f))
		{
			m_transCache.localPosition = TargetPos;
			m_transCache.localEulerAngles = TargetAngle;
			m_curTimes++;

            if (m_curTimes < Times)
            {
                applyTarget();
                // Legs alternate: after odd-numbered arrivals the target is the origin, after even
                // ones a new offset. With Times = 4 the object goes out, back, out, back and stops
                // at the origin; an odd Times ends on an offset.
                if (m_curTimes % 2 == 1)
                {
                    TargetPos = OriginPos;
                    TargetAngle = OriginAngle;
                }
            }
			else
			{
				m_playing = false;
			}
		}
		else
		{
			// Each frame covers the fraction speed of the remaining distance, so motion slows near
			// the target.
			m_transCache.localPosition = Vector3.Lerp(m_transCache.localPosition, TargetPos, speed);
			// Angles read back in 0..360, so each axis turns the short way round to its target.
			Vector3 angle = m_transCache.localEulerAngles;
			m_transCache.localEulerAngles = new Vector3(Mathf.LerpAngle(angle.x, TargetAngle.x, speed),
				Mathf.LerpAngle(angle.y, TargetAngle.y, speed), Mathf.LerpAngle(angle.z, TargetAngle.z, speed));
		}
	}

	private void applyTarget()
	{
		if (HasRandom)
		{
			// MinOnceRange is negated, so each axis spans -Min to +Max; Min.x = 0.1 and Max.x =
			// 0.3 give x in -0.1..0.3.
			TargetPos = OriginPos + new Vector3(UnityEngine.Random.Range(-MinOnceRange.x, MaxOnceRange.x),
												UnityEngine.Random.Range(-MinOnceRange.y, MaxOnceRange.y),
												UnityEngine.Random.Range(-MinOnceRange.z, MaxOnceRange.z));

			TargetAngle = OriginAngle + new Vector3(UnityEngine.Random.Range(-OnceRotate.x, OnceRotate.x),
													UnityEngine.Random.Range(-OnceRotate.y, OnceRotate.y),
													UnityEngine.Random.Range(-OnceRotate.z, OnceRotate.z));
		}
		else
		{
            TargetPos = OriginPos + new Vector3(MaxOnceRange.x, MaxOnceRange.y, MaxOnceRange.z);

			TargetAngle = OriginAngle + new Vector3(OnceRotate.x, OnceRotate.y, OnceRotate.z);
		}
	}

	[ContextMenu("Play")]
	public void play()
	{
		if (m_playing) { return; }

		// A call while playing is ignored; otherwise the shake is re-centred on the current pose.
		OriginPos = m_transCache.localPosition;
		OriginAngle = m_transCache.localEulerAngles;
		applyTarget();
		m_curTimes = 0;
		m_playing = true;
	}
}
