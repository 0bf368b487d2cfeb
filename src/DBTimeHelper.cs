using System;
using UnityEngine;

/// <summary>
/// Server clock: the DB time sent with the login reply plus the real time elapsed since then.
/// Timestamps are Unix seconds (UTC). Before a login the device clock stands in.
/// </summary>
public static class DBTimeHelper {
	static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static bool initialized = false;
	static long s_LoginDBTimeMs;
	static float s_LoginRealtime;

	public static void SetLoginTime(long dbTimeMs) {
		s_LoginDBTimeMs = dbTimeMs;
		s_LoginRealtime = Time.realtimeSinceStartup;
		initialized = true;
	}

	public static void Reset() {
		initialized = false;
		s_LoginDBTimeMs = 0;
		s_LoginRealtime = 0f;
	}

	static double CurrentMs() {
		if (!initialized) {
			return (DateTime.UtcNow - EPOCH).TotalMilliseconds;
		}
		return s_LoginDBTimeMs + (double)(Time.realtimeSinceStartup - s_LoginRealtime) * 1000.0;
	}

	public static DateTime GetCurrentDBDateTime() {
		return EPOCH.AddMilliseconds(CurrentMs());
	}

	public static long GetCurrentDBTimestamp() {
		return (long)Math.Floor(CurrentMs() / 1000.0);
	}

	/// <summary>Seconds from now until the timestamp; negative once it has passed.</summary>
	public static float SecondsUntilTimestamp(long timestamp) {
		return (float)(timestamp - CurrentMs() / 1000.0);
	}
}
