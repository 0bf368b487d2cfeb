// Stand-in for the Android local notification plug-in (global LocalNotification class): nothing is
// shown; each call is recorded in LocalNotification.Recorded.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification {
	public static readonly List<string> Recorded = new List<string>();

	static LocalNotification() {
		Engine.WorldReset += () => Recorded.Clear();
	}

	public static void SendNotification(int id, long delayMs, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon) {
		Recorded.Add("SendNotification " + id + " " + delayMs + " " + title + " | " + message);
	}

	public static void CancelNotification(int id) { Recorded.Add("CancelNotification " + id); }
}
