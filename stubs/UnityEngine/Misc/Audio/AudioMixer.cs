// Stand-in for the Unity engine: UnityEngine.Audio mixers, snapshots and groups (values and transitions recorded, no sound).
using System.Collections.Generic;
using System.Collections.Immutable;

namespace UnityEngine.Audio {
	public enum AudioMixerUpdateMode { Normal = 0, UnscaledTime = 1 }

	public class AudioMixer : Object {
		// Every snapshot transition asked of any mixer, in order, for tests to read.
		public static readonly List<(AudioMixerSnapshot snapshot, float timeToReach)> Transitions = new List<(AudioMixerSnapshot, float)>();
		static AudioMixer() { Engine.WorldReset += () => Transitions.Clear(); }

		ImmutableDictionary<string, float> m_Floats = ImmutableDictionary<string, float>.Empty;
		ImmutableDictionary<string, AudioMixerSnapshot> m_Snapshots = ImmutableDictionary<string, AudioMixerSnapshot>.Empty;

		public AudioMixerUpdateMode updateMode { get; set; }

		public AudioMixerSnapshot FindSnapshot(string name) {
			if (!m_Snapshots.TryGetValue(name, out AudioMixerSnapshot s)) {
				s = new AudioMixerSnapshot(this) { name = name };
				m_Snapshots = m_Snapshots.SetItem(name, s);
			}
			return s;
		}
		public bool SetFloat(string name, float value) { m_Floats = m_Floats.SetItem(name, value); return true; }
		public bool GetFloat(string name, out float value) { return m_Floats.TryGetValue(name, out value); }
		public bool ClearFloat(string name) { bool had = m_Floats.ContainsKey(name); m_Floats = m_Floats.Remove(name); return had; }

		// The snapshot with the largest weight wins.
		public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach) {
			int best = -1;
			for (int i = 0; i < snapshots.Length; i++) if (best < 0 || weights[i] > weights[best]) best = i;
			if (best >= 0) snapshots[best].TransitionTo(timeToReach);
		}
	}

	public class AudioMixerSnapshot : Object {
		AudioMixerSnapshot() { }
		internal AudioMixerSnapshot(AudioMixer mixer) { audioMixer = mixer; }
		public AudioMixer audioMixer { get; private set; }
		public void TransitionTo(float timeToReach) { AudioMixer.Transitions.Add((this, timeToReach)); }
	}

	public class AudioMixerGroup : Object {
		AudioMixer m_Mixer;
		// A blank placeholder group gets a blank mixer named after it.
		public AudioMixer audioMixer { get { return m_Mixer ?? (m_Mixer = new AudioMixer { name = name }); } set { m_Mixer = value; } }
	}
}
