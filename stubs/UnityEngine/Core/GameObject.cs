// Stand-in for the Unity engine: GameObject (components, activation, lookup, placeholders).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_DontDestroy;
		internal bool m_IsAsset;        // a prefab or asset: outside the world, no lifecycle
		internal bool m_IsPlaceholder;  // stands for an unwritten scene or prefab object
		Transform m_Transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] components) {
			this.name = name;
			bool rect = components != null && components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
			m_Transform = rect ? new RectTransform() : new Transform();
			AttachNew(m_Transform);
			if (World.AssetScope == 0) World.Register(this); else m_IsAsset = true;
			if (components != null) foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		internal void AttachNew(Component c) {
			c.m_GameObject = this;
			m_Components.Add(c);
		}

		internal void ReplaceTransform(Transform t) { m_Transform = t; }

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy {
			get {
				if (m_IsAsset || m_Destroyed) return false;
				for (Transform t = m_Transform; t != null; t = t.parent) if (!t.gameObject.m_ActiveSelf) return false;
				return true;
			}
		}
		public bool isStatic { get; set; }
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		/// <summary>
		/// Always the active scene in this stub, unlike Unity, which gives the scene the object
		/// belongs to.
		/// </summary>
		public Scene scene { get { return SceneManager.GetActiveScene(); } }
		public bool CompareTag(string t) { return tag == t; }

		public void SetActive(bool value) {
			if (m_ActiveSelf == value) return;
			if (!value) {
				if (activeInHierarchy) DeactivateTree();
				m_ActiveSelf = false;
			} else {
				m_ActiveSelf = true;
				if (activeInHierarchy) ActivateTree();
			}
		}

		internal IEnumerable<GameObject> Tree() {
			yield return this;
			foreach (Transform c in m_Transform.m_Children.ToArray())
				foreach (GameObject g in c.gameObject.Tree()) yield return g;
		}

		IEnumerable<GameObject> ActiveTree() {
			if (!m_ActiveSelf || m_Destroyed) yield break;
			yield return this;
			foreach (Transform c in m_Transform.m_Children.ToArray())
				foreach (GameObject g in c.gameObject.ActiveTree()) yield return g;
		}

		// Awake then OnEnable on every component of the subtree that is now active.
		internal void ActivateTree() {
			if (!activeInHierarchy) return;
			var comps = ActiveTree().SelectMany(g => g.m_Components.ToArray()).ToList();
			foreach (Component c in comps) c.DoAwake();
			foreach (Component c in comps) if (c.m_GameObject != null && c.gameObject.activeInHierarchy) c.DoEnable();
		}

		internal void DeactivateTree() {
			foreach (Component c in ActiveTree().SelectMany(g => g.m_Components.ToArray()).ToList()) c.DoDisable();
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			if (typeof(Transform).IsAssignableFrom(type)) {
				if (type == typeof(RectTransform) && !(m_Transform is RectTransform)) return World.SwapToRect(this);
				return m_Transform;
			}
			if (type.IsAbstract || type.IsInterface) return null;
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (need != null && GetComponent(need) == null) AddComponent(need);
			Component c = Component.Create(type);
			AttachNew(c);
			if (m_IsPlaceholder || World.FillNew) Placeholders.Fill(c);
			if (activeInHierarchy) { c.DoAwake(); if (activeInHierarchy) c.DoEnable(); }
			return c;
		}

		internal IEnumerable<Component> Live() { return m_Components.Where(c => !c.m_Destroyed); }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) {
			Component c = Live().FirstOrDefault(x => type.IsInstanceOfType(x));
			// On a placeholder a missing component is added and returned, unlike Unity, which
			// gives null.
			if (c == null && m_IsPlaceholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !m_Destroyed)
				c = AddComponent(type);
			return c;
		}
		public Component GetComponent(string type) { return Live().FirstOrDefault(x => x.GetType().Name == type); }
		public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
		public T[] GetComponents<T>() { return Live().OfType<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return Live().Where(type.IsInstanceOfType).ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive) {
			if (!includeInactive && !activeInHierarchy && !m_IsAsset) {
				// Unity looks at the object itself even when inactive only if includeInactive
				return null;
			}
			foreach (GameObject g in includeInactive || m_IsAsset ? Tree() : ActiveTree()) {
				Component c = g.Live().FirstOrDefault(x => type.IsInstanceOfType(x));
				if (c != null) return c;
			}
			return m_IsPlaceholder ? GetComponent(type) : null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			return (includeInactive || m_IsAsset ? Tree() : ActiveTree()).SelectMany(g => g.Live().OfType<T>()).ToArray();
		}
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); result.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) {
			return (includeInactive || m_IsAsset ? Tree() : ActiveTree()).SelectMany(g => g.Live().Where(type.IsInstanceOfType)).ToArray();
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		/// <summary>
		/// Inactive objects along the parent chain are searched too, unlike Unity's default, which
		/// leaves out inactive GameObjects.
		/// </summary>
		public Component GetComponentInParent(Type type) {
			for (Transform t = m_Transform; t != null; t = t.parent) {
				Component c = t.gameObject.Live().FirstOrDefault(x => type.IsInstanceOfType(x));
				if (c != null) return c;
			}
			return null;
		}
		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive) {
			var list = new List<T>();
			for (Transform t = m_Transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.Live().OfType<T>());
			return list.ToArray();
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		/// <summary>
		/// The options are ignored, so no error is logged when no component has the method, unlike
		/// Unity with RequireReceiver.
		/// </summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			foreach (Component c in Live().ToArray()) LifecycleCaller.CallWithArg(c, methodName, value);
		}
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			foreach (GameObject g in ActiveTree().ToArray()) g.SendMessage(methodName, value, options);
		}

		public static GameObject Find(string name) {
			if (name == null) return null;
			if (name.Contains("/")) {
				string[] parts = name.Trim('/').Split('/');
				foreach (GameObject root in World.Roots().Where(r => r.activeInHierarchy && r.name == parts[0])) {
					Transform t = root.transform.Find(string.Join("/", parts.Skip(1)));
					if (parts.Length == 1) return root;
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return World.Roots().SelectMany(r => r.ActiveTree()).FirstOrDefault(g => g.name == name);
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		/// <summary>
		/// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return World.Roots().SelectMany(r => r.ActiveTree()).Where(g => g.tag == tag).ToArray(); }

		/// <summary>
		/// Only a MeshFilter and a MeshRenderer are added here, with no mesh and no collider,
		/// unlike Unity, which also gives the primitive its mesh and a collider of its shape.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type) {
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			return go;
		}
	}
}
