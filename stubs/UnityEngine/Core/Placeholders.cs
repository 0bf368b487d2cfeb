// Stand-in for the Unity engine: blank placeholders for the inspector references that the
// unwritten scenes and prefabs would have set, and the cloning that Instantiate does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Placeholders {
		public static int MaxDepth = 3;
		const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		[ThreadStatic] static List<Type> s_Path;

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
		// a blank prefab for GameObject fields, empty collections, new plain serializable objects, "" strings.
		public static void Fill(Component c) {
			if (s_Path == null) s_Path = new List<Type>();
			if (s_Path.Count >= MaxDepth || c.gameObject == null) { FillPlain(c); return; }
			s_Path.Add(c.GetType());
			try {
				foreach (FieldInfo f in InspectorFields(c.GetType())) {
					if (f.GetValue(c) != null && !(f.GetValue(c) is Object o && !Alive(o))) continue;
					Type ft = f.FieldType;
					if (ft == typeof(GameObject)) f.SetValue(c, BlankPrefab(f.Name));
					else if (typeof(Component).IsAssignableFrom(ft)) {
						if (ft.IsAbstract || ft.IsInterface || s_Path.Contains(ft)) continue;
						f.SetValue(c, Child(c.gameObject, f.Name, ft));
					} else if (typeof(Object).IsAssignableFrom(ft)) {
						if (!ft.IsAbstract) { var a = (Object)Activator.CreateInstance(ft, true); a.name = f.Name; f.SetValue(c, a); }
					} else FillValue(c, f, 0);
				}
			} finally { s_Path.RemoveAt(s_Path.Count - 1); }
		}

		static bool Alive(Object o) { return Object.Alive(o); }

		static Component Child(GameObject owner, string name, Type type) {
			var go = new GameObject(name);
			go.m_IsPlaceholder = true;
			go.transform.SetParent(owner.transform, false);
			if (typeof(RectTransform).IsAssignableFrom(type) || owner.transform is RectTransform) World.SwapToRect(go);
			if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
			return go.AddComponent(type);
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

		static object RemapValue(object v, Type declared, Dictionary<object, object> map, int depth) {
			if (v == null) return null;
			if (v is Object) return map.TryGetValue(v, out object m) ? m : v;
			if (v is Array arr && depth < 3) {
				Type et = arr.GetType().GetElementType();
				if (et.IsPrimitive) return arr.Clone();
				Array copy = Array.CreateInstance(et, arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(RemapValue(arr.GetValue(i), et, map, depth + 1), i);
				return copy;
			}
			if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>) && depth < 3) {
				var copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in list) copy.Add(RemapValue(e, null, map, depth + 1));
				return copy;
			}
			Type vt = v.GetType();
			if (depth < 3 && vt.IsClass && vt.IsSerializable && !(v is string) && !(v is Delegate) && vt.Namespace != "System" && !vt.IsGenericType) {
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
