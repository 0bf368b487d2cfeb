// Stand-in for the Unity engine: the one static world (objects, frame loop, deferred destroys, scene loads).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	// The host's handle on the engine stand-in.
	public static class Engine {
		public const float FrameStep = 1f / 30f;
		// Raised once a frame after Updates and coroutines (tween and timing stand-ins run here).
		public static event Action FrameUpdate;
		// Raised when a fresh world starts, so stand-ins clear their static state.
		public static event Action WorldReset;
		// Builds the named scene's root objects; false when the scene is unknown.
		public static Func<string, bool> SceneBuilder;
		// Builds a prefab (an asset GameObject) by name; null when the table has none.
		public static Func<string, GameObject> PrefabBuilder;
		// The data/ folder: Resources and AssetBundles are read from it.
		public static string DataPath = "data";

		public static void Step() { World.Step(() => FrameUpdate?.Invoke()); }
		public static void Reset() {
			World.Reset();
			WorldReset?.Invoke();
		}
		public static string PendingScene { get { return World.s_PendingScene; } }
		// Grows whenever an object is made or destroyed, a coroutine starts or ends, or a scene loads.
		public static long ChangeCount { get { return World.s_Changes; } }
		// Builds an asset (prefab) GameObject: objects made inside the call stay out of the world.
		public static GameObject MakeAsset(Func<GameObject> build) {
			World.AssetScope++;
			try { return build(); } finally { World.AssetScope--; }
		}
	}

	internal static class World {
		internal static int AssetScope;
		internal static bool FillNew;
		static readonly List<GameObject> s_Roots = new List<GameObject>();
		static readonly List<Component> s_Tracked = new List<Component>();
		static readonly HashSet<Component> s_TrackedSet = new HashSet<Component>();
		static readonly List<(Object obj, float at)> s_Destroys = new List<(Object, float)>();
		static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
		internal static string s_PendingScene;
		internal static string s_ActiveScene = "";
		internal static int s_SceneIndex;
		internal static long s_Changes;

		internal class PendingInvoke { public MonoBehaviour target; public string method; public float at; public float repeat; }

		internal static void Reset() {
			foreach (GameObject g in s_Roots.ToList()) foreach (GameObject t in g.Tree()) { t.m_Destroyed = true; foreach (Component c in t.m_Components) c.m_Destroyed = true; }
			s_Roots.Clear(); s_Tracked.Clear(); s_TrackedSet.Clear(); s_Destroys.Clear(); s_Invokes.Clear();
			s_PendingScene = null; s_ActiveScene = ""; s_SceneIndex = 0; AssetScope = 0; FillNew = false;
			Time.ResetClock();
			PlayerPrefs.Reload();
			SceneManager.ClearEvents();
		}

		internal static void Register(GameObject g) {
			if (g.m_IsAsset || g.transform.m_Parent != null) return;
			s_Changes++;
			if (!s_Roots.Contains(g)) s_Roots.Add(g);
		}
		internal static void Unregister(GameObject g) { s_Roots.Remove(g); }
		internal static IEnumerable<GameObject> Roots() { return s_Roots.Where(r => !r.m_Destroyed).ToList(); }

		internal static void Track(Component c) { if (s_TrackedSet.Add(c)) s_Tracked.Add(c); }

		internal static IEnumerable<Object> FindObjects(Type type) {
			if (type == typeof(GameObject)) return Roots().SelectMany(r => r.Tree()).Where(g => g.activeInHierarchy).Cast<Object>().ToList();
			return Roots().SelectMany(r => r.Tree()).Where(g => g.activeInHierarchy)
				.SelectMany(g => g.Live()).Where(type.IsInstanceOfType).Cast<Object>().ToList();
		}

		internal static RectTransform SwapToRect(GameObject go) {
			var old = go.transform;
			var rt = new RectTransform();
			rt.m_GameObject = go;
			rt.localPosition = old.localPosition; rt.localRotation = old.localRotation; rt.localScale = old.localScale;
			rt.m_Parent = old.m_Parent;
			if (old.m_Parent != null) { int i = old.m_Parent.m_Children.IndexOf(old); old.m_Parent.m_Children[i] = rt; }
			foreach (Transform c in old.m_Children) { c.m_Parent = rt; rt.m_Children.Add(c); }
			int idx = go.m_Components.IndexOf(old);
			go.m_Components[idx] = rt;
			go.ReplaceTransform(rt);
			return rt;
		}

		internal static void ScheduleDestroy(Object obj, float delay) {
			s_Destroys.Add((obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj) {
			if (!Object.Alive(obj)) return;
			s_Changes++;
			if (obj is GameObject go) {
				if (go.activeInHierarchy) go.DeactivateTree();
				foreach (GameObject g in go.Tree().ToList()) {
					foreach (Component c in g.m_Components.ToList()) {
						if (c.m_Awoken) LifecycleCaller.Call(c, "OnDestroy");
						if (c is MonoBehaviour mb) mb.StopAllCoroutines();
						c.m_Destroyed = true;
					}
					g.m_Destroyed = true;
				}
				if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
				s_Roots.Remove(go);
			} else if (obj is Transform t) {
				DestroyNow(t.gameObject);
			} else if (obj is Component c) {
				c.DoDisable();
				if (c.m_Awoken) LifecycleCaller.Call(c, "OnDestroy");
				if (c is MonoBehaviour mb) mb.StopAllCoroutines();
				c.m_Destroyed = true;
				c.m_GameObject?.m_Components.Remove(c);
			} else {
				obj.m_Destroyed = true;
			}
		}

		internal static void AddInvoke(PendingInvoke p) { s_Invokes.Add(p); }
		internal static void CancelInvokes(MonoBehaviour mb, string method) { s_Invokes.RemoveAll(p => p.target == mb && (method == null || p.method == method)); }
		internal static bool IsInvoking(MonoBehaviour mb, string method) { return s_Invokes.Any(p => p.target == mb && (method == null || p.method == method)); }

		internal static void LoadScene(string name) { s_PendingScene = name; }

		static IEnumerable<Component> LiveTracked() {
			s_Tracked.RemoveAll(c => { bool dead = c.m_Destroyed; if (dead) s_TrackedSet.Remove(c); return dead; });
			return s_Tracked.ToList();
		}

		static bool Runs(Component c) { return !c.m_Destroyed && c.m_EnabledCalled && c.gameObject != null && c.gameObject.activeInHierarchy; }

		internal static void Step(Action frameUpdate) {
			Time.Advance();
			foreach (Component c in LiveTracked()) {
				if (!c.m_Started && Runs(c) && c is MonoBehaviour) { c.m_Started = true; LifecycleCaller.Call(c, "Start"); }
			}
			// This loop calls no FixedUpdate, so scripts get only Update, LateUpdate and
			// OnPreRender from it, unlike Unity's player loop.
			foreach (Component c in LiveTracked()) if (c.m_Started && Runs(c)) LifecycleCaller.Call(c, "Update");
			foreach (PendingInvoke p in s_Invokes.Where(p => p.at <= Time.time).ToList()) {
				if (p.repeat > 0f) p.at += p.repeat; else s_Invokes.Remove(p);
				if (Object.Alive(p.target) && p.target.isActiveAndEnabled) LifecycleCaller.Call(p.target, p.method);
				else if (!Object.Alive(p.target)) s_Invokes.Remove(p);
			}
			foreach (Component c in LiveTracked()) if (c is MonoBehaviour mb && mb.m_Coroutines.Count > 0) foreach (Coroutine co in mb.m_Coroutines.ToList()) co.Tick(false);
			frameUpdate();
			foreach (Component c in LiveTracked()) if (c.m_Started && Runs(c)) LifecycleCaller.Call(c, "LateUpdate");
			// Each enabled camera renders: the scripts on its object hear OnPreRender first.
			foreach (Component c in LiveTracked()) if (c is Camera cam && cam.enabled && Runs(c)) foreach (Component k in cam.gameObject.Live().ToList()) if (k.m_Started && Runs(k)) LifecycleCaller.Call(k, "OnPreRender");
			foreach (Component c in LiveTracked()) if (c is MonoBehaviour mb && mb.m_Coroutines.Count > 0) foreach (Coroutine co in mb.m_Coroutines.ToList()) co.Tick(true);
			foreach (var d in s_Destroys.Where(d => d.at <= Time.time).ToList()) { s_Destroys.Remove(d); DestroyNow(d.obj); }
			if (s_PendingScene != null) {
				string scene = s_PendingScene;
				s_Changes++;
				s_PendingScene = null;
				foreach (GameObject r in Roots()) if (!r.m_DontDestroy) DestroyNow(r);
				s_ActiveScene = scene;
				s_SceneIndex++;
				Debug.Log("[Engine] Loading scene " + scene);
				// When the scene is unknown, the old roots are already destroyed and sceneLoaded
				// still fires. Unity instead logs an error and keeps the current scene.
				bool built = Engine.SceneBuilder != null && Engine.SceneBuilder(scene);
				if (!built) Debug.LogWarning("[Engine] Scene '" + scene + "' has nothing in the scene table.");
				SceneManager.RaiseLoaded(scene);
			}
		}

		internal static bool HasPendingWork() { return s_PendingScene != null || s_Destroys.Count > 0; }
	}
}
