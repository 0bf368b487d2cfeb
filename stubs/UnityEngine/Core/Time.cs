// Stand-in for the Unity engine: Time (simulated; each frame advances a fixed step, nothing sleeps).
namespace UnityEngine {
	public static class Time {
		static float s_Scale = 1f;
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
		/// <summary>
		/// This stub returns the simulated unscaled clock, not wall-clock time as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeSinceLevelLoad { get { return time - s_LevelLoad; } }
		public static int frameCount { get; private set; }
		public static float timeScale { get { return s_Scale; } set { s_Scale = value < 0f ? 0f : value; } }
		static float s_LevelLoad;

		internal static void Advance() {
			frameCount++;
			unscaledDeltaTime = Engine.FrameStep;
			deltaTime = Engine.FrameStep * s_Scale;
			unscaledTime += unscaledDeltaTime;
			time += deltaTime;
		}
		internal static void MarkLevelLoad() { s_LevelLoad = time; }
		internal static void ResetClock() {
			time = unscaledTime = deltaTime = unscaledDeltaTime = 0f;
			frameCount = 0; s_Scale = 1f; s_LevelLoad = 0f;
		}
	}
}
