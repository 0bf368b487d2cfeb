/*
 * Tracks reset timers by caching each type's last reset timestamp in PlayerPrefs under
 * "RESETPREF_" plus the enum name. TryResetableAction asks the server to perform a reset action
 * when no timestamp is cached or the cached timer has run out. A static pending list stops a
 * second request for a type while one is in flight. Replies go through CacheServerTimeResponse,
 * which writes the timestamps, raises OnTimersUpdated and refreshes upgrade notifications.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

public class ResetTimerManager
{
    public static readonly int DAILY_SUMMON_KEY_ID = 210;

    public static readonly string dailyRewardPrefKey = "RESETPREF_DAILYREWARD";


    public enum ResetType
    {
        freeSummon = 1,
        dailyReward = 2,
        newBuyerPack = 3
    }

    public class ResetTime
    {
        public int ID;
        public long lastResetTS;

        public ResetTime(int ID, long lastResetTS)
        {
            this.ID = ID;
            this.lastResetTS = lastResetTS;
        }
    }

    public delegate void TimersUpdated(ResetTime[] newTimes);
    public static event TimersUpdated OnTimersUpdated;


    /// <summary>
    /// An entry is removed when its reply arrives, null or not, so a failed call does not block
    /// later tries.
    /// </summary>
    static List<ResetType> activeActionTries = new List<ResetType>();

	public class DailyRewardJsonObject
	{
		public int dailyRewardID;
		public int dayClaimed;
		public int startTs;
		public string GSSummonKeyID;
	}

    public static bool TryingResetableAction(ResetType type)
    {
        return activeActionTries.Contains(type);
    }

    /// <summary>
    /// Does nothing during the tutorial. The callback runs only for a non-null response.
    /// </summary>
    static void TryResetableAction(ResetType type, Action actionResetCallback = null)
    {
        if (IntroTutorialManager.isTutorial || activeActionTries.Contains(type))
            return;

        if (!PlayerPrefs.HasKey("RESETPREF_" + type.ToString()))
        {
            activeActionTries.Add(type);
            ServerManager.Instance.SendMSG_doResetableAction(type, (ServerObjects.ServerObj_Response resp) =>
            {
                if (activeActionTries.Contains(type))
                    activeActionTries.Remove(type);
                if (resp != null)
                {
                    if (resp.resetTimers != null)
                    {
                        CacheServerTimeResponse(resp.resetTimers);

                        // Only this first-request branch makes an open hero summoner menu recheck
                        // its keys.
                        menu_HeroSummoner heroSummonerMenu = UnityEngine.Object.FindObjectOfType<menu_HeroSummoner>();
                        if (heroSummonerMenu != null)
                        {
                            heroSummonerMenu.ForceCheckKeys();
                        }
                    }
                    if (actionResetCallback != null)
                        actionResetCallback();
                }
            });
        }
        else if (TimeTillNextReset(type) <= 0)
        {
            // Reached when a timestamp is cached and TimeTillNextReset is zero or less.
            activeActionTries.Add(type);
            ServerManager.Instance.SendMSG_doResetableAction(type, (ServerObjects.ServerObj_Response resp) =>
            {
                if (activeActionTries.Contains(type))
                    activeActionTries.Remove(type);
                if (resp != null)
                {
                    if (resp.resetTimers != null)
                        CacheServerTimeResponse(resp.resetTimers);
                    if (actionResetCallback != null)
                        actionResetCallback();
                }
            });
        }
    }

    public static int GetSecsTillNextDailyReward()
    {   
		if (BlitzPlayerPrefs.HasKey(dailyRewardPrefKey))
		{
        	string data = BlitzPlayerPrefs.GetString(dailyRewardPrefKey);
            DailyRewardJsonObject dailyRewardJsonObject = JsonConvert.DeserializeObject<DailyRewardJsonObject>(BlitzPlayerPrefs.GetString(dailyRewardPrefKey));
            // Due dayClaimed whole days after startTs: startTs 1000 and dayClaimed 2 give 1000 +
            // 172800 = 173800.
            return (int)DBTimeHelper.SecondsUntilTimestamp(dailyRewardJsonObject.startTs + (dailyRewardJsonObject.dayClaimed) * 24 * 60 * 60);
		}
		else
		{
			// -10 means there is no stored daily reward data.
			return -10;
		}
    }

    public static void DailyKeyTimeCheck(Action actionResetCallback = null)
    {
        if (BlitzHelper.currentUser.GetLevel() < 3)
            return;

        if (!BlitzHelper.currentUser.HasItems(new Dictionary<int, int>() { { DAILY_SUMMON_KEY_ID, 1 } }))
            TryResetableAction(ResetType.freeSummon, actionResetCallback);
    }

    public static int GetNewBuyerPackTimeLeft()
    {
        // Also returns -10 below when a first request has just been sent instead of a time.
        if (BlitzHelper.currentUser.keys.ContainsKey(DB.ResetTimeDB.GetResetTime((int)ResetType.newBuyerPack).disableKey))
            return -10;

        if (!PlayerPrefs.HasKey("RESETPREF_" + ResetType.newBuyerPack.ToString()))
        {
            TryResetableAction(ResetType.newBuyerPack, null);
        }
        else
            return TimeTillNextReset(ResetType.newBuyerPack);
        return -10;
    }

    public static int TimeTillNextReset(ResetType resetType)
    {
        int lastRest = (int)DBTimeHelper.SecondsUntilTimestamp(PlayerPrefs.GetInt("RESETPREF_" + resetType.ToString(), 0));
        // For a period of 86400 and a SecondsUntilTimestamp value of -3600, the result is 82800;
        // with no cached stamp, 0 is passed.
        return DB.ResetTimeDB.GetResetTime((int)resetType).sec + lastRest;
    }

    static void CacheServerTimeResponse(ResetTime[] resetTimes)
    {
        for (int i = 0; i < resetTimes.Length; i++)
        {
            ResetType type = (ResetType)resetTimes[i].ID;
            // The long is cast to int, and an ID outside the enum gets a key that uses its number
            // as the name.
            PlayerPrefs.SetInt("RESETPREF_" + type.ToString(), (int)resetTimes[i].lastResetTS);
        }
        if (OnTimersUpdated != null)
            OnTimersUpdated(resetTimes);

        NotificationManager.UpdateUpgradeNotifications();
    }
}
