// Stand-in for the Unity engine: coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction {
		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Root;
		internal string m_MethodName;
		internal bool m_Done;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		object m_Waiting;
		float m_WaitUntil;
		bool m_WaitRealtime;
		internal bool m_EndOfFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string method) {
			m_Owner = owner; m_Root = routine; m_MethodName = method;
			if (routine != null) m_Stack.Push(routine); else m_Done = true;
		}

		internal void Stop() {
			if (!m_Done) World.s_Changes++;
			m_Done = true;
			m_Stack.Clear();
			m_Owner?.m_Coroutines.Remove(this);
		}

		bool Ready(bool endOfFrame) {
			if (m_EndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			switch (m_Waiting) {
				case null: return true;
				case WaitForSeconds _: return Time.time >= m_WaitUntil;
				case WaitForSecondsRealtime _: return Time.realtimeSinceStartup >= m_WaitUntil;
				case Coroutine c: return c.m_Done;
				case AsyncOperation op: return op.isDone;
				case CustomYieldInstruction cy: return !cy.keepWaiting;
				default: return true;
			}
		}

		// Resumes the routine if what it waits on is over; returns when it yields again or ends.
		internal void Tick(bool endOfFrame) {
			if (m_Done || !Ready(endOfFrame)) return;
			Run();
		}

		internal void Run() {
			m_Waiting = null; m_EndOfFrame = false;
			while (!m_Done && m_Stack.Count > 0) {
				if (!Object.Alive(m_Owner) || !m_Owner.gameObject.activeInHierarchy) { Stop(); return; }
				IEnumerator top = m_Stack.Peek();
				bool moved;
				try {
					moved = top.MoveNext();
				} catch (Exception e) {
					Debug.LogException(e, m_Owner);
					Stop();
					return;
				}
				if (m_Done) return;
				if (!moved) { m_Stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { m_Stack.Push(nested); continue; }
				m_Waiting = y;
				switch (y) {
					case WaitForSeconds w: m_WaitUntil = Time.time + w.m_Seconds; break;
					case WaitForSecondsRealtime wr: m_WaitUntil = Time.realtimeSinceStartup + wr.waitTime; break;
					case WaitForEndOfFrame _: m_EndOfFrame = true; break;
				}
				if (y is CustomYieldInstruction cy && !cy.keepWaiting) { m_Waiting = null; continue; }
				return;
			}
			if (m_Stack.Count == 0 && !m_Done) { World.s_Changes++; m_Done = true; m_Owner?.m_Coroutines.Remove(this); }
		}
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	/// <summary>
	/// Falls to the default case of Ready, so it waits on no physics step here, unlike Unity, which
	/// resumes after the next FixedUpdate.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction {
		public float waitTime { get; set; }
		float m_End = -1f;
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting {
			get {
				if (m_End < 0f) m_End = Time.realtimeSinceStartup + waitTime;
				return Time.realtimeSinceStartup < m_End;
			}
		}
	}
	public sealed class WaitUntil : CustomYieldInstruction {
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return !m_Predicate(); } }
	}
	public sealed class WaitWhile : CustomYieldInstruction {
		readonly Func<bool> m_Predicate;
		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return m_Predicate(); } }
	}

	public class AsyncOperation : YieldInstruction {
		internal bool m_IsDone;
		internal int m_DoneFrame = -1;
		public bool isDone { get { return m_IsDone && Time.frameCount >= m_DoneFrame; } }
		public float progress { get { return isDone ? 1f : 0.9f; } }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		public event Action<AsyncOperation> completed;
		/// <summary>
		/// The completed handlers run at once, before isDone turns true on the next frame. A
		/// handler added afterwards never runs, since the loaders call Finish before returning.
		/// Unity instead calls a handler added after completion straight away.
		/// </summary>
		internal void Finish() { m_IsDone = true; m_DoneFrame = Time.frameCount + 1; completed?.Invoke(this); }
	}
	public class ResourceRequest : AsyncOperation {
		internal Object m_Asset;
		public Object asset { get { return m_Asset; } }
	}
	public class AssetBundleRequest : AsyncOperation {
		internal Object m_Asset;
		public Object asset { get { return m_Asset; } }
		public Object[] allAssets { get { return m_Asset == null ? new Object[0] : new[] { m_Asset }; } }
	}
	public class AssetBundleCreateRequest : AsyncOperation {
		internal AssetBundle m_Bundle;
		public AssetBundle assetBundle { get { return m_Bundle; } }
	}
}
