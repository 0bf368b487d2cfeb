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
			RestoreStatics();
			Server?.Dispose();
			Server = new GameServer.Server(serverDir ?? Path.Combine(userDir, "server"), Engine.DataPath);
			Server.Start();
			// The endpoints URL the code names is pointed at the server stand-in by its setting.
			EndpointManager.endpointsUrl = Server.EndpointsUrl;
			// So is the dev assets host the battle tester asks for its server list.
			WWW.Redirects["https://dev-assets.example/"] = Server.Url;
			Placeholders.ArraySizes.Clear();
			foreach (var a in Tables.ArraySizes) Placeholders.ArraySizes[a.Key] = a.Value;
			Placeholders.SubScreens.UnionWith(Tables.SubScreens);
			Placeholders.LeftUnset.UnionWith(Tables.LeftUnset);
			foreach (var p in Tables.InPanel) Placeholders.InPanel[p.Key] = p.Value;
			foreach (var e in Tables.Events) Placeholders.Events[e.Key] = e.Value;
			foreach (var e in Tables.FieldPrefabs) Placeholders.FieldPrefabs[e.Key] = e.Value;
			Placeholders.Roots.UnionWith(Tables.Roots);
			foreach (var b in Tables.Buttons) Placeholders.Buttons[b.Key] = b.Value;
			foreach (var p in Tables.Parts) {
				Entry part = p.Value;
				Placeholders.Parts[p.Key] = go => { if (go.GetComponent(part.Components[0]) == null) AddComponents(go, part, "part " + p.Key); };
			}
			Engine.SceneBuilder = BuildScene;
			Engine.PrefabBuilder = BuildPrefab;
			// The game's own statics start over as a new process would have them, then as its
			// RestartGame clears them.
			StartSceneManager.RestartGame();
			foreach (Type t in typeof(StartSceneManager).Assembly.GetTypes())
				if (t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(SingletonWithoutMonoBehaviour<>))
					t.BaseType.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
			RunUntilIdle();
		}

		static List<(FieldInfo field, object value)> s_Statics;

		// The first start records the game's static fields as its types initialize them (with those of
		// the closed generic bases its types derive from, e.g. a table's GSStaticData<T>); each later
		// start puts them back (collections copied afresh), as a second start of the host would have them.
		static void RestoreStatics() {
			if (s_Statics != null) {
				foreach (var s in s_Statics) s.field.SetValue(null, Copy(s.value));
				return;
			}
			s_Statics = new List<(FieldInfo, object)>();
			Type[] types = typeof(StartSceneManager).Assembly.GetTypes();
			foreach (Type t in types.Concat(types.Select(x => x.BaseType).Where(b => b != null && b.IsConstructedGenericType && b.Assembly == typeof(StartSceneManager).Assembly)).Distinct()) {
				if (t.ContainsGenericParameters) continue;
				FieldInfo[] fields = t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(f => !f.IsLiteral && !f.IsInitOnly).ToArray();
				if (fields.Length == 0) continue;
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				foreach (FieldInfo f in fields) s_Statics.Add((f, Copy(f.GetValue(null))));
			}
		}

		static object Copy(object v) {
			if (v is Array a) return a.Clone();
			if (v == null || !v.GetType().IsGenericType || v.GetType().GetConstructor(Type.EmptyTypes) == null) return v;
			if (v is System.Collections.IDictionary d) {
				var copy = (System.Collections.IDictionary)Activator.CreateInstance(v.GetType());
				foreach (System.Collections.DictionaryEntry e in d) copy[e.Key] = e.Value;
				return copy;
			}
			if (v is System.Collections.IList l) {
				var copy = (System.Collections.IList)Activator.CreateInstance(v.GetType());
				foreach (object e in l) copy.Add(e);
				return copy;
			}
			MethodInfo add = v.GetType().GetMethod("Add");
			if (!(v is System.Collections.IEnumerable items) || add == null || add.GetParameters().Length != 1) return v;
			object set = Activator.CreateInstance(v.GetType());
			foreach (object e in items) add.Invoke(set, new[] { e });
			return set;
		}

		static bool BuildScene(string name) {
			ScenesLoaded.Add(name);
			if (!Tables.Scenes.TryGetValue(name, out Entry[] entries)) return false;
			var built = new Dictionary<string, GameObject>();
			foreach (Entry e in entries) {
				var go = new GameObject(e.Name);
				go.SetActive(false);
				if (!AddComponents(go, e, "scene " + name)) continue;
				built[e.Name] = go;
				go.SetActive(e.Active);
			}
			foreach (Entry e in entries)
				if (e.ShowsRoot != null) built[e.Name].GetComponent<Button>().onClick.AddPersistentListener(Shown(built, e.ShowsRoot), "SetActive", true);
			return true;
		}

		// The root named, or the object at a path under it ("ROOT/PATH").
		static GameObject Shown(Dictionary<string, GameObject> built, string root) {
			string[] path = root.Split(new[] { '/' }, 2);
			return path.Length == 1 ? built[path[0]] : built[path[0]].transform.Find(path[1]).gameObject;
		}

		internal static GameObject BuildPrefab(string name) {
			if (!Tables.Rebuilt.Contains(name) && s_Prefabs.TryGetValue(name, out GameObject cached) && cached) return cached;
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
				foreach (var v in e.Values) t.GetField(v.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.SetValue(c, v.Value(go));
				Placeholders.Fill(c);
				foreach (var w in e.Wiring) Wire(c, w.Key, w.Value, where);
				any = true;
			}
			foreach (Entry child in e.Children) {
				var cg = new GameObject(child.Name);
				cg.SetActive(false);
				cg.transform.SetParent(go.transform, false);
				AddComponents(cg, child, where);
				cg.SetActive(child.Active);
			}
			return any;
		}

		// An inspector wiring: the event of the object in a field of the component (or in a field of
		// that field's object: "field.inner") calls a method of it.
		static void Wire(Component c, string fieldEvent, string method, string where) {
			string[] parts = fieldEvent.Split('.');
			FieldInfo field = c.GetType().GetField(parts[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (field == null) return;	// another component of the entry holds it
			object holder = field.GetValue(c);
			FieldInfo inner = parts.Length > 1 ? holder?.GetType().GetField(parts[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
			if (inner != null) { holder = inner.GetValue(holder); parts = new[] { parts[0] }; }
			object ev = holder?.GetType().GetProperty(parts.Length > 1 ? parts[1] : "onClick")?.GetValue(holder);
			if (ev is UnityEngine.Events.UnityEventBase unityEvent) unityEvent.AddPersistentListener(c, method);
			else Debug.LogWarning("[Host] " + where + ": no event " + fieldEvent + " on " + c.GetType().Name);
		}

		public static void RunFrames(int frames) { for (int i = 0; i < frames; i++) Engine.Step(); }
		public static void Wait(float seconds) { RunFrames(Mathf.CeilToInt(seconds / Engine.FrameStep)); }

		// Runs frames until nothing has changed for IdleSeconds (no scene load, no object made or destroyed,
		// no coroutine started or ended), at most MaxRunSeconds of simulated time; a battle that plays
		// itself (auto battle on, the battle started and not over) is ready for the player's hand at
		// once, and plays on while the player waits.
		public static void RunUntilIdle() {
			int quiet = 0, frames = 0;
			int idleFrames = Mathf.CeilToInt(IdleSeconds / Engine.FrameStep), maxFrames = Mathf.CeilToInt(MaxRunSeconds / Engine.FrameStep);
			long last = Engine.ChangeCount;
			while (frames++ < maxFrames && quiet < idleFrames && !BattlePlaysItself()) {
				Engine.Step();
				long now = Engine.ChangeCount;
				if (now == last && Engine.PendingScene == null) quiet++; else quiet = 0;
				last = now;
			}
		}

		static bool BattlePlaysItself() {
			BattleManager.BattleState state = BattleManager.GetCurrentState();
			return BattleManager.Instance() != null && state != BattleManager.BattleState.INIT && state != BattleManager.BattleState.BATTLE_OVER && menu_BattleOptions.IsAutoBattle();
		}

		public static string ActiveScene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

		public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

		// Calls a public handler on the first active component of a type, as a wired button would;
		// PATH/Type.Method aims at the component on the object at that path.
		public static string Tap(string target, params string[] args) {
			int slash = target.LastIndexOf('/');
			string path = slash < 0 ? null : target.Substring(0, slash);
			target = target.Substring(slash + 1);
			int dot = target.LastIndexOf('.');
			if (dot < 0) return "tap: use Type.Method";
			Type t = FindType(target.Substring(0, dot));
			if (t == null) return "tap: no type " + target.Substring(0, dot) + " in the build";
			Component comp;
			if (path != null) {
				GameObject go = FindPath(path);
				if (go == null || !go.activeInHierarchy) return "tap: no active object at " + path;
				comp = go.GetComponents(t).FirstOrDefault();
				if (comp == null) return "tap: no " + t.Name + " at " + path;
			} else comp = UnityEngine.Object.FindObjectOfType(t) as Component;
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
			foreach (Selectable s in UnityEngine.Object.FindObjectsOfType<Selectable>()) {
				if (!s.isActiveAndEnabled) continue;
				string kind = s is Button ? "button" : s is Toggle ? "toggle" : s is InputField ? "input" : null;
				if (kind == null) continue;
				string state = s.IsInteractable() ? "" : " (not interactable)";
				if (s is Toggle tg) state = (tg.isOn ? " on" : " off") + state;
				sb.AppendLine("[" + kind + "] " + PathOf(s.transform) + state);
			}
			// What a finger presses though it isn't a Selectable: rows, and the battle's characters (click PATH).
			foreach (Core.UI.ButtonBehaviour b in UnityEngine.Object.FindObjectsOfType<Core.UI.ButtonBehaviour>())
				if (b.isActiveAndEnabled && b.GetComponents<Selectable>().Length == 0) sb.AppendLine("[button] " + PathOf(b.transform) + (b.interactable ? "" : " (not interactable)"));
			foreach (BattleCharacter c in UnityEngine.Object.FindObjectsOfType<BattleCharacter>())
				if (c.isActiveAndEnabled && !c.isDead) sb.AppendLine("[character] " + PathOf(c.transform) + " hp " + Mathf.RoundToInt(c.character.hp) + "/" + Mathf.RoundToInt(c.character.maxHP));
			return sb.ToString();
		}

		// An object's path from its root; a sibling that shares its name with earlier siblings gets [k].
		public static string PathOf(Transform t) {
			var parts = new List<string>();
			for (; t != null; t = t.parent) {
				IEnumerable<Transform> siblings = t.parent != null ? t.parent.Cast<Transform>() : Roots().Select(g => g.transform);
				int k = siblings.TakeWhile(x => x != t).Count(x => x.name == t.name);
				parts.Insert(0, k == 0 ? t.name : t.name + "[" + k + "]");
			}
			return string.Join("/", parts);
		}

		static IEnumerable<GameObject> Roots() { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects(); }

		// The object at a path as PathOf writes it, active or not; null when there is none.
		public static GameObject FindPath(string path) {
			IEnumerable<Transform> level = Roots().Select(g => g.transform);
			Transform found = null;
			foreach (string part in path.Split('/')) {
				string name = part;
				int k = 0, open = part.LastIndexOf('[');
				if (open > 0 && part.EndsWith("]") && int.TryParse(part.Substring(open + 1, part.Length - open - 2), out k)) name = part.Substring(0, open);
				found = level.Where(x => x.name == name).Skip(k).FirstOrDefault();
				if (found == null) return null;
				level = found.Cast<Transform>();
			}
			return found != null ? found.gameObject : null;
		}

		static string Refused(string verb, string path, GameObject go, Selectable s) {
			if (go == null) return verb + ": no object at " + path;
			if (!go.activeInHierarchy) return verb + ": " + path + " is inactive";
			if (s != null && (!s.isActiveAndEnabled || !s.IsInteractable())) return verb + ": " + path + " is not interactable";
			return null;
		}

		// A finger's press on the object at a path: pointer down, up and click go to its components,
		// as the event system sends them (a Button or Toggle answers the click).
		public static string Press(string path) {
			GameObject go = FindPath(path);
			string refused = Refused("press", path, go, go?.GetComponent<Selectable>());
			if (refused != null) return refused;
			SendPointer(go);
			return null;
		}

		// As the event system does, an exception in a handler is logged and the press goes on.
		static void SendPointer(GameObject go) {
			var data = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { button = UnityEngine.EventSystems.PointerEventData.InputButton.Left, pointerPress = go };
			foreach (var h in go.GetComponents<UnityEngine.EventSystems.IPointerDownHandler>()) Safely(() => h.OnPointerDown(data));
			foreach (var h in go.GetComponents<UnityEngine.EventSystems.IPointerUpHandler>()) Safely(() => h.OnPointerUp(data));
			foreach (var h in go.GetComponents<UnityEngine.EventSystems.IPointerClickHandler>()) if (go.activeInHierarchy) Safely(() => h.OnPointerClick(data));
		}

		static void Safely(Action a) {
			try { a(); } catch (Exception e) { Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); }
		}

		// Typing into the InputField at a path: its text is replaced, then the edit ends
		// (onValueChanged, then onEndEdit).
		public static string TypeInto(string path, string text) {
			GameObject go = FindPath(path);
			InputField field = go?.GetComponent<InputField>();
			string refused = Refused("type", path, go, field);
			if (refused != null) return refused;
			if (field == null) return "type: no input field at " + path;
			Safely(() => field.text = text);
			Safely(() => field.onEndEdit.Invoke(field.text));
			return null;
		}

		// A tap on the screen: the mouse button is down for a frame, then up. On an object, the
		// engine's mouse and pointer events also go to that object's components.
		public static string Click(string path) {
			GameObject go = path == null ? null : FindPath(path);
			string refused = path == null ? null : Refused("click", path, go, null);
			if (refused != null) return refused;
			Input.Click(new Vector2(Screen.width / 2f, Screen.height / 2f));
			if (go == null) return null;
			foreach (Component c in go.GetComponents<Component>()) LifecycleCaller.Call(c, "OnMouseDown");
			foreach (Component c in go.GetComponents<Component>()) LifecycleCaller.Call(c, "OnMouseUp");
			foreach (Component c in go.GetComponents<Component>()) LifecycleCaller.Call(c, "OnMouseUpAsButton");
			if (go.activeInHierarchy) SendPointer(go);
			return null;
		}

		// Leaving the game: the engine pauses, then quits, each active component hearing of it.
		public static void Quit() {
			foreach (MonoBehaviour c in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()) LifecycleCaller.CallWithArg(c, "OnApplicationPause", true);
			foreach (MonoBehaviour c in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()) LifecycleCaller.Call(c, "OnApplicationQuit");
		}

		// One typed command; returns what it prints, or null after quit.
		public static string Execute(string line) {
			string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return "";
			string rest = words.Length > 1 ? line.Trim().Substring(words[0].Length).Trim() : null;
			switch (words[0]) {
				case "quit": Quit(); return null;
				case "press": return Then(rest == null ? "press: name a path" : InFrame(() => Press(rest)));
				case "click": return Then(InFrame(() => Click(rest)));
				case "type":
					if (words.Length < 2) return "type: use type PATH TEXT";
					return Then(InFrame(() => TypeInto(words[1], rest.Substring(words[1].Length).TrimStart())));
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
					return Then(InFrame(() => Tap(words[1], words.Skip(2).ToArray())));
				default: return "commands: tap [PATH/]Type.Method [args] | press PATH | type PATH TEXT | click [PATH] | show | wait SECONDS | scene NAME | quit";
			}
		}

		// The player's hand acts in a frame, after the Updates, as the event system does: what it destroys
		// or the scene it loads is gone at the end of that frame, before any further Update.
		static string InFrame(Func<string> act) {
			string result = null;
			Action once = null;
			once = () => { Engine.FrameUpdate -= once; result = act(); };
			Engine.FrameUpdate += once;
			Engine.Step();
			return result;
		}

		// Runs the game until it is idle after an action, then shows it (after the refusal, if any).
		static string Then(string err) {
			if (err == null) RunUntilIdle();
			return (err == null ? "" : err + "\n") + Show();
		}
	}
}
