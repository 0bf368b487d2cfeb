using UnityEngine;

namespace Core {
	/// <summary>
	/// Frame-time statistics since the last reset: m_High is the shortest frame time (highest
	/// FPS), m_Low the longest (lowest FPS), plus time spent above 5/10/15/30 FPS.
	/// </summary>
	public class DebugFPSCounter : MonoBehaviour {
		protected float m_High = 0.1f;
		protected float m_Low = 0.01f;
		protected float m_TimeSinceStart;
		protected float m_TimeSpentAbove5FPS;
		protected float m_TimeSpentAbove10FPS;
		protected float m_TimeSpentAbove15FPS;
		protected float m_TimeSpentAbove30FPS;

		protected virtual void Update() {
			float dt = Time.unscaledDeltaTime;
			if (dt <= 0f) {
				return;
			}
			m_High = Mathf.Min(m_High, dt);
			m_Low = Mathf.Max(m_Low, dt);
			m_TimeSinceStart += dt;
			if (dt <= 1f / 5f) m_TimeSpentAbove5FPS += dt;
			if (dt <= 1f / 10f) m_TimeSpentAbove10FPS += dt;
			if (dt <= 1f / 15f) m_TimeSpentAbove15FPS += dt;
			if (dt <= 1f / 30f) m_TimeSpentAbove30FPS += dt;
		}
	}
}
