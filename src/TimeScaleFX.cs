/*
 * Temporarily changes game time scale through Core.TimeScaleManager. Start opens a time event at
 * scale 1, and each Update after m_Delay sets its scale from the curve. CleanUp ends the event and
 * disables the component once m_Delay plus m_Duration has passed, or when the object is destroyed.
 */
using UnityEngine;
using Core;

public class TimeScaleFX : MonoBehaviour
{
	public float m_Delay = 0;
	public AnimationCurve m_TimeScaleCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
	public float m_TimeScale = 1.0f;
	public float m_Duration = 1.0f;
	private float m_Timer = 0;
	private int m_TimeEventHandle = Core.TimeScaleManager.INVALID_HANDLE;
	public bool m_affectAudio = false;

	public static void SpawnTimeScaleFX(float timeScale, float duration, bool affectAudio = false)
	{
		TimeScaleFX fx = new GameObject(string.Format("TimeScaleFX({0:0.0#} for {1:0.0#})", timeScale, duration)).AddComponent<TimeScaleFX>();
		fx.m_TimeScale = timeScale;
		fx.m_Duration = duration;
		fx.m_affectAudio = affectAudio;
		// Destroy is timed to duration alone, without m_Delay, which stays 0 for spawned
		// instances.
		Destroy(fx.gameObject, duration);
	}
	private void Start()
	{
		m_TimeEventHandle = Core.TimeScaleManager.StartTimeEvent(1.0f, m_affectAudio);
	}

	private void OnDestroy()
	{
		CleanUp();
	}

	private void Update()
	{
		m_Timer += Time.deltaTime;

		if (m_Timer > m_Delay)
		{
			// Blends from 1 toward m_TimeScale by the curve value: a target of 0.2 at curve value
			// 0.5 gives 0.6. The 0.05 floor keeps the scale from reaching zero.
			float f = Mathf.Lerp(1.0f, m_TimeScale, CalculateLerpDelta());
			f = Mathf.Max(f, 0.05f);
			Core.TimeScaleManager.UpdateTimeEvent(m_TimeEventHandle, f, m_affectAudio);
		}
		if (m_Timer > m_Delay + m_Duration)
		{
			CleanUp();
		}
	}
	private float CalculateLerpDelta()
	{
		return Mathf.Clamp01(m_TimeScaleCurve.Evaluate((m_Timer - m_Delay) / m_Duration));
	}
	private void CleanUp()
	{
		if (Core.TimeScaleManager.Get() != null)
		{
			Core.TimeScaleManager.EndTimeEvent(m_TimeEventHandle);
		}
		this.enabled = false;  // Avoid any more processing
	} 
}
