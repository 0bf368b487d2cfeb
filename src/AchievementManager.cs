/*
 * Tracks per-user achievement counts in a dictionary saved as JSON in BlitzPlayerPrefs under
 * "achievementProgress" plus the user ID. LoadPlayerAchievementProgress must run before reads,
 * since GetActiveAchievementsAsQuests returns nothing until it has, while RecordProgress loads on
 * demand. Counts become percentages against each GSAchievement's num, with num below 1 treated as
 * 1 so division never hits zero. Reset clears the load so the next call reads the current user's
 * key again.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// The player's achievement progress (counts towards each GSAchievement's num), kept per user in
/// BlitzPlayerPrefs, told to the server with the goal-progress message and reported to the social
/// platform when signed in.
/// </summary>
public class AchievementManager : Singleton<AchievementManager> {
	const string PREF_KEY = "achievementProgress";

	Dictionary<string, int> m_Progress = new Dictionary<string, int>();
	bool m_Loaded;
	/// <summary>
	/// Saves go to the key captured at load, so they stay with the loaded user even if the current
	/// user changes afterwards.
	/// </summary>
	string m_LoadedKey;

	string PrefKey() {
		return PREF_KEY + (BlitzHelper.currentUser != null ? BlitzHelper.currentUser.ID.ToString() : "0");
	}

	public void LoadPlayerAchievementProgress() {
		m_LoadedKey = PrefKey();
		m_Progress = new Dictionary<string, int>();
		string json = BlitzPlayerPrefs.GetString(m_LoadedKey);
		if (!string.IsNullOrEmpty(json)) {
			try {
				m_Progress = JsonConvert.DeserializeObject<Dictionary<string, int>>(json) ?? new Dictionary<string, int>();
			}
			catch (JsonException e) {
				Debug.LogError("AchievementManager: unreadable saved progress: " + e.Message);
			}
		}
		m_Loaded = true;
	}

	public bool IsPlayerProgressLoaded() {
		return m_Loaded;
	}

	static Dictionary<string, GSAchievement> Table() {
		return GSStaticData<GSAchievement>.data ?? new Dictionary<string, GSAchievement>();
	}

	public Achievement GetAchievement(string achievementID) {
		GSAchievement a;
		if (!Table().TryGetValue(achievementID, out a)) {
			return null;
		}
		int count;
		m_Progress.TryGetValue(achievementID, out count);
		int num = Mathf.Max(1, a.num);
		// Example: num 5 and count 3 give 60 and not complete; a saved count above num still caps
		// at 100.
		return Achievement.FromStaticAchievement(a, Mathf.Clamp01((float)count / num) * 100f, count >= num);
	}

	/// <summary>The achievements not yet complete, as quests (progress 0..1).</summary>
	public List<ActiveQuest> GetActiveAchievementsAsQuests() {
		if (!m_Loaded) {
			return new List<ActiveQuest>();
		}
		return Table().Keys.Select(GetAchievement).Where(a => a != null && !a.completed)
			.Select(Achievement.ActiveQuestFromAchievement).ToList();
	}

	/// <summary>Adds amount towards the achievement, saves, tells the server and reports the new percentage.</summary>
	public void RecordProgress(string achievementID, int amount) {
		if (string.IsNullOrEmpty(achievementID) || amount == 0) {
			return;
		}
		if (!m_Loaded) {
			LoadPlayerAchievementProgress();
		}
		GSAchievement a;
		if (!Table().TryGetValue(achievementID, out a)) {
			Debug.LogWarning("AchievementManager: unknown achievement " + achievementID);
			return;
		}
		int num = Mathf.Max(1, a.num);
		int count;
		m_Progress.TryGetValue(achievementID, out count);
		// Clamped to 0..num: num 10, count 8, amount 5 stores 10; negative amounts lower the
		// count, never below 0.
		count = Mathf.Clamp(count + amount, 0, num);
		m_Progress[achievementID] = count;
		BlitzPlayerPrefs.SetString(m_LoadedKey ?? PrefKey(), JsonConvert.SerializeObject(m_Progress));
		// The server gets the 0..1 fraction, while the social platform gets a 0..100 percentage.
		ServerManager.Instance.SendMSG_setDailyGoalProgress(new[] { new ServerManager.GoalProgressObj(-1, (float)count / num) { achievementID = achievementID } }, null);

		if (Social.localUser != null && Social.localUser.authenticated) {
			Social.ReportProgress(achievementID, 100.0 * count / num, ok => { });
		}
	}

	public override void Reset() {
		m_Progress = new Dictionary<string, int>();
		m_Loaded = false;
		m_LoadedKey = null;
	}
}
