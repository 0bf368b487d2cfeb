// Stand-in for the Unity engine: ParticleSystem (timings and play state only, no particles).
namespace UnityEngine {
	public class ParticleSystem : Component {
		public float duration { get; set; } = 5f;
		public float startDelay { get; set; }
		public float startLifetime { get; set; } = 5f;
		public bool isPlaying { get; private set; }

		public void Play() { Play(true); }
		public void Play(bool withChildren) { ForTree(withChildren, p => p.isPlaying = true); }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { ForTree(withChildren, p => p.isPlaying = false); }
		/// <summary>
		/// Clear does nothing here. In Unity it removes every live particle.
		/// </summary>
		public void Clear() { }
		public void Clear(bool withChildren) { }

		void ForTree(bool withChildren, System.Action<ParticleSystem> act) {
			if (!withChildren || gameObject == null) { act(this); return; }
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) act(p);
		}
	}
}
