/*
 * Schedules the game's local device notifications each time the app is paused.
 * ClearAndBuildLocalNotificationQueue first cancels the batch whose IDs were saved as JSON in
 * PlayerPrefs, then calls TryToNotify for each type. Each type checks user, quest, timer or brawl
 * state and calls ScheduleLocalNotification. That method builds an int ID, sends the notification
 * and records the ID in droidSessionNotificationIDs. The list is then saved under the same key, so
 * the next pause can cancel exactly those notifications. Clearing must come first, or the IDs of
 * the old batch would be lost when the key is overwritten.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class LocalNotificationManager : Singleton<LocalNotificationManager>
{
	private const string droidPrefKey = "droidNotifyPref";
	private bool permissionsReceived = false;
	private List<int> droidSessionNotificationIDs = new List<int>();
	/// <summary>
	/// Every NotificationType member has an entry here, whose number matches its enum value. The
	/// number goes into the notification ID, and a type without an entry is logged and never
	/// scheduled.
	/// </summary>
	private static readonly Dictionary<NotificationType, int> callIDs = new Dictionary<NotificationType, int>()
	{
		{ NotificationType.leaveAppWithKeys, 0 },
		{ NotificationType.leaveAppWithUnclaimedQuests, 1 },
		{ NotificationType.timeTillPVEStamMax, 2 },
		{ NotificationType.NoLoginInDays, 3 },
		{ NotificationType.DailyQuestExpireWarn, 4 },
		{ NotificationType.NewDailyHeroes, 5 },
		{ NotificationType.ProgressionReminder, 6 },
		{ NotificationType.FreeSummon, 7},
		{ NotificationType.devtest, 8},
		{ NotificationType.brawlEnding, 9},

		{ NotificationType.brawlRewardsPending, 10},
		{ NotificationType.dailyRewardsAvailable, 11},
		{ NotificationType.mysteryLetter, 12},
		{ NotificationType.questCompleted, 13},

	};

	/// <summary>
	/// Static and starting at 1; it rises with every scheduled notification and is appended to the
	/// ID, so calls made within the same tick still give different digit strings.
	/// </summary>
	static int sessionNotificationCount = 1;

	public void ClearNotificationQueue()
	{
		// The session list is emptied only when a saved batch exists.
		if (PlayerPrefs.HasKey(droidPrefKey))
		{
			List<int> oldNotificationIDs = Newtonsoft.Json.JsonConvert.DeserializeObject<List<int>>(PlayerPrefs.GetString(droidPrefKey));
			foreach (int id in oldNotificationIDs)
			{
				LocalNotification.CancelNotification(id);
			}
			PlayerPrefs.DeleteKey(droidPrefKey);
			droidSessionNotificationIDs.Clear();
		}
	}

	// Leaving the app queues the reminders.
	void OnApplicationPause(bool paused)
	{
		if (paused)
			ClearAndBuildLocalNotificationQueue();
	}

	public void ClearAndBuildLocalNotificationQueue()
	{
		ClearNotificationQueue();

		TryToNotify(NotificationType.leaveAppWithKeys);
		TryToNotify(NotificationType.leaveAppWithUnclaimedQuests);
		TryToNotify(NotificationType.DailyQuestExpireWarn);
		TryToNotify(NotificationType.brawlEnding);
		TryToNotify(NotificationType.mysteryLetter);
		TryToNotify(NotificationType.questCompleted);

		TryToNotify(NotificationType.timeTillPVEStamMax);
		TryToNotify(NotificationType.NoLoginInDays);
		TryToNotify(NotificationType.FreeSummon);

		TryToNotify(NotificationType.brawlRewardsPending);
		TryToNotify(NotificationType.dailyRewardsAvailable);

		// Nothing is written for an empty batch; since the key was already deleted, the next clear
		// then finds nothing to cancel.
		if (droidSessionNotificationIDs.Count > 0)
		{
			var notiStr = Newtonsoft.Json.JsonConvert.SerializeObject(droidSessionNotificationIDs);
			PlayerPrefs.SetString(droidPrefKey, notiStr);
		}

	}

	private void ScheduleLocalNotification(string alertHead, string alertBody, int seconds, NotificationType noticeType)
	{
		if (!callIDs.ContainsKey(noticeType))
		{
			Debug.LogError("[LOCAL NOTIFICATIONS] android ID not added to the dictionary for notificationType: " + noticeType.ToString());
			return;
		}

		// Removing the first 14 characters of an 18-digit tick count keeps its last four digits,
		// followed by the type number and the counter. Example: ticks ending 1234, type 12 and
		// counter 3 give "1234123", which is 1234123.
		string id = DateTime.UtcNow.Ticks.ToString() + callIDs[noticeType].ToString() + sessionNotificationCount.ToString();
		id = id.Remove(0, 14);

		int idint = 0;
		int.TryParse(id, out idint);

		// The long literal makes the millisecond value a long; 30 days is 2,592,000 seconds, or
		// 2,592,000,000 milliseconds, which is past int's maximum.
		LocalNotification.SendNotification(idint, seconds * 1000L, alertHead, alertBody, new Color32(255, 68, 68, 255), false, true, true, string.Empty);
		// A duplicate ID is only logged; the notification has already been sent and the list keeps
		// a single copy.
		if (droidSessionNotificationIDs.Contains(idint))
		{
			Debug.LogError("[LOCAL NOTIFICATION ANDROID] duplicate notification IDs found! id:" + idint);
		}
		else
		{
			droidSessionNotificationIDs.Add(idint);
		}
		sessionNotificationCount++;
	}

	public void RequestPermission(Action<bool> onComplete = null)
	{
	}

	private void TryToNotify(NotificationType nt)
	{
		switch (nt)
		{
			case NotificationType.devtest:
				ScheduleLocalNotification("Dark Moon", "Test notification", 10, nt);
				break;
			case NotificationType.leaveAppWithKeys:
				if (BlitzHelper.currentUser != null && BlitzHelper.currentUser.GetItemCategoryCount(DB.Core.ItemCategory.Key) > 0)
				{
					ScheduleLocalNotification(I2.Loc.ScriptLocalization.TXT_UI_GameName_DarkMoon, I2.Loc.ScriptLocalization.TXT_SCRIPTS_LocalNotifications_ForgotToSummon, MinutesToSeconds(5), nt);
				}
				break;
			case NotificationType.DailyQuestExpireWarn:
				// The loop stops at the first quest expiring within 14450 seconds. Below 9999
				// seconds the delay is its expiry minus 60, capped at 3600: 5000 gives 3600, 3000
				// gives 2940. Between 9999 and 14450 the delay stays 9999.
				bool quest = false;
				int seconds = 9999;
				if (DBTimeHelper.initialized)
				{
					if (BlitzHelper.currentUser != null && BlitzHelper.currentUser.activeQuests != null && BlitzHelper.currentUser.activeQuests.Length > 0)
					{
						foreach (ActiveQuest aq in BlitzHelper.currentUser.activeQuests)
						{
							float secondsUntilExpiry = DBTimeHelper.SecondsUntilTimestamp(aq.expireTs);
							if (secondsUntilExpiry < 14450)
							{
								quest = true;
								if (secondsUntilExpiry < seconds)
								{
									seconds = (int)Mathf.Min(secondsUntilExpiry - 60, 60 * 60);
								}
								break;
							}
						}
					}
					if (quest)
						ScheduleLocalNotification(I2.Loc.ScriptLocalization.TXT_UI_GameName_DarkMoon, I2.Loc.ScriptLocalization.TXT_SCRIPTS_LocalNotifications_DailyGoalsTimeIsAlmostUp, seconds, nt);
				}
				break;
			case NotificationType.leaveAppWithUnclaimedQuests:
				if (BlitzHelper.currentUser != null)
				{
					bool hasUnclaimedQuest = false;

					// An active quest counts as unclaimed once its progress reaches 1 or more.
					for (int i = 0; BlitzHelper.currentUser.activeQuests != null && i < BlitzHelper.currentUser.activeQuests.Length; i++)
					{
						if (BlitzHelper.currentUser.activeQuests[i].progress >= 1f)
						{
							hasUnclaimedQuest = true;
							break;
						}
					}
					if (hasUnclaimedQuest)
					{
						ScheduleLocalNotification(I2.Loc.ScriptLocalization.TXT_UI_GameName_DarkMoon, I2.Loc.ScriptLocalization.TXT_SCRIPTS_LocalNotifications_ForgotToClaimDailyGoal, MinutesToSeconds(5), nt);
					}
				}
				break;
			case NotificationType.FreeSummon:
				if (DBTimeHelper.initialized)
				{
					float fs = ResetTimerManager.TimeTillNextReset(ResetTimerManager.ResetType.freeSummon);
					// A free summon reset 60 seconds away or less is not scheduled.
					if (fs > 60f)
					{
						ScheduleLocalNotification(I2.Loc.ScriptLocalization.TXT_UI_GameName_DarkMoon, I2.Loc.ScriptLocalization.TXT_SCRIPTS_LocalNotifications_FreeSummonKey, (int)fs, nt);
					}
				}
				break;
			case NotificationType.timeTillPVEStamMax:
				if (BlitzHelper.currentUser != null)
				{
					float s = Singleton<StaminaManager>.Instance.GetSecondsUntilFullStam();

					if (s > 10)
					{
						ScheduleLocalNotification(I2.Loc.ScriptLocalization.TXT_UI_GameName_DarkMoon, I2.Loc.ScriptLocalization.TXT_SCRIPTS_LocalNotifications_EnergyIsFull, (int)s, nt);
					}
				}
				break;
			case NotificationType.NoLoginInDays:
				if (BlitzHelper.currentUser != null)
				{
					string message = Core.Str.EMPTY;
					// Battle IDs 107 to 707 are checked in this order, and the first one whose
					// winKey the user does not hold picks the message; if none qualifies, the
					// generic text is used.
					if (DB.BattleDB.s_Battles.ContainsKey(107) && !BlitzHelper.currentUser.keys.ContainsKey(DB.BattleDB.s_Battles[107].winKey))
					{
						message = I2.Loc.ScriptLocalization.TXT_SCRIPTS_LocalNotifications_NoLoginSkein;
					}
					else if (DB.BattleDB.s_Battles.ContainsKey(207) && !BlitzHelper.currentUser.keys.ContainsKey(DB.BattleDB.s_Battles[207].winKey))
					{
						message = I2.Loc.ScriptLocalization.TXT_SCRIPTS_LocalNotifications_NoLoginCaerholme;
					}
					else if (DB.BattleDB.s_Battles.ContainsKey(307) && !BlitzHelper.currentUser.keys.ContainsKey(DB.BattleDB.s_Battles[307].winKey))
					{
						message = I2.Loc.ScriptLocalization.TXT_SCRIPTS_LocalNotifications_NoLoginTumledowns;
					}
					else if (DB.BattleDB.s_Battles.ContainsKey(407) && !BlitzHelper.currentUser.keys.ContainsKey(DB.BattleDB.s_Battles[407].winKey))
					{
						message = I2.Loc.ScriptLocalization.TXT_SCRIPTS_LocalNotifications_NoLoginStormfurBay;
					}
					else if (DB.BattleDB.s_Battles.ContainsKey(507) && !BlitzHelper.currentUser.keys.ContainsKey(DB.BattleDB.s_Battles[507].winKey))
					{
						message = I2.Loc.ScriptLocalization.TXT_SCRIPTS_LocalNotifications_NoLoginTrelis;
					}
					else if (DB.BattleDB.s_Battles.ContainsKey(607) && !BlitzHelper.currentUser.keys.ContainsKey(DB.BattleDB.s_Battles[607].winKey))
					{
						message = I2.Loc.ScriptLocalization.TXT_SCRIPTS_LocalNotifications_NoLoginFenlands;
					}
					else if (DB.BattleDB.s_Battles.ContainsKey(707) && !BlitzHelper.currentUser.keys.ContainsKey(DB.BattleDB.s_Battles[707].winKey))
					{
						message = I2.Loc.ScriptLocalization.TXT_SCRIPTS_LocalNotifications_NoLoginIbrim;
					}
					else
					{
						message = I2.Loc.ScriptLocalization.TXT_SCRIPTS_LocalNotifications_NoLoginGeneric;
					}

					// One notification per entry, all with the same message; DaysToSeconds(3) is
					// 259200 seconds.
					int[] daysInAdvance = { 3, 5, 7, 10, 14, 20, 30 };

					foreach (int day in daysInAdvance)
					{
						ScheduleLocalNotification(I2.Loc.ScriptLocalization.TXT_UI_GameName_DarkMoon, message, DaysToSeconds(day), nt);
					}
				}
				break;
			case NotificationType.brawlEnding:
				// Both brawl types require a level strictly above the pvp unlock level and only
				// schedule inside the GetBrawl callback. This one fires at the brawl's end when it
				// is at most 7200 seconds away.
				if (BlitzHelper.currentUser != null && BlitzHelper.currentUser.GetLevel() > GSLevelUnlock.ByFeature("pvp"))
				{
					Singleton<BrawlManager>.Instance.GetBrawl(delegate (Brawl brawl)
					{
						if (brawl != null && (int)brawl.secondsUntilEnd <= 7200)
						{
							ScheduleLocalNotification(I2.Loc.ScriptLocalization.TXT_UI_GameName_DarkMoon, I2.Loc.ScriptLocalization.TXT_SCRIPTS_LocalNotifications_BrawlEndingSoon, (int)brawl.secondsUntilEnd, nt);
						}
					}, false);
				}
				break;
			case NotificationType.brawlRewardsPending:
				if (BlitzHelper.currentUser != null && BlitzHelper.currentUser.GetLevel() > GSLevelUnlock.ByFeature("pvp"))
				{
					Singleton<BrawlManager>.Instance.GetBrawl(delegate (Brawl brawl)
					{
						// Only when the brawl ends in under 2 seconds; the notification then fires
						// 5 seconds after the end.
						if (brawl != null && (int)brawl.secondsUntilEnd < 2)
						{
							ScheduleLocalNotification(I2.Loc.ScriptLocalization.TXT_UI_GameName_DarkMoon, I2.Loc.ScriptLocalization.TXT_SCRIPTS_LocalNotifications_BrawlRewardsAvailable, (int)brawl.secondsUntilEnd + 5, nt);
						}
					}, false);
				}
				break;
			case NotificationType.dailyRewardsAvailable:
				if (BlitzHelper.currentUser != null && !IntroTutorialManager.isTutorial)
				{
					if (ResetTimerManager.GetSecsTillNextDailyReward() > 0)
					{
						ScheduleLocalNotification(I2.Loc.ScriptLocalization.TXT_UI_GameName_DarkMoon, I2.Loc.ScriptLocalization.TXT_SCRIPTS_LocalNotifications_DailyRewardsAvailable, ResetTimerManager.GetSecsTillNextDailyReward() + 5, nt);
					}
				}
				break;
			case NotificationType.mysteryLetter:
				if (BlitzHelper.currentUser != null)
				{
					// creationTimestamp is read as Unix seconds. An account created 3600 seconds
					// ago gets a notification 82800 seconds from now, at its one-day mark; older
					// accounts get none.
					DateTime userCreationTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(BlitzHelper.currentUser.creationTimestamp);
					int delta = Mathf.FloorToInt((float)(DBTimeHelper.GetCurrentDBDateTime() - userCreationTime).TotalSeconds);
					if (delta < 86400)
					{
						ScheduleLocalNotification(I2.Loc.ScriptLocalization.TXT_UI_GameName_DarkMoon, I2.Loc.ScriptLocalization.TXT_SCRIPTS_LocalNotifications_MysteriousLetter, (86400 - delta), nt);
					}
				}
				break;
			case NotificationType.questCompleted:
				if (Singleton<SideQuestManager>.Instance != null && Singleton<SideQuestManager>.Instance.userSideQuests != null)
				{
					foreach (ServerObjects.UserSideQuest userSideQuest in Singleton<SideQuestManager>.Instance.userSideQuests)
					{
						// One notification per side quest, set for the quest's endTS.
						int secondsUntilQuestEnd = userSideQuest.endTS - (int)DBTimeHelper.GetCurrentDBTimestamp();

						Debug.Log("Scheduling a quest completed notifcation for sideQuestID: " + userSideQuest.sideQuestID);
						ScheduleLocalNotification(I2.Loc.ScriptLocalization.TXT_UI_GameName_DarkMoon, I2.Loc.ScriptLocalization.TXT_SCRIPTS_LocalNotifications_QuestCompleted, secondsUntilQuestEnd, nt);
					}
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// MinutesToSeconds(5) gives the 300-second delay used by the two leave-app reminders.
	/// </summary>
	private int MinutesToSeconds(int m)
	{
		return m * 60;
	}
	private int HoursToSeconds(int h)
	{
		return h * 60 * 60;
	}
	/// <summary>
	/// Converts through hours: 24 times d hours, then times 3600.
	/// </summary>
	private int DaysToSeconds(int d)
	{
		return HoursToSeconds(d * 24);
	}

	private enum NotificationType
	{
		leaveAppWithKeys = 0,
		leaveAppWithUnclaimedQuests = 1,
		timeTillPVEStamMax = 2,
		NoLoginInDays = 3,
		DailyQuestExpireWarn = 4,
		NewDailyHeroes = 5,
		ProgressionReminder = 6,
		FreeSummon = 7,
		devtest = 8,
		brawlEnding = 9,
		brawlRewardsPending = 10,
		dailyRewardsAvailable = 11,
		mysteryLetter = 12,
		questCompleted = 13,
	}

}
