// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour and their lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	public class Component : Object {
		internal GameObject m_GameObject;
		internal bool m_Awoken, m_Started, m_EnabledCalled;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject?.transform; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
		public bool CompareTag(string t) { return m_GameObject.CompareTag(t); }

		// Components are made without running field initialisers twice and without a public constructor call order issue.
		internal static Component Create(Type type) {
			return (Component)Activator.CreateInstance(type, true);
		}

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
		public bool TryGetComponent<T>(out T component) { return m_GameObject.TryGetComponent(out component); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type) { return m_GameObject.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { m_GameObject.GetComponentsInChildren(includeInactive, result); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return m_GameObject.GetComponentsInChildren(type, includeInactive); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
		public Component GetComponentInParent(Type type) { return m_GameObject.GetComponentInParent(type); }
		public T[] GetComponentsInParent<T>() { return m_GameObject.GetComponentsInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return m_GameObject.GetComponentsInParent<T>(includeInactive); }
		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_GameObject.BroadcastMessage(methodName, value, options); }

		internal virtual bool IsEnabledSelf { get { return true; } }

		internal void DoAwake() {
			if (m_Awoken || m_Destroyed) return;
			m_Awoken = true;
			LifecycleCaller.Call(this, "Awake");
		}
		internal void DoEnable() {
			if (m_EnabledCalled || m_Destroyed || !IsEnabledSelf || !m_Awoken) return;
			m_EnabledCalled = true;
			World.Track(this);
			LifecycleCaller.Call(this, "OnEnable");
		}
		internal void DoDisable() {
			if (!m_EnabledCalled) return;
			m_EnabledCalled = false;
			// This also runs when a script's enabled is set to false, so its coroutines stop,
			// unlike Unity, where disabling a MonoBehaviour leaves its coroutines running and only
			// deactivating the object stops them.
			if (this is MonoBehaviour mb) mb.StopAllCoroutinesOnDeactivate();
			LifecycleCaller.Call(this, "OnDisable");
		}
		internal void ResetState() { m_Awoken = m_Started = m_EnabledCalled = false; }
	}

	public class Behaviour : Component {
		bool m_Enabled = true;
		public bool enabled {
			get { return m_Enabled; }
			set {
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (m_GameObject == null || !m_GameObject.activeInHierarchy) return;
				if (value) { DoAwake(); DoEnable(); } else DoDisable();
			}
		}
		public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }
		internal override bool IsEnabledSelf { get { return m_Enabled; } }
	}

	public class MonoBehaviour : Behaviour {
		internal List<Coroutine> m_Coroutines = new List<Coroutine>();
		public bool useGUILayout { get; set; }

		public Coroutine StartCoroutine(IEnumerator routine) {
			if (routine == null) throw new NullReferenceException("routine is null");
			if (m_GameObject == null || !m_GameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return new Coroutine(this, null, null) { m_Done = true };
			}
			World.s_Changes++;
			var co = new Coroutine(this, routine, null);
			m_Coroutines.Add(co);
			co.Run();
			return co;
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value) {
			MethodInfo m = LifecycleCaller.Find(GetType(), methodName, value == null ? 0 : 1);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var co = StartCoroutine((IEnumerator)m.Invoke(this, value == null ? null : new[] { value }));
			co.m_MethodName = methodName;
			return co;
		}
		public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in m_Coroutines.Where(c => c.m_Root == routine).ToList()) c.Stop(); }
		public void StopCoroutine(Coroutine routine) { routine?.Stop(); }
		public void StopCoroutine(string methodName) { foreach (Coroutine c in m_Coroutines.Where(c => c.m_MethodName == methodName).ToList()) c.Stop(); }
		public void StopAllCoroutines() { foreach (Coroutine c in m_Coroutines.ToList()) c.Stop(); m_Coroutines.Clear(); }
		internal void StopAllCoroutinesOnDeactivate() { StopAllCoroutines(); }

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) {
			World.AddInvoke(new World.PendingInvoke { target = this, method = methodName, at = Time.time + time, repeat = repeatRate });
		}
		public void CancelInvoke() { World.CancelInvokes(this, null); }
		public void CancelInvoke(string methodName) { World.CancelInvokes(this, methodName); }
		public bool IsInvoking(string methodName) { return World.IsInvoking(this, methodName); }
		public bool IsInvoking() { return World.IsInvoking(this, null); }

		public static void print(object message) { Debug.Log(message); }
	}

	// Calls the engine's messages (Awake, Start, Update, ...) whatever their access modifier.
	public static class LifecycleCaller {
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();
		const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		public static MethodInfo Find(Type type, string name, int args) {
			var key = (type, name, args);
			if (s_Cache.TryGetValue(key, out MethodInfo m)) return m;
			for (Type t = type; t != null && t != typeof(Component); t = t.BaseType) {
				m = t.GetMethods(ALL | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethodDefinition);
				if (m != null) break;
			}
			s_Cache[key] = m;
			return m;
		}

		public static bool Has(Component c, string name) { return Find(c.GetType(), name, 0) != null; }

		public static void Call(Component c, string name) { Invoke(c, Find(c.GetType(), name, 0), null); }

		public static void CallWithArg(Component c, string name, object arg) {
			MethodInfo m = Find(c.GetType(), name, 1);
			if (m != null) Invoke(c, m, new[] { arg });
			else Invoke(c, Find(c.GetType(), name, 0), null);
		}

		static void Invoke(Component c, MethodInfo m, object[] args) {
			if (m == null) return;
			try {
				object r = m.Invoke(c, args);
				if (r is IEnumerator e && c is MonoBehaviour mb && mb.gameObject != null && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
			} catch (TargetInvocationException ex) {
				Debug.LogException(ex.InnerException ?? ex, c);
			}
		}
	}
}
