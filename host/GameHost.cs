// The start: does the engine's part. Builds scenes and prefabs from the tables, runs frames and
// answers the typed commands (tap, show, wait, scene, quit).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Host {
	public static class GameHost {
		public const float IdleSeconds = 5f;
		public const float MaxRunSeconds = 120f;
		static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
		static Assembly s_Game;
		// The game's server stand-in of the running world.
		public static GameServer.Server Server { get; private set; }
		// The scenes built since the world started, in order.
		public static readonly List<string> ScenesLoaded = new List<string>();

		public static string RepoRoot {
			get {
				for (string d = AppContext.BaseDirectory; d != null; d = Path.GetDirectoryName(d))
					if (Directory.Exists(Path.Combine(d, "data")) && Directory.Exists(Path.Combine(d, "src"))) return d;
				return Directory.GetCurrentDirectory();
			}
		}

		public static Type FindType(string name) {
			if (s_Game == null) s_Game = Assembly.Load("Game");
			return s_Game.GetType(name) ?? typeof(GameObject).Assembly.GetType(name)
				?? s_Game.GetTypes().Concat(typeof(GameObject).Assembly.GetTypes()).FirstOrDefault(t => t.Name == name);
		}

		// A fresh world: objects, scenes, PlayerPrefs folder and the tables hooked in; then the first scene.
		// serverDir: the server stand-in's user folder (default: userDir/server).
		public static void Boot(string userDir, string scene = "real_start_scene", string serverDir = null) {
			Engine.Reset();
			s_Prefabs.Clear();
			ScenesLoaded.Clear();
			Engine.DataPath = Path.Combine(RepoRoot, "data");
			Directory.CreateDirectory(userDir);
			Application.persistentDataPath = Path.GetFullPath(userDir);
			Server?.Dispose();
			Server = new GameServer.Server(serverDir ?? Path.Combine(userDir, "server"), Engine.DataPath);
			Server.Start();
			// The endpoints URL the code names is pointed at the server stand-in by its setting.
			EndpointManager.endpointsUrl = Server.EndpointsUrl;
			Engine.SceneBuilder = BuildScene;
			Engine.PrefabBuilder = BuildPrefab;
			// The game's own statics start over as its RestartGame clears them, and its plain
			// singletons as a new process would have them.
			StartSceneManager.RestartGame();
			foreach (Type t in typeof(StartSceneManager).Assembly.GetTypes())
				if (t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(SingletonWithoutMonoBehaviour<>))
					t.BaseType.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
			RunUntilIdle();
		}

		static bool BuildScene(string name) {
			ScenesLoaded.Add(name);
			if (!Tables.Scenes.TryGetValue(name, out Entry[] entries)) return false;
			foreach (Entry e in entries) {
				var go = new GameObject(e.Name);
				go.SetActive(false);
				if (!AddComponents(go, e, "scene " + name)) continue;
				go.SetActive(true);
			}
			return true;
		}

		static GameObject BuildPrefab(string name) {
			if (s_Prefabs.TryGetValue(name, out GameObject cached) && cached) return cached;
			if (!Tables.Prefabs.TryGetValue(name, out Entry e)) return null;
			GameObject go = Engine.MakeAsset(() => { var g = new GameObject(e.Name); AddComponents(g, e, "prefab " + name); return g; });
			s_Prefabs[name] = go;
			return go;
		}

		static bool AddComponents(GameObject go, Entry e, string where) {
			bool any = false;
			foreach (string typeName in e.Components) {
				Type t = FindType(typeName);
				if (t == null) { Debug.LogWarning("[Host] " + where + ": " + typeName + " is not in the build yet."); continue; }
				Component c = go.AddComponent(t);
				foreach (var p in e.Prefabs) {
					FieldInfo f = t.GetField(p.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
					GameObject prefab = BuildPrefab(p.Value);
					if (f == null || prefab == null) continue;
					f.SetValue(c, f.FieldType == typeof(GameObject) ? (object)prefab : prefab.GetComponent(f.FieldType));
				}
				Placeholders.Fill(c);
				any = true;
			}
			return any;
		}

		public static void RunFrames(int frames) { for (int i = 0; i < frames; i++) Engine.Step(); }
		public static void Wait(float seconds) { RunFrames(Mathf.CeilToInt(seconds / Engine.FrameStep)); }

		// Runs frames until nothing has changed for IdleSeconds (no scene load, no object made or destroyed,
		// no coroutine started or ended), at most MaxRunSeconds of simulated time.
		public static void RunUntilIdle() {
			int quiet = 0, frames = 0;
			int idleFrames = Mathf.CeilToInt(IdleSeconds / Engine.FrameStep), maxFrames = Mathf.CeilToInt(MaxRunSeconds / Engine.FrameStep);
			long last = Engine.ChangeCount;
			while (frames++ < maxFrames && quiet < idleFrames) {
				Engine.Step();
				long now = Engine.ChangeCount;
				if (now == last && Engine.PendingScene == null) quiet++; else quiet = 0;
				last = now;
			}
		}

		public static string ActiveScene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

		public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

		// Calls a public handler on the first active component of a type, as a wired button would.
		public static string Tap(string target, params string[] args) {
			int dot = target.LastIndexOf('.');
			if (dot < 0) return "tap: use Type.Method";
			Type t = FindType(target.Substring(0, dot));
			if (t == null) return "tap: no type " + target.Substring(0, dot) + " in the build";
			var comp = UnityEngine.Object.FindObjectOfType(t) as Component;
			if (comp == null) return "tap: no active " + t.Name;
			MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static)
				.FirstOrDefault(x => x.Name == target.Substring(dot + 1) && x.GetParameters().Count(p => !p.IsOptional) <= args.Length && x.GetParameters().Length >= args.Length);
			if (m == null) return "tap: no public " + target + " taking " + args.Length + " argument(s)";
			ParameterInfo[] ps = m.GetParameters();
			object[] values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
			try {
				object r = m.Invoke(m.IsStatic ? null : comp, values);
				if (r is IEnumerator e && comp is MonoBehaviour mb) mb.StartCoroutine(e);
			} catch (TargetInvocationException ex) {
				Debug.LogException(ex.InnerException ?? ex);
			}
			return null;
		}

		static object Convert(string s, Type t) {
			if (t == typeof(string)) return s;
			if (t.IsEnum) return Enum.Parse(t, s, true);
			if (t == typeof(bool)) return bool.Parse(s);
			return System.Convert.ChangeType(s, t, System.Globalization.CultureInfo.InvariantCulture);
		}

		// The active scene, the open menus and every active Text with its object path.
		public static string Show() {
			var sb = new StringBuilder();
			sb.AppendLine("scene: " + ActiveScene);
			Type menu = FindType("GameMenu");
			if (menu != null) {
				var open = UnityEngine.Object.FindObjectsOfType(menu).Select(o => o.name + " (" + o.GetType().Name + ")").ToList();
				sb.AppendLine("menus: " + (open.Count == 0 ? "(none)" : string.Join(", ", open)));
			}
			foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
				if (text.isActiveAndEnabled && !string.IsNullOrEmpty(text.text)) sb.AppendLine(PathOf(text.transform) + ": " + text.text.Replace("\n", "\\n"));
			return sb.ToString();
		}

		public static string PathOf(Transform t) {
			var parts = new List<string>();
			for (; t != null; t = t.parent) parts.Insert(0, t.name);
			return string.Join("/", parts);
		}

		// One typed command; returns what it prints, or null after quit.
		public static string Execute(string line) {
			string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return "";
			switch (words[0]) {
				case "quit": return null;
				case "show": return Show();
				case "wait":
					Wait(float.Parse(words.Length > 1 ? words[1] : "1", System.Globalization.CultureInfo.InvariantCulture));
					return Show();
				case "scene":
					if (words.Length < 2) return "scene: name a scene";
					UnityEngine.SceneManagement.SceneManager.LoadScene(words[1]);
					RunUntilIdle();
					return Show();
				case "tap":
					if (words.Length < 2) return "tap: use Type.Method [args]";
					string err = Tap(words[1], words.Skip(2).ToArray());
					RunUntilIdle();
					return (err == null ? "" : err + "\n") + Show();
				default: return "commands: tap Type.Method [args] | show | wait SECONDS | scene NAME | quit";
			}
		}
	}
}
