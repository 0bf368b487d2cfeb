// Stand-in for the game's server: daily goals and achievements, the daily reward, mail, challenge
// events and rich push notifications, by plain rules from the stored user and the game's tables.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer {
	// A goal of the day as the client reads it (ActiveQuest): ID of this goal, questID of its
	// QuestDB_DailyQuests row, progress 0..1.
	public class DailyGoal {
		public int ID;
		public int questID;
		public int expireTs;
		public float progress;
	}

	// The daily reward cycle, sent to the client as dailyRewardJson.
	public class DailyRewardState {
		public int dailyRewardID;
		public int dayClaimed;
		public int startTs;
	}

	public partial class User {
		public List<DailyGoal> dailyGoals = new List<DailyGoal>();
		public long dailyGoalsDay = -1;
		public int lastGoalID;
		public Dictionary<string, float> achievements = new Dictionary<string, float>();
		public DailyRewardState dailyReward;
		public List<JObject> mail = new List<JObject>();
		public Dictionary<string, JObject> richNotifications = new Dictionary<string, JObject>();
		public List<string> challengeEventBattlesRewardsCollected = new List<string>();
	}

	public partial class Server {
		public const int GOALS_A_DAY = 3, DAILY_REWARD = 2, HERO_ITEM_CATEGORY = 3;

		// The goals of the (UTC) day: on a new day, up to GOALS_A_DAY rows of QuestDB_DailyQuests for
		// the user's level, drawn by weight; a goal leaves the list once finished and rewarded.
		List<DailyGoal> TodaysGoals(User user) {
			long day = NowMs() / 1000 / DAY_SECONDS;
			if (user.dailyGoalsDay == day) return user.dailyGoals;
			user.dailyGoalsDay = day;
			user.dailyGoals.Clear();
			int level = Level(user);
			List<JToken> rows = Table("QuestDB_DailyQuests").Children<JProperty>().Select(p => p.Value)
				.Where(q => (int)q["minLvl"] <= level && level <= (int)q["maxLvl"] && (int)q["weight"] > 0).ToList();
			var random = new Random((int)(user.userID * 7919 + day));
			while (rows.Count > 0 && user.dailyGoals.Count < GOALS_A_DAY) {
				int pick = random.Next(rows.Sum(q => (int)q["weight"]));
				JToken row = rows.First(q => (pick -= (int)q["weight"]) < 0);
				rows.Remove(row);
				user.dailyGoals.Add(new DailyGoal { ID = ++user.lastGoalID, questID = (int)row["ID"], expireTs = (int)((day + 1) * DAY_SECONDS) });
			}
			Save(user);
			return user.dailyGoals;
		}

		[Cmd("getDailyQuests")]
		string GetDailyQuests(User user, JObject msg) {
			return Ok(new { activeQuests = TodaysGoals(user) });
		}

		// Stores each goal's progress (an achievement's under its id); a goal that reaches 1 gives its
		// rewardItemIDs once and leaves the day's list. Goals no longer listed are passed over.
		[Cmd("setDailyGoalProgress")]
		string SetDailyGoalProgress(User user, JObject msg) {
			TodaysGoals(user);
			var itemsAdded = new List<object>();
			var unitsAdded = new Dictionary<int, Unit>();
			foreach (JToken entry in msg["progress"]) {
				float progress = Math.Max(0f, Math.Min(1f, (float)entry["progress"]));
				string achievementID = (string)entry["achievementID"];
				if (!string.IsNullOrEmpty(achievementID)) {
					user.achievements[achievementID] = progress;
					continue;
				}
				DailyGoal goal = user.dailyGoals.FirstOrDefault(g => g.ID == (int)entry["questID"]);
				if (goal == null) continue;
				goal.progress = progress;
				if (progress < 0.9999f) continue;
				user.dailyGoals.Remove(goal);
				JToken row = Table("QuestDB_DailyQuests")[goal.questID.ToString()];
				GiveRewardItems(user, row["rewardItemIDs"].Values<int>(), itemsAdded, unitsAdded);
			}
			Save(user);
			return Ok(new { itemsAdded, unitsAdded });
		}

		// One of each item; an item of the hero category gives the hero of its first attribute's val1.
		void GiveRewardItems(User user, IEnumerable<int> itemIDs, List<object> itemsAdded, Dictionary<int, Unit> unitsAdded) {
			foreach (int itemID in itemIDs) {
				JToken item = Table("ItemDB_Items")[itemID.ToString()];
				if (item != null && (int)item["category"] == HERO_ITEM_CATEGORY) {
					JToken attribute = Table("ItemDB_ItemAttributes").First(a => (int)a["itemID"] == itemID);
					Unit unit = AddUnit(user, (int)attribute["val1"]);
					unitsAdded[unit.unitID] = unit;
					continue;
				}
				user.items[itemID] = Count(user.items, itemID) + 1;
				itemsAdded.Add(new { itemID, quantity = 1 });
			}
		}

		// The daily reward: due once dayClaimed periods (ResetTimeDB) have passed since the cycle's
		// start; a claim gives that day's ItemDB_DailyItemRewards. After the cycle's last day the next
		// claim starts the next dailyRewardID (or the first again) from now.
		string ClaimDailyReward(User user, JToken resetRow) {
			long now = NowMs() / 1000;
			DailyRewardState state = user.dailyReward;
			var itemsAdded = new List<object>();
			var unitsAdded = new Dictionary<int, Unit>();
			if (state == null || now >= state.startTs + (long)state.dayClaimed * (int)resetRow["sec"]) {
				List<JToken> rewards = Table("ItemDB_DailyItemRewards").ToList();
				Func<int, int, bool> has = (id, day) => rewards.Any(r => (int)r["dailyRewardID"] == id && (int)r["day"] == day);
				if (state == null || !has(state.dailyRewardID, state.dayClaimed + 1)) {
					int next = state != null && has(state.dailyRewardID + 1, 1) ? state.dailyRewardID + 1 : 1;
					state = user.dailyReward = new DailyRewardState { dailyRewardID = next, startTs = (int)now };
				}
				state.dayClaimed++;
				GiveRewardItems(user, rewards.Where(r => (int)r["dailyRewardID"] == state.dailyRewardID && (int)r["day"] == state.dayClaimed).Select(r => (int)r["itemID"]), itemsAdded, unitsAdded);
				user.resetTimers[DAILY_REWARD] = now;
				Save(user);
			}
			user.resetTimers.TryGetValue(DAILY_REWARD, out long last);
			return Ok(new { resetTimers = new[] { new { ID = DAILY_REWARD, lastResetTS = last } }, itemsAdded, unitsAdded, dailyRewardJson = JsonConvert.SerializeObject(state) });
		}

		// A won challenge event battle gives its reward item once, marked collected.
		void CollectEventBattleRewards(User user, int battleID, JArray itemsAdded) {
			var added = new List<object>();
			foreach (JToken row in Table("ChallengeEventBattle")?.Children<JProperty>().Select(p => p.Value) ?? Enumerable.Empty<JToken>()) {
				if ((int)row["battleID"] != battleID || user.challengeEventBattlesRewardsCollected.Contains((string)row["id"])) continue;
				user.challengeEventBattlesRewardsCollected.Add((string)row["id"]);
				GiveRewardItems(user, new[] { (int)row["rewardItemID"] }, added, new Dictionary<int, Unit>());
			}
			foreach (object item in added) itemsAdded.Add(JObject.FromObject(item));
		}

		[Cmd("getMail")]
		string GetMail(User user, JObject msg) {
			return Ok(new { mail = user.mail });
		}

		// The login's eventData: the enabled schedules (a personal one starts its hours after the
		// user's creation) with the challenge events, their battles and those whose reward is collected.
		object EventData(User user) {
			var schedule = new JObject();
			foreach (JProperty p in Table("Schedule")?.Children<JProperty>() ?? Enumerable.Empty<JProperty>()) {
				var s = (JObject)p.Value.DeepClone();
				if (!(bool)s["enabled"]) continue;
				if ((bool?)s["isPersonal"] == true) {
					DateTime start = DateTimeOffset.FromUnixTimeSeconds(user.creationTimestamp).UtcDateTime.AddHours((double)s["personalHoursAfterInstall"]);
					s["start"] = start;
					s["end"] = start.AddHours((double)s["personalDurationHours"]);
				}
				schedule[p.Name] = s;
			}
			return new { schedule, challengeEvents = Table("ChallengeEvent"), challengeEventBattles = Table("ChallengeEventBattle"), user.challengeEventBattlesRewardsCollected };
		}

		// A rich push notification is kept until its time or until cancelled.
		[Cmd("scheduleRichIOSNotification")]
		string ScheduleRichIOSNotification(User user, JObject msg) {
			string msgID = Guid.NewGuid().ToString("N");
			long pushTime = NowMs() / 1000 + (int)msg["period"];
			user.richNotifications[msgID] = new JObject { ["pushTime"] = pushTime, ["text"] = msg["text"], ["image"] = msg["image"] };
			Save(user);
			return Ok(new { pushTime, msgID });
		}

		[Cmd("cancelRichIOSNotification")]
		string CancelRichIOSNotification(User user, JObject msg) {
			user.richNotifications.Remove((string)msg["msgID"] ?? "");
			Save(user);
			return Ok();
		}
	}
}
