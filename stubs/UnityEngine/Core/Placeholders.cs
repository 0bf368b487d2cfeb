// Stand-in for the Unity engine: blank placeholders for the inspector references that the
// unwritten scenes and prefabs would have set, and the cloning that Instantiate does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Placeholders {
		public static int MaxDepth = 6;
		const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		[ThreadStatic] static List<Type> s_Path;
		// The host's inspector data, keyed "DeclaringType.field": how many entries an array holds;
		// sub-screens (a GameObject or component field whose object stands under its owner, inactive
		// until the code shows it); and fields whose object sits in a panel (the code reaches its
		// parent): the panel is the owner's GameObject field of that name (inactive until shown), or
		// for null a panel of its own.
		public static readonly Dictionary<string, int> ArraySizes = new Dictionary<string, int>();
		public static readonly HashSet<string> SubScreens = new HashSet<string>();
		public static readonly Dictionary<string, string> InPanel = new Dictionary<string, string>();
		// Fields the code fills itself (it loads the object when the field is null): left null.
		public static readonly HashSet<string> LeftUnset = new HashSet<string>();
		// The inspector's wiring of a field's object to a public method of the field's owner (keyed
		// "DeclaringType.field", wherever the owner is made): a button's click (an object with no
		// event of its own, e.g. a bare GameObject, is given a Button), or an animation sequence's
		// event (one more entry of its event list). "Method arg" passes a fixed argument; in
		// an array's, "Method {k}" passes each entry's position counted from k.
		public static readonly Dictionary<string, string> Events = new Dictionary<string, string>();
		// Buttons the inspector wired to handlers of a component whose code names no field for them
		// (keyed by the component's type name): a button under its object, named for the handler.
		public static readonly Dictionary<string, string[]> Buttons = new Dictionary<string, string[]>();
		// Fields whose object is a root of the scene of its own (a world-space canvas), not under its owner.
		public static readonly HashSet<string> Roots = new HashSet<string>();
		// Prefab fields that hold a prefab of the host's table (keyed "DeclaringType.field").
		public static readonly Dictionary<string, string> FieldPrefabs = new Dictionary<string, string>();
		// Parts of the unwritten prefabs (keyed "DeclaringType.field"): the host adds to the object in
		// that field, however it was set, the components the prefab gave it.
		public static readonly Dictionary<string, Action<GameObject>> Parts = new Dictionary<string, Action<GameObject>>();

		static string Key(FieldInfo f) { return f.DeclaringType.Name + "." + f.Name; }

		internal static IEnumerable<FieldInfo> InspectorFields(Type type) {
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(FIELDS | BindingFlags.DeclaredOnly))
					if (!f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.Name.StartsWith("<") && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
						&& !f.IsDefined(typeof(NonSerializedAttribute), false))
						yield return f;
		}

		// A blank prefab GameObject (an asset) named after what it stands for.
		public static GameObject BlankPrefab(string name) {
			return Engine.MakeAsset(() => { var g = new GameObject(name); g.m_IsPlaceholder = true; return g; });
		}

		// Fills each null inspector reference of a component: a child holding the field's component type,
		// a blank prefab for GameObject fields, empty collections (or the host's entries), new plain
		// serializable objects (their references filled the same way), "" strings.
		public static void Fill(Component c) {
			if (s_Path == null) s_Path = new List<Type>();
			if (s_Path.Count >= MaxDepth || c.gameObject == null) { FillPlain(c); return; }
			s_Path.Add(c.GetType());
			try {
				foreach (FieldInfo f in InspectorFields(c.GetType())) {
					FillField(c, c.gameObject, f, 0);
					object v = f.GetValue(c);
					GameObject part = v is Component pc ? pc.gameObject : v as GameObject;
					if (Alive(part) && Parts.TryGetValue(Key(f), out Action<GameObject> add)) add(part);
				}
				if (Buttons.TryGetValue(c.GetType().Name, out string[] handlers))
					foreach (string h in handlers)
						if (c.transform.Find(h) == null) { GameObject b = NewChild(c.gameObject, h); b.AddComponent<UI.Image>(); WireEvent(b.AddComponent<UI.Button>(), c, h); }
			} finally { s_Path.RemoveAt(s_Path.Count - 1); }
		}

		static bool Alive(Object o) { return Object.Alive(o); }

		static void FillField(object owner, GameObject host, FieldInfo f, int depth) {
			object v = f.GetValue(owner);
			Type ft = f.FieldType;
			if (LeftUnset.Contains(Key(f))) return;
			if (ft.IsArray) { FillArray(owner, host, f, (Array)v, depth); return; }
			if (v is Object o ? Alive(o) : v != null) {
				if (IsPlain(ft) && ft.IsSerializable && depth < 3) foreach (FieldInfo g in InspectorFields(v.GetType())) if (g.FieldType != ft) FillField(v, host, g, depth + 1);
				return;
			}
			if (ft == typeof(GameObject)) {
				if (SubScreens.Contains(Key(f)) || InPanel.Any(p => p.Value == f.Name && p.Key.StartsWith(f.DeclaringType.Name + "."))) PanelOf(owner, host, f.Name);
				else if (InPanel.ContainsKey(Key(f))) f.SetValue(owner, NewChild(ParentOf(owner, host, f), f.Name));
				else f.SetValue(owner, (FieldPrefabs.TryGetValue(Key(f), out string prefab) ? Engine.PrefabBuilder?.Invoke(prefab) : null) ?? BlankPrefab(f.Name));
				if (Events.TryGetValue(Key(f), out string call) && owner is Object target) WireEvent(((GameObject)f.GetValue(owner)).transform, target, call);
			} else if (typeof(Component).IsAssignableFrom(ft)) {
				if (ft.IsAbstract || ft.IsInterface || s_Path.Contains(ft)) return;
				if (f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0) { f.SetValue(owner, PrefabOf(f.Name, ft)); return; }
				Component made = Child(ParentOf(owner, host, f), f.Name, ft);
				f.SetValue(owner, made);
				if (Events.TryGetValue(Key(f), out string method) && owner is Object target) WireEvent(made, target, method);
				if (Roots.Contains(Key(f))) made.transform.SetParent(null, false);
				if (SubScreens.Contains(Key(f))) made.gameObject.SetActive(false);
			} else if (typeof(Object).IsAssignableFrom(ft)) {
				if (!ft.IsAbstract) { var a = (Object)Activator.CreateInstance(ft, true); a.name = f.Name; f.SetValue(owner, a); }
			} else if (IsPlain(ft) && ft.IsSerializable && depth < 3) {
				object p = Activator.CreateInstance(ft);
				f.SetValue(owner, p);
				foreach (FieldInfo g in InspectorFields(ft)) if (g.FieldType != ft) FillField(p, host, g, depth + 1);
			} else FillValue(owner, f, depth);
		}

		// An array keeps its entries; it grows to the host's size, and null entries of a plain class are made.
		static void FillArray(object owner, GameObject host, FieldInfo f, Array arr, int depth) {
			Type et = f.FieldType.GetElementType();
			int size = ArraySizes.TryGetValue(Key(f), out int n) ? n : 0;
			if (arr == null || arr.Length < size) {
				Array grown = Array.CreateInstance(et, Math.Max(size, arr == null ? 0 : arr.Length));
				if (arr != null) Array.Copy(arr, grown, arr.Length);
				for (int i = arr == null ? 0 : arr.Length; i < grown.Length; i++) {
					if (et == typeof(GameObject)) grown.SetValue(NewChild(host, f.Name), i);
					else if (typeof(Component).IsAssignableFrom(et) && !et.IsAbstract && !s_Path.Contains(et)) grown.SetValue(Child(host, f.Name, et), i);
				}
				f.SetValue(owner, arr = grown);
				if (Events.TryGetValue(Key(f), out string method) && owner is Object target) {
					int brace = method.IndexOf('{'), from = brace < 0 ? 0 : int.Parse(method.Substring(brace + 1).TrimEnd('}'));
					for (int i = 0; i < arr.Length; i++)
						if (arr.GetValue(i) is Component made) WireEvent(made, target, brace < 0 ? method : method.Substring(0, brace) + (from + i));
				}
			}
			if (!IsPlain(et) || depth >= 3) return;
			for (int i = 0; i < arr.Length; i++) {
				object e = arr.GetValue(i) ?? Activator.CreateInstance(et);
				arr.SetValue(e, i);
				foreach (FieldInfo g in InspectorFields(et)) if (g.FieldType != et) FillField(e, host, g, depth + 1);
			}
		}

		// A plain class of the game's (not an engine object, string, delegate or System type); a field
		// holds one when it is serializable, an array's entries whatever it is.
		static bool IsPlain(Type t) {
			return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t != typeof(string)
				&& !t.IsArray && !t.IsGenericType && t.GetConstructor(Type.EmptyTypes) != null
				&& (t.Namespace == null || !(t.Namespace.StartsWith("System") || t.Namespace.StartsWith("UnityEngine") || t.Namespace.StartsWith("Newtonsoft")));
		}

		// Where a field's object stands: its panel when the host names one (the owner's field, or for
		// null a panel of its own), else under the owner.
		static GameObject ParentOf(object owner, GameObject host, FieldInfo f) {
			if (!InPanel.TryGetValue(Key(f), out string panel)) return host;
			return panel == null ? NewChild(host, f.Name + "Panel") : PanelOf(owner, host, panel);
		}

		// The owner's GameObject (or component) field of that name, made a child of the owner (inactive) if it is unset.
		static GameObject PanelOf(object owner, GameObject host, string field) {
			FieldInfo pf = null;
			for (Type t = owner.GetType(); pf == null && t != null; t = t.BaseType) pf = t.GetField(field, FIELDS | BindingFlags.DeclaredOnly);
			if (pf.GetValue(owner) is GameObject g && Alive(g) && g.transform.parent != null) return g;
			if (pf.GetValue(owner) is Component pc && Alive(pc)) return pc.gameObject;
			GameObject made = NewChild(host, field);
			made.SetActive(false);
			pf.SetValue(owner, pf.FieldType == typeof(GameObject) ? made : made.AddComponent(pf.FieldType));
			return made;
		}

		// A field named as a prefab holds a blank prefab (an asset) with the field's component.
		static Component PrefabOf(string name, Type type) {
			Component made = null;
			Engine.MakeAsset(() => {
				var g = new GameObject(name);
				g.m_IsPlaceholder = true;
				if (IsUI(type)) World.SwapToRect(g);
				made = typeof(Transform).IsAssignableFrom(type) ? g.transform : g.AddComponent(type);
				return g;
			});
			return made;
		}

		static GameObject NewChild(GameObject owner, string name) {
			var go = new GameObject(name);
			go.m_IsPlaceholder = true;
			go.transform.SetParent(owner.transform, false);
			if (owner.transform is RectTransform) World.SwapToRect(go);
			return go;
		}

		static Component Child(GameObject owner, string name, Type type) {
			GameObject go = NewChild(owner, name);
			if (IsUI(type) && !(go.transform is RectTransform)) World.SwapToRect(go);
			if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
			return go.AddComponent(type);
		}

		// A UI object: a RectTransform, a UI component, or a component holding UI parts in its fields.
		static bool IsUI(Type t, bool parts = true) {
			if (t.IsArray) t = t.GetElementType();
			return typeof(RectTransform).IsAssignableFrom(t) || typeof(UI.Graphic).IsAssignableFrom(t) || typeof(EventSystems.UIBehaviour).IsAssignableFrom(t)
				|| parts && InspectorFields(t).Any(f => IsUI(f.FieldType, false));
		}

		// A component that has no event of its own is wired through the Button of its object.
		static void WireEvent(Component made, Object target, string call) {
			string[] words = call.Split(' ');
			string method = words[0];
			object ev = made.GetType().GetProperty("onClick")?.GetValue(made);
			FieldInfo list = ev != null ? null : InspectorFields(made.GetType()).FirstOrDefault(l => l.FieldType.IsArray && InspectorFields(l.FieldType.GetElementType()).Any(e => typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(e.FieldType)));
			if (ev == null && list == null) ev = (made.GetComponent<UI.Button>() ?? made.gameObject.AddComponent<UI.Button>()).onClick;
			if (ev == null) {
				Array entries = (Array)list.GetValue(made), grown = Array.CreateInstance(list.FieldType.GetElementType(), entries.Length + 1);
				Array.Copy(entries, grown, entries.Length);
				object entry = Activator.CreateInstance(grown.GetType().GetElementType());
				grown.SetValue(entry, entries.Length);
				list.SetValue(made, grown);
				ev = InspectorFields(entry.GetType()).Select(e => e.GetValue(entry)).OfType<UnityEngine.Events.UnityEventBase>().First();
			}
			((UnityEngine.Events.UnityEventBase)ev).AddPersistentListener(target, method, words.Length > 1 ? words[1] : null);
		}

		// Plain objects: collections empty, strings "", serializable classes new.
		public static void FillPlain(object o) {
			foreach (FieldInfo f in InspectorFields(o.GetType())) if (f.GetValue(o) == null) FillValue(o, f, 0);
		}

		static void FillValue(object owner, FieldInfo f, int depth) {
			if (f.GetValue(owner) != null) return;
			Type ft = f.FieldType;
			if (ft == typeof(string)) f.SetValue(owner, "");
			else if (ft.IsArray) f.SetValue(owner, Array.CreateInstance(ft.GetElementType(), 0));
			else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(owner, Activator.CreateInstance(ft));
			else if (ft.IsClass && !ft.IsAbstract && ft.IsSerializable && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null && depth < 3) {
				object v = Activator.CreateInstance(ft);
				f.SetValue(owner, v);
				foreach (FieldInfo g in InspectorFields(ft)) if (g.FieldType != ft) FillValue(v, g, depth + 1);
			} else if (ft.IsClass && !ft.IsAbstract && ft.Namespace != null && ft.Namespace.StartsWith("UnityEngine") && ft.GetConstructor(Type.EmptyTypes) != null
				&& !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)) {
				f.SetValue(owner, Activator.CreateInstance(ft));
			}
		}
	}

	internal static class GameObjectCloner {
		const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static GameObject Clone(GameObject src, Dictionary<object, object> map) {
			GameObject root = CloneTree(src, null, map);
			foreach (var pair in map.ToList()) if (pair.Value is Component c) Remap(c, map);
			return root;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map) {
			GameObject g = Engine.MakeAsset(() => new GameObject(src.name));
			g.m_IsAsset = false;
			g.m_ActiveSelf = src.m_ActiveSelf;
			g.m_IsPlaceholder = src.m_IsPlaceholder;
			g.tag = src.tag; g.layer = src.layer;
			map[src] = g;
			Transform t = g.transform;
			if (src.transform is RectTransform) t = World.SwapToRect(g);
			CopyFields(src.transform, t);
			map[src.transform] = t;
			t.m_Parent = parent;
			parent?.m_Children.Add(t);
			foreach (Component c in src.Live()) {
				if (c is Transform) continue;
				var copy = (Component)c.MemberwiseCloneObject();
				copy.m_ID = NewID();
				copy.m_Destroyed = false;
				copy.ResetState();
				copy.m_GameObject = g;
				if (copy is MonoBehaviour mb) mb.m_Coroutines = new List<Coroutine>();
				g.m_Components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.m_Children) CloneTree(child.gameObject, t, map);
			return g;
		}

		static int NewID() { return new Object().m_ID; }

		static void CopyFields(Transform from, Transform to) {
			to.localPosition = from.localPosition; to.localRotation = from.localRotation; to.localScale = from.localScale;
			if (from is RectTransform a && to is RectTransform b) { b.anchorMin = a.anchorMin; b.anchorMax = a.anchorMax; b.pivot = a.pivot; b.sizeDelta = a.sizeDelta; }
		}

		// References that point inside the cloned tree are pointed at the clone; collections are copied.
		static void Remap(Component c, Dictionary<object, object> map) {
			for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(FIELDS | BindingFlags.DeclaredOnly)) {
					if (f.IsStatic || f.IsInitOnly) continue;
					object v = f.GetValue(c);
					if (v == null) continue;
					object nv = RemapValue(v, f.FieldType, map, 0);
					if (!ReferenceEquals(nv, v)) f.SetValue(c, nv);
				}
			}
		}

		// Deep enough for an animation sequence's event list: entry, event, its calls, a call's target.
		const int REMAP_DEPTH = 5;

		static object RemapValue(object v, Type declared, Dictionary<object, object> map, int depth) {
			if (v == null) return null;
			if (v is Object) return map.TryGetValue(v, out object m) ? m : v;
			if (v is Array arr && depth < REMAP_DEPTH) {
				Type et = arr.GetType().GetElementType();
				if (et.IsPrimitive) return arr.Clone();
				Array copy = Array.CreateInstance(et, arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(RemapValue(arr.GetValue(i), et, map, depth + 1), i);
				return copy;
			}
			if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>) && depth < REMAP_DEPTH) {
				var copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in list) copy.Add(RemapValue(e, null, map, depth + 1));
				return copy;
			}
			Type vt = v.GetType();
			if (depth < REMAP_DEPTH && vt.IsClass && vt.IsSerializable && !(v is string) && !(v is Delegate) && vt.Namespace != "System" && !vt.IsGenericType) {
				object copy = ShallowCopy(v);
				foreach (FieldInfo f in vt.GetFields(FIELDS)) {
					if (f.IsStatic || f.IsInitOnly) continue;
					object fv = f.GetValue(copy);
					if (fv != null) f.SetValue(copy, RemapValue(fv, f.FieldType, map, depth + 1));
				}
				return copy;
			}
			return v;
		}

		static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		static object ShallowCopy(object o) { return s_MemberwiseClone.Invoke(o, null); }
	}
}
