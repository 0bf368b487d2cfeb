using UnityEngine;

/// <summary>
/// On-screen debug log: lines go to the debug canvas once one is initialised, and to the log.
/// </summary>
public static class D {
	public static DebugCanvasManager dcm;

	public static void LogToScreen(string message) {
		Debug.Log(message);
		if (dcm != null) {
			dcm.AddLine(message);
		}
	}
}
