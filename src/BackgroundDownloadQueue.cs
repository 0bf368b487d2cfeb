/*
 * Runs enqueued coroutine jobs strictly one at a time, and only after Init. Enqueue and Init both
 * call RunNext, which starts a single Run coroutine only when the queue is initialized, idle and
 * not empty. Run drains the queue, including jobs added while it runs. Reset stops everything and
 * returns the queue to the uninitialized state.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs queued download jobs one after another in the background once Init has been called.
/// </summary>
public class BackgroundDownloadQueue : Singleton<BackgroundDownloadQueue> {
	readonly Queue<IEnumerator> m_Jobs = new Queue<IEnumerator>();
	bool m_Initialized;
	bool m_Running;

	public bool IsInitialized { get { return m_Initialized; } }
	public int PendingCount { get { return m_Jobs.Count; } }

	public void Init() {
		m_Initialized = true;
		RunNext();
	}

	public void Enqueue(IEnumerator job) {
		if (job == null) return;
		m_Jobs.Enqueue(job);
		RunNext();
	}

	void RunNext() {
		if (!m_Initialized || m_Running || m_Jobs.Count == 0) return;
		StartCoroutine(Run());
	}

	IEnumerator Run() {
		m_Running = true;
		while (m_Jobs.Count > 0) {
			// Waits for each job to finish before dequeuing the next one.
			yield return StartCoroutine(m_Jobs.Dequeue());
		}
		m_Running = false;
	}

	public override void Reset() {
		StopAllCoroutines();
		m_Jobs.Clear();
		m_Initialized = false;
		m_Running = false;
	}
}
