// Stand-in for the game's server: side quests. A list to pick from is drawn from SideQuestDB (the
// player's level within a quest's range, by weight) and refreshed once an interval has passed; an
// accepted quest holds its team and ends after its duration; it is decided by the team's power
// against the quest's; a speed-up costs crowns by the seconds left; collecting a won quest grants
// its reward item and experience.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer {
	public class UserSideQuest {
		public int ID;
		public int sideQuestID;
		public int endTS;
		public int complete;
		public int won;
		public int collected;
		public int slot = -1;
		public int[] units;
		public float score;
	}

	public partial class User {
		// Accepted quests until collected, and the list to pick from.
		public List<UserSideQuest> sideQuests = new List<UserSideQuest>();
		public List<UserSideQuest> sideQuestsToPickFrom = new List<UserSideQuest>();
		public long sideQuestLastRefresh;
		public int lastUserSideQuestID;
	}

	public partial class Server {
		const int SIDE_QUESTS_TO_PICK = 3;
		// The done keys of the side quest tutorial's parts (IntroTutorialManager's SIDEQUEST_PART1START..PART2END).
		static readonly int[] SIDE_QUEST_TUTORIAL_KEYS = { 7213, 7214, 7215, 7216, 7217, 7218 };

		float Property(string id) { return (float)Table("Properties")[id]["value"]; }

		// Decided the same for the same user and quest: a roll under the team's power share.
		static Random RollFor(User user, int seed) { return new Random(user.userID * 7919 + seed); }

		[Cmd("getSideQuests")]
		string GetSideQuests(User user, JObject msg) {
			return Ok(new { user.sideQuests, user.sideQuestLastRefresh });
		}

		[Cmd("getSideQuestsToPickFrom")]
		string GetSideQuestsToPickFrom(User user, JObject msg) {
			return QuestsToPickFrom(user);
		}

		[Cmd("refreshQuestsToPickFrom")]
		string RefreshQuestsToPickFrom(User user, JObject msg) {
			if (NowSeconds() < user.sideQuestLastRefresh + (long)Property("side quests refresh interval seconds")) return Fail("refresh not ready");
			user.sideQuestLastRefresh = NowSeconds();
			user.sideQuestsToPickFrom.Clear();
			return QuestsToPickFrom(user);
		}

		// Tops the list up from the quests of the player's level that are neither listed nor under way;
		// the tutorial's quest (type 4) only while the side quest tutorial's done keys are not all held.
		string QuestsToPickFrom(User user) {
			int level = Level(user);
			bool tutorialDone = SIDE_QUEST_TUTORIAL_KEYS.All(k => HasKey(user, k));
			Func<JToken, bool> pastTutorialQuest = q => tutorialDone && (int)q["type"] == 4;
			user.sideQuestsToPickFrom.RemoveAll(q => pastTutorialQuest(SideQuest(q)));
			var taken = new HashSet<int>(user.sideQuestsToPickFrom.Concat(user.sideQuests).Select(q => q.sideQuestID));
			List<JToken> open = Table("SideQuestDB").Children<JProperty>().Select(p => p.Value)
				.Where(q => !taken.Contains((int)q["ID"]) && level >= (int)q["minLvl"] && level <= (int)q["maxLvl"] && !pastTutorialQuest(q)).ToList();
			Random random = RollFor(user, user.lastUserSideQuestID);
			while (user.sideQuestsToPickFrom.Count < SIDE_QUESTS_TO_PICK && open.Count > 0) {
				int roll = random.Next(open.Sum(q => (int)q["weight"])), i = 0;
				while ((roll -= (int)open[i]["weight"]) >= 0) i++;
				user.sideQuestsToPickFrom.Add(new UserSideQuest { ID = ++user.lastUserSideQuestID, sideQuestID = (int)open[i]["ID"] });
				open.RemoveAt(i);
			}
			Save(user);
			return Ok(new { sideQuests = user.sideQuestsToPickFrom, user.sideQuestLastRefresh });
		}

		[Cmd("acceptSideQuest")]
		string AcceptSideQuest(User user, JObject msg) {
			UserSideQuest quest = user.sideQuestsToPickFrom.FirstOrDefault(q => q.ID == (int)msg["sideQuestID"]);
			int slot = (int)msg["slot"];
			int[] units = msg["unitIDs"].Values<int>().ToArray();
			var away = user.sideQuests.Where(q => q.complete == 0).SelectMany(q => q.units);
			if (quest == null) return Fail("no such quest to pick");
			if (slot < 0 || user.sideQuests.Any(q => q.slot == slot)) return Fail("slot taken");
			if (units.Length == 0 || units.Any(id => !user.units.ContainsKey(id) || away.Contains(id))) return Fail("heroes not free");
			user.sideQuestsToPickFrom.Remove(quest);
			quest.slot = slot;
			quest.units = units;
			quest.score = (float)msg["itemScore"];
			quest.endTS = NowSeconds() + (int)Math.Round((float)SideQuest(quest)["duration"] * 3600);
			user.sideQuests.Add(quest);
			Save(user);
			return Ok();
		}

		JToken SideQuest(UserSideQuest quest) { return Table("SideQuestDB")[quest.sideQuestID.ToString()]; }

		// Ends a quest: won when a roll falls under the team's power over the quest's (times the modifier).
		void Decide(User user, UserSideQuest quest) {
			double chance = quest.score * Property("side quests difficulty modifier") / (float)SideQuest(quest)["power"];
			quest.complete = 1;
			quest.won = RollFor(user, quest.ID).NextDouble() < chance ? 1 : 0;
		}

		UserSideQuest UnderWay(User user, JObject msg) {
			return user.sideQuests.FirstOrDefault(q => q.ID == (int)msg["sideQuestID"] && q.complete == 0);
		}

		[Cmd("completeSideQuest")]
		string CompleteSideQuest(User user, JObject msg) {
			UserSideQuest quest = UnderWay(user, msg);
			if (quest == null) return Fail("no such quest under way");
			if (NowSeconds() < quest.endTS) return Fail("quest not over");
			Decide(user, quest);
			Save(user);
			return Ok(new { user.sideQuests });
		}

		// Costs scale x seconds left ^ exponent crowns (at least 1), rounded up as the button shows it.
		[Cmd("hurrySideQuest")]
		string HurrySideQuest(User user, JObject msg) {
			UserSideQuest quest = UnderWay(user, msg);
			if (quest == null) return Fail("no such quest under way");
			double cost = Property("side quest speed up scale") * Math.Pow(Math.Max(0, quest.endTS - NowSeconds()), Property("side quest speed up exponent"));
			// The tutorial's quest (type 4) speeds up for free, as its frame shows.
			long crowns = (int)SideQuest(quest)["type"] == 4 ? 0 : (long)Math.Ceiling(Math.Max(1, cost));
			user.currency.TryGetValue(1, out long have);
			if (have < crowns) return Fail("not enough crowns");
			user.currency[1] = have - crowns;
			quest.endTS = NowSeconds();
			Decide(user, quest);
			Save(user);
			return Ok(new { user.sideQuests, cur = user.currency });
		}

		// Clears a finished quest from its slot; a won one gives its reward item and experience.
		[Cmd("collectSideQuest")]
		string CollectSideQuest(User user, JObject msg) {
			UserSideQuest quest = user.sideQuests.FirstOrDefault(q => q.ID == (int)msg["sideQuestID"] && q.complete == 1);
			if (quest == null) return Fail("no finished quest");
			user.sideQuests.Remove(quest);
			if (quest.won == 0) {
				Save(user);
				return Ok();
			}
			JToken row = SideQuest(quest);
			int itemID = (int)row["rewardItemID"], exp = (int)row["giveExp"];
			user.items.TryGetValue(itemID, out int have);
			user.items[itemID] = have + 1;
			user.exp += exp;
			Save(user);
			return Ok(new { itemsAdded = new[] { new { itemID, quantity = 1 } }, userExpAdded = new[] { exp } });
		}
	}
}
