using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The kept debug canvas that shows the last lines given to D.LogToScreen.
/// </summary>
public class DebugCanvasManager : MonoBehaviour {
	public const int MAX_LINES = 20;

	[SerializeField] Text m_TxtLog;
	readonly List<string> m_Lines = new List<string>();

	public void init() {
		D.dcm = this;
		// Kept across scenes as a root object of its own.
		transform.SetParent(null);
		DontDestroyOnLoad(gameObject);
		m_Lines.Clear();
		Refresh();
	}

	public void AddLine(string line) {
		m_Lines.Add(line);
		if (m_Lines.Count > MAX_LINES) {
			m_Lines.RemoveAt(0);
		}
		Refresh();
	}

	void Refresh() {
		if (m_TxtLog != null) {
			m_TxtLog.text = string.Join("\n", m_Lines);
		}
	}
}
