// Stand-in for the Unity engine: Gizmos, GL and Profiler (nothing is drawn or sampled).
namespace UnityEngine {
	public static class Gizmos {
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	public static class GL {
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth) { }
	}

	public static class Profiler {
		public static int maxNumberOfSamplesPerFrame { get; set; }
		public static void BeginSample(string name) { }
		public static void EndSample() { }
	}
}
