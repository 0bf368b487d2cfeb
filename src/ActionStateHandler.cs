using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps timers for the animation states a character is in (for the action history dev view) and
/// whether its state sounds play.
/// </summary>
public class ActionStateHandler : MonoBehaviour
{
	public class StateEventTimer
	{
		public int m_NameHash;
		public string m_Name;
		public float m_Time;
		public float m_AnimationTime;
		public float m_AnimationLength;
	}

	readonly List<StateEventTimer> m_Timers = new List<StateEventTimer>();
	bool m_SoundsEnabled = true;

	public bool soundsEnabled { get { return m_SoundsEnabled; } }

	public void SetSoundsEnabled(bool enabled) { m_SoundsEnabled = enabled; }

	public List<StateEventTimer> GetActiveTimers() { return m_Timers; }

	public void EnterState(string name, float animationLength)
	{
		ExitState(name);
		m_Timers.Add(new StateEventTimer { m_Name = name, m_NameHash = Animator.StringToHash(name), m_AnimationLength = animationLength });
	}

	public void ExitState(string name)
	{
		m_Timers.RemoveAll(t => t.m_Name == name);
	}

	void Update()
	{
		foreach (StateEventTimer t in m_Timers)
		{
			t.m_Time += Time.deltaTime;
			t.m_AnimationTime = t.m_AnimationLength > 0f ? t.m_Time % t.m_AnimationLength : t.m_Time;
		}
	}
}
