using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Timing logger. Its entries would be posted to its URL; here they are kept in memory only
/// (Recorded) and never sent.
/// </summary>
public class ELog : MonoBehaviour {
	public static readonly List<string> Recorded = new List<string>();

	static string s_Url;
	static bool s_AutoInit;
	static string s_UserID = "0";
	static readonly Dictionary<string, float> s_Timers = new Dictionary<string, float>();

	public static string url { get { return s_Url; } }

	public static void initAndSetAutoInit(string url) {
		s_Url = url;
		s_AutoInit = true;
		Record("init");
	}

	public static void setUserID(long userID) {
		setUserID(userID.ToString());
	}

	public static void setUserID(string userID) {
		s_UserID = userID ?? "0";
	}

	public static void startTimer(string name) {
		s_Timers[name] = Time.realtimeSinceStartup;
	}

	/// <summary>Records the seconds since startTimer(name); an unstarted timer is ignored.</summary>
	public static void endTimer(string name) {
		float start;
		if (!s_Timers.TryGetValue(name, out start)) {
			return;
		}
		s_Timers.Remove(name);
		Record("timer " + name + " " + (Time.realtimeSinceStartup - start).ToString("0.000", System.Globalization.CultureInfo.InvariantCulture));
	}

	static void Record(string entry) {
		if (!s_AutoInit) {
			return;
		}
		Recorded.Add("user " + s_UserID + ": " + entry);
	}
}
