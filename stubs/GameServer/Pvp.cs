// Stand-in for the game's server, the PvP arena. A brawl ranks the stored users of a league tier
// (PvpDB's trophy ranges) by trophies for a week; when it ends the player gets the PvpDB tournament
// rewards of the rank held. The opponent offered is another user's defenders (the nearest in
// trophies), else a team drawn from the Character table; a refresh offers the next for coins by the
// "pvp refresh cost" Properties rows. A match is recorded at its start; its end moves both players'
// trophies, counts the day's wins (a PvpDB win reward at each step of the chest bar) and logs the
// battle for both. The day's wins and refreshes start over at each day's end (pvpChestResetTS).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer {
	public class PvpLog {
		public int oppID;
		public int status;
		public long endTime;
		public string username;
		public int userlevel;
		public string json;
	}

	public partial class User {
		public int[] pvpDefenders = new int[0];
		public int pvpRefreshCount;
		public int pvpOpponentIndex;
		public int pvpMatches;
		public int pvpMatchID;
		public int pvpMatchOpp;
		public List<PvpLog> pvpLogs = new List<PvpLog>();
		// The brawl last fetched, and those that have ended since (newest last).
		public JObject pvpBrawl;
		public List<JObject> pvpEndedBrawls = new List<JObject>();
	}

	public partial class Server {
		const int WIN_TROPHIES = 30, LOSS_TROPHIES = 20, BRAWL_SECONDS = 7 * 24 * 3600, DAY_SECONDS = 24 * 3600, LOGS_KEPT = 20, COINS = 2;

		int PvpTier(int trophies) {
			JToken tier = Table("PvpDB")["pvpTiers"].FirstOrDefault(t => trophies >= (int)t["minTrophy"] && trophies <= (int)t["maxTrophy"]);
			return tier == null ? 0 : (int)tier["ID"];
		}

		// The day's wins and refreshes start over once the day has ended.
		void PvpDay(User user) {
			if (NowSeconds() < user.pvpChestResetTS) return;
			user.pvpDailyWins = 0;
			user.pvpRefreshCount = 0;
			user.pvpChestResetTS = (NowSeconds() / DAY_SECONDS + 1) * DAY_SECONDS;
		}

		JObject PvpReply(User user, Changes changes = null) {
			JObject o = JObject.Parse((changes ?? new Changes()).Reply(user));
			o["numTrophies"] = user.numTrophies;
			o["pvpDayWins"] = user.pvpDailyWins;
			o["pvpChestResetTS"] = user.pvpChestResetTS;
			return o;
		}

		// This week's brawl of the user's tier: its users ranked by trophies.
		JObject CurrentBrawl(User user) {
			int tier = PvpTier(user.numTrophies), week = NowSeconds() / BRAWL_SECONDS;
			int rank = 0;
			var users = m_Users.Values.Where(u => PvpTier(u.numTrophies) == tier).OrderByDescending(u => u.numTrophies).ThenBy(u => u.userID)
				.Select(u => new { u.userID, rank = ++rank, u.username, level = Level(u), trophies = u.numTrophies });
			return JObject.FromObject(new { ID = week * 100 + tier, tier, start = (long)week * BRAWL_SECONDS, end = (long)(week + 1) * BRAWL_SECONDS, users });
		}

		[Cmd("pvpGetBrawl")]
		string PvpGetBrawl(User user, JObject msg) {
			PvpDay(user);
			var changes = new Changes();
			if (user.pvpBrawl != null && NowSeconds() >= (long)user.pvpBrawl["end"]) {
				JObject ended = user.pvpBrawl;
				user.pvpEndedBrawls = user.pvpEndedBrawls.Append(ended).TakeLast(3).ToList();
				int rank = ended["users"].Where(u => (int)u["userID"] == user.userID).Select(u => (int)u["rank"]).FirstOrDefault();
				foreach (JToken band in Table("PvpDB")["pvpTournyRewards"].Where(r => (int)r["tier"] == (int)ended["tier"] && rank >= (int)r["rankMin"] && rank <= (int)r["rankMax"]))
					foreach (JToken reward in band["rewards"]) GrantItem(user, (int)reward["itemID"], (int)reward["quantity"], changes);
			}
			user.pvpBrawl = CurrentBrawl(user);
			Save(user);
			JObject reply = PvpReply(user, changes);
			reply["brawl"] = user.pvpBrawl;
			reply["endedBrawls"] = JArray.FromObject(user.pvpEndedBrawls);
			return reply.ToString(Formatting.None);
		}

		// Other users' defenders, nearest in trophies first; none: a team drawn from the tables.
		JObject Opponent(User user) {
			List<User> pool = m_Users.Values.Where(u => u.userID != user.userID && u.pvpDefenders.Any(id => u.units.ContainsKey(id)))
				.OrderBy(u => Math.Abs(u.numTrophies - user.numTrophies)).ThenBy(u => u.userID).ToList();
			if (pool.Count > 0) {
				User opp = pool[user.pvpOpponentIndex % pool.Count];
				var units = opp.pvpDefenders.Where(id => opp.units.ContainsKey(id)).Select(id => opp.units[id]).ToDictionary(u => u.unitID, u => PvpUnit(u));
				return JObject.FromObject(new { opp.userID, level = Level(opp), numTrophies = opp.numTrophies, opp.username, units, opp.pvpDefenders });
			}
			var rng = new Random(user.userID * 7919 + user.pvpOpponentIndex);
			List<int> classes = Table("Character").Children<JProperty>().Select(p => p.Value).Where(c => (bool)c["enabled"]).Select(c => (int)c["classID"])
				.OrderBy(c => rng.Next()).Take(Math.Max(1, Math.Min(4, user.units.Count))).ToList();
			int exp = user.units.Count == 0 ? 0 : (int)user.units.Values.Average(u => u.exp);
			var drawn = Enumerable.Range(0, classes.Count).ToDictionary(i => i + 1, i => PvpUnit(new Unit { unitID = i + 1, classID = classes[i], exp = exp }));
			return JObject.FromObject(new { userID = 0, level = Level(user), numTrophies = user.numTrophies, username = "", units = drawn });
		}

		static object PvpUnit(Unit u) {
			return new { u.unitID, u.classID, u.level, u.rank, u.exp, u.unitKeys, u.name };
		}

		JObject Opponents(User user) {
			JObject opp = Opponent(user);
			user.pvpMatchOpp = (int)opp["userID"];
			JObject reply = PvpReply(user);
			reply["oppData"] = new JArray(opp);
			reply["refreshCount"] = user.pvpRefreshCount;
			return reply;
		}

		[Cmd("pvpGetOpponents")]
		string PvpGetOpponents(User user, JObject msg) {
			PvpDay(user);
			string reply = Opponents(user).ToString(Formatting.None);
			Save(user);
			return reply;
		}

		// ceil((refreshes^exponent + min) * (1 + (level - 1) * level multiplier)) coins.
		[Cmd("pvpRefreshOpponents")]
		string PvpRefreshOpponents(User user, JObject msg) {
			PvpDay(user);
			long cost = (long)Math.Ceiling((Math.Pow(user.pvpRefreshCount, Property("pvp refresh cost exponent")) + Property("pvp refresh cost min"))
				* (1 + (Level(user) - 1) * Property("pvp refresh cost player level multiplier")));
			user.currency.TryGetValue(COINS, out long coins);
			if (coins < cost) return Fail("not enough coins");
			user.currency[COINS] = coins - cost;
			user.pvpRefreshCount++;
			user.pvpOpponentIndex++;
			string reply = Opponents(user).ToString(Formatting.None);
			Save(user);
			return reply;
		}

		[Cmd("pvpSetPVPDefender")]
		string PvpSetPVPDefender(User user, JObject msg) {
			int[] ids = msg["unitIDs"]?.Values<int>().ToArray() ?? new int[0];
			if (ids.Length == 0 || ids.Any(id => !user.units.ContainsKey(id))) return Fail("not the user's units");
			user.pvpDefenders = ids;
			Save(user);
			return Ok();
		}

		// Only the opponent offered can be fought; the match is kept until its end.
		[Cmd("pvpStartMatch")]
		string PvpStartMatch(User user, JObject msg) {
			if ((int)msg["oppID"] != user.pvpMatchOpp) return Ok(new { pvpID = 0 });
			user.pvpMatchID = ++user.pvpMatches;
			Save(user);
			return Ok(new { pvpID = user.pvpMatchID });
		}

		[Cmd("pvpEndMatch")]
		string PvpEndMatch(User user, JObject msg) {
			if (user.pvpMatchID == 0 || (int)msg["pvpID"] != user.pvpMatchID || (int)msg["oppID"] != user.pvpMatchOpp) return Fail("no match in progress");
			user.pvpMatchID = 0;
			PvpDay(user);
			bool won = (bool)msg["won"];
			User opp = user.pvpMatchOpp == 0 ? null : GetUser(user.pvpMatchOpp);
			int change = won ? WIN_TROPHIES : -Math.Min(LOSS_TROPHIES, user.numTrophies);
			int oppChange = opp == null ? 0 : won ? -Math.Min(LOSS_TROPHIES, opp.numTrophies) : WIN_TROPHIES;
			int tier = PvpTier(user.numTrophies);
			user.numTrophies += change;
			var changes = new Changes();
			if (won) {
				user.pvpDailyWins++;
				JToken chest = Table("PvpDB")["pvpWinRewards"].FirstOrDefault(r => (int)r["pvpTier"] == tier && (int)r["wins"] == user.pvpDailyWins);
				if (chest != null) GrantRecipe(user, (int)chest["craftingID"], changes);
			}
			JArray heroes = BattleLogUnits(msg["heroStates"]), enemies = BattleLogUnits(msg["enemyStates"]);
			var mine = new { units = heroes, trophyChange = change, trophies = user.numTrophies };
			if (opp != null) {
				opp.numTrophies += oppChange;
				var theirs = new { units = enemies, trophyChange = oppChange, trophies = opp.numTrophies };
				AddLog(opp, user, !won, new { user = theirs, opp = mine });
				Save(opp);
			}
			AddLog(user, opp, won, new { user = mine, opp = new { units = enemies, trophyChange = oppChange, trophies = opp?.numTrophies ?? 0 } });
			Save(user);
			return PvpReply(user, changes).ToString(Formatting.None);
		}

		// The states the game sends: {x: classID, y: level, z: health left, w: power} a unit.
		static JArray BattleLogUnits(JToken states) {
			return new JArray((states ?? new JArray()).Select(s => JObject.FromObject(new { classID = (int)s["x"], lvl = (int)s["y"], hpPct = (float)s["z"], power = (int)s["w"] })));
		}

		void AddLog(User user, User opp, bool won, object sides) {
			user.pvpLogs.Insert(0, new PvpLog { oppID = opp?.userID ?? 0, status = won ? 1 : 0, endTime = NowSeconds(), username = opp?.username ?? "", userlevel = opp == null ? Level(user) : Level(opp), json = JsonConvert.SerializeObject(sides) });
			if (user.pvpLogs.Count > LOGS_KEPT) user.pvpLogs.RemoveAt(LOGS_KEPT);
		}

		[Cmd("pvpGetLogs")]
		string PvpGetLogs(User user, JObject msg) {
			return Ok(new { PVPLogs = user.pvpLogs });
		}
	}
}
