// Stand-in for the Unity engine: SystemInfo and QualitySettings (a plain desktop with no real GPU).
namespace UnityEngine {
	public static class SystemInfo {
		const string Model = "Desktop PC", Id = "00000000000000000000000000000000";
		static SystemInfo() { Engine.WorldReset += () => { deviceModel = Model; deviceUniqueIdentifier = Id; }; }
		// Settable (not Unity) so a test can play another device.
		public static string deviceModel { get; set; } = Model;
		public static string deviceUniqueIdentifier { get; set; } = Id;
		/// <summary>
		/// These values are fixed here. Unity reports the real name, system, memory, processors and
		/// graphics device of the running machine.
		/// </summary>
		public static string deviceName { get { return "desktop"; } }
		public static string operatingSystem { get { return "Linux"; } }
		public static int systemMemorySize { get { return 8192; } }
		public static int processorCount { get { return 4; } }
		public static string graphicsDeviceName { get { return "Null Device"; } }
		public static int graphicsMemorySize { get { return 1024; } }
		public static int graphicsShaderLevel { get { return 30; } }
	}

	public static class QualitySettings {
		static QualitySettings() { Engine.WorldReset += () => { s_Level = 0; antiAliasing = 0; vSyncCount = 1; }; }
		static int s_Level;
		public static string[] names { get { return new[] { "Low", "High" }; } }
		public static int GetQualityLevel() { return s_Level; }
		public static void SetQualityLevel(int index) { s_Level = index; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = index; }
		public static int antiAliasing { get; set; }
		public static int vSyncCount { get; set; } = 1;
	}
}
