// Stand-in for the Unity engine: UnityEngine.Events.UnityEvent (runtime listeners only; scenes' persistent wiring is not written).
using System;
using System.Collections.Generic;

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
		public void Invoke() { foreach (Delegate d in CallsSnapshot()) ((UnityAction)d)(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase {
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
		public void Invoke(T0 arg0) { foreach (Delegate d in CallsSnapshot()) ((UnityAction<T0>)d)(arg0); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase {
		public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }
		public void Invoke(T0 arg0, T1 arg1) { foreach (Delegate d in CallsSnapshot()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
	}
}
