// Stand-in for the Unity engine: Application (a desktop player; paths the host sets).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public static class Application {
		/// <summary>
		/// Settable here and pointing into the temp folder, whereas Unity's is read-only and chosen
		/// by the platform.
		/// </summary>
		public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "game-userdata");
		public static string dataPath { get { return Path.GetFullPath(Engine.DataPath); } }
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
		public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "cache"); } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return false; } }
		public static bool isFocused { get { return true; } }
		public static string version { get; set; } = "1.0";
		public static string bundleIdentifier { get { return identifier; } }
		public static string identifier { get; set; } = "com.example.game";
		public static string productName { get; set; } = "Game";
		public static string companyName { get; set; } = "Company";
		public static string unityVersion { get { return "5.6.0f3"; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static readonly List<string> OpenedURLs = new List<string>();
		public static void OpenURL(string url) { OpenedURLs.Add(url); }
		public static bool QuitRequested { get; private set; }
		/// <summary>
		/// Only sets QuitRequested in this stub; Unity closes the player.
		/// </summary>
		public static void Quit() { QuitRequested = true; }
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		internal static void RaiseLog(string condition, LogType type) { logMessageReceived?.Invoke(condition, "", type); }
	}
}
