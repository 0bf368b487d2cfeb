// Stand-in for the Unity engine: UnityEngine.Events.UnityEvent: runtime listeners, and the persistent
// (inspector) listeners that the host's tables wire in place of the unwritten scenes and prefabs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events {
	// Runtime listeners belong to one event object: a copy made by Instantiate starts with none, as in Unity,
	// where only the serialized (persistent) listeners are cloned.
	[Serializable]
	public abstract class UnityEventBase {
		[NonSerialized] List<Delegate> m_Calls;
		[NonSerialized] object m_CallsOwner;

		List<Delegate> Calls {
			get {
				if (!ReferenceEquals(m_CallsOwner, this)) { m_Calls = new List<Delegate>(); m_CallsOwner = this; }
				return m_Calls;
			}
		}
		// A persistent call: a method of an object, with no argument, the event's own, or a fixed one
		// set in the inspector (e.g. GameObject.SetActive(true)); Instantiate clones it with its target
		// pointed at the clone, and RemoveAllListeners leaves it.
		[Serializable] public class PersistentCall { public Object target; public string method; public object argument; }
		protected List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

		// Not Unity's runtime API: the editor's wiring of a listener in the inspector.
		public void AddPersistentListener(Object target, string method, object argument = null) { m_PersistentCalls.Add(new PersistentCall { target = target, method = method, argument = argument }); }

		protected void InvokePersistent(params object[] args) {
			object[] eventArgs = args;
			foreach (PersistentCall p in m_PersistentCalls.ToList()) {
				if (!Object.Alive(p.target)) continue;
				args = p.argument != null ? new[] { p.argument } : eventArgs;
				MethodInfo m = p.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(x => x.Name == p.method && x.GetParameters().Length == args.Length)
					?? p.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(x => x.Name == p.method && x.GetParameters().Length == 0);
				if (m == null) { Debug.LogError("UnityEvent: " + p.target.GetType().Name + " has no method " + p.method); continue; }
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && args[0] is string s && ps[0].ParameterType != typeof(string))
					args = new[] { ps[0].ParameterType.IsEnum ? Enum.Parse(ps[0].ParameterType, s, true) : Convert.ChangeType(s, ps[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture) };
				try { m.Invoke(p.target, ps.Length == 0 ? null : args); } catch (TargetInvocationException e) { throw e.InnerException ?? e; }
			}
		}
		protected void AddCall(Delegate call) { if (call != null) Calls.Add(call); }
		protected void RemoveCall(Delegate call) { if (call != null) Calls.RemoveAll(c => c.Equals(call)); }
		// Listeners added or removed while the event runs take effect from the next Invoke.
		protected Delegate[] CallsSnapshot() { return Calls.ToArray(); }
		public void RemoveAllListeners() { Calls.Clear(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase {
		public void AddListener(UnityAction call) { AddCall(call); }
		public void RemoveListener(UnityAction call) { RemoveCall(call); }
		public void Invoke() { InvokePersistent(); foreach (Delegate d in CallsSnapshot()) ((UnityAction)d)(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase {
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
		public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (Delegate d in CallsSnapshot()) ((UnityAction<T0>)d)(arg0); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase {
		public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }
		public void Invoke(T0 arg0, T1 arg1) { InvokePersistent(arg0, arg1); foreach (Delegate d in CallsSnapshot()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
	}
}
