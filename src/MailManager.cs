using System;
using ServerObjects;

/// <summary>
/// The player's mail. The village asks for it before its other start-up checks; any server reply
/// that carries mail replaces what is kept (ServerManager).
/// </summary>
public static class MailManager {
	public static Mail[] mail = new Mail[0];

	/// <summary>Fetches the mail, then goes on whatever the reply.</summary>
	public static void CheckForMail(Action onDone) {
		ServerManager.Instance.SendMSG_getMail(resp => {
			if (onDone != null) onDone();
		});
	}
}
