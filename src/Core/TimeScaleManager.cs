using System.Collections.Generic;
using UnityEngine;

namespace Core
{
	/// <summary>
	/// Owns UnityEngine.Time.timeScale: base scale × the slowest running time event, or 0 while
	/// paused. Events flagged affectAudio also set the audio scale (music pitch follows it).
	/// </summary>
	public class TimeScaleManager
	{
		public const int INVALID_HANDLE = -1;

		class TimeEvent { public float scale; public bool affectAudio; }

		static TimeScaleManager s_Instance;

		readonly Dictionary<int, TimeEvent> m_Events = new Dictionary<int, TimeEvent>();
		int m_NextHandle = 0;
		float m_BaseTimeScale = 1f;
		int m_PauseCount = 0;

		public static TimeScaleManager Get()
		{
			if (s_Instance == null)
				s_Instance = new TimeScaleManager();
			return s_Instance;
		}

		/// <summary>Drops all events and pauses and restores normal speed (restart).</summary>
		public static void Reset()
		{
			s_Instance = null;
			Time.timeScale = 1f;
		}

		public bool IsPaused { get { return m_PauseCount > 0; } }

		public void Pause()
		{
			m_PauseCount++;
			Apply();
		}

		public void UnPause()
		{
			if (m_PauseCount > 0)
				m_PauseCount--;
			Apply();
		}

		public static float GetBaseTimeScale()
		{
			return Get().m_BaseTimeScale;
		}

		public static void SetBaseTimeScale(float scale)
		{
			Get().m_BaseTimeScale = Mathf.Max(0f, scale);
			Get().Apply();
		}

		public static int StartTimeEvent(float scale, bool affectAudio)
		{
			TimeScaleManager m = Get();
			int handle = m.m_NextHandle++;
			m.m_Events[handle] = new TimeEvent { scale = Mathf.Max(0f, scale), affectAudio = affectAudio };
			m.Apply();
			return handle;
		}

		public static void UpdateTimeEvent(int handle, float scale, bool affectAudio)
		{
			TimeScaleManager m = Get();
			TimeEvent e;
			if (!m.m_Events.TryGetValue(handle, out e))
				return;
			e.scale = Mathf.Max(0f, scale);
			e.affectAudio = affectAudio;
			m.Apply();
		}

		/// <summary>Ends an event; an unknown, invalid or already ended handle is ignored.</summary>
		public static void EndTimeEvent(int handle)
		{
			TimeScaleManager m = Get();
			if (m.m_Events.Remove(handle))
				m.Apply();
		}

		/// <summary>The game time scale without pauses: base × slowest event.</summary>
		public static float GetTimeScale()
		{
			TimeScaleManager m = Get();
			float s = 1f;
			foreach (TimeEvent e in m.m_Events.Values)
				s = Mathf.Min(s, e.scale);
			return m.m_BaseTimeScale * s;
		}

		/// <summary>The scale sound follows: base × slowest audio-affecting event (pauses ignored).</summary>
		public static float GetAudioTimeScale()
		{
			TimeScaleManager m = Get();
			float s = 1f;
			foreach (TimeEvent e in m.m_Events.Values)
				if (e.affectAudio)
					s = Mathf.Min(s, e.scale);
			return m.m_BaseTimeScale * s;
		}

		void Apply()
		{
			Time.timeScale = m_PauseCount > 0 ? 0f : GetTimeScale();
		}
	}
}
