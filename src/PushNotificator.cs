using System.Collections.Generic;

/// <summary>
/// Push registration: the game's user ID the push service tags this device with. No push service
/// runs here; the IDs given are recorded.
/// </summary>
public static class PushNotificator {
	public static readonly List<string> Recorded = new List<string>();

	public static string userID { get; private set; }

	public static void setUserID(string id) {
		userID = id;
		Recorded.Add("setUserID " + id);
	}
}
