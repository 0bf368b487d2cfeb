// Stand-in for the game's server, the account cmds: the social links a login stores, the linked-account
// check the start asks before login, dropping a link, and renaming.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer {
	public partial class Server {
		// A login (or a new account) signed in to a platform takes its link, unless another user holds it.
		void Link(User user, string googlePlayID) {
			if (string.IsNullOrEmpty(googlePlayID) || m_Users.Values.Any(u => u != user && LinkedTo(u, "GP", googlePlayID))) return;
			user.socialLinks["GP"] = googlePlayID;
		}

		static bool LinkedTo(User u, string platform, string platformID) {
			return u.socialLinks.TryGetValue(platform ?? "", out string id) && id == platformID;
		}

		// Asked before login (user may be null): the user linked to the platform ID, with its credentials.
		[Cmd("checkLinkedAccounts")]
		string CheckLinkedAccounts(User user, JObject msg) {
			string platform = (string)msg["platform"], platformID = (string)msg["platformID"];
			User linked = m_Users.Values.FirstOrDefault(u => LinkedTo(u, platform, platformID));
			if (linked == null) return Ok();
			return Ok(new { accountConflicts = new { linked.userID, level = Level(linked), platform, platformID, linked.username, password = linked.pass } });
		}

		[Cmd("removeSocialLink")]
		string RemoveSocialLink(User user, JObject msg) {
			User linked;
			if (!m_Users.TryGetValue((int)msg["linkedUserID"], out linked) || linked.pass != (string)msg["linkedPass"]) return Fail("bad credentials");
			linked.socialLinks.Remove((string)msg["platform"]);
			Save(linked);
			return Ok();
		}

		[Cmd("changeAccountName")]
		string ChangeAccountName(User user, JObject msg) {
			string name = ((string)msg["name"] ?? "").Trim();
			if (name.Length == 0) return Fail("empty name");
			if (m_Users.Values.Any(u => u != user && string.Equals(u.username, name, StringComparison.OrdinalIgnoreCase))) return Fail("name taken");
			user.username = name;
			Save(user);
			return Ok();
		}
	}
}
