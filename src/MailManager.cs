using System;

/// <summary>
/// The village asks it for new mail before its other start-up checks; mail comes with the server's
/// replies, so there is nothing to fetch and the check goes straight on.
/// </summary>
public static class MailManager {
	public static void CheckForMail(Action onDone) {
		if (onDone != null) onDone();
	}
}
