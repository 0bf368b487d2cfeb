/*
 * Defines the static achievement record and a player-side Achievement that adds progress.
 * QuestDataFromAchievementID turns a static achievement into a QuestDaily and caches it in a
 * static dictionary. FromStaticAchievement copies a static record field by field, and
 * ActiveQuestFromAchievement wraps an Achievement as an ActiveQuest.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using static DB.QuestDB;

[Serializable]
public class GSAchievement : GSStaticData<GSAchievement>, IStaticData
{
    public string name = Core.Str.EMPTY;
    public int goalType = -1;
    public string description = Core.Str.EMPTY;
    public int num = 1;
    public string reqProperty = Core.Str.EMPTY;
    public int reqClass = -1;
    public int reqBattleDifficulty = -1;
    public string icon = Core.Str.EMPTY;

    public GSAchievement() { }

    /// <summary>
    /// Filled by QuestDataFromAchievementID and never cleared, so callers share the cached
    /// instances.
    /// </summary>
    private static Dictionary<string, DB.QuestDB.QuestDaily> questData = new Dictionary<string, DB.QuestDB.QuestDaily>();

    public static DB.QuestDB.QuestDaily QuestDataFromAchievementID(string achievementID)
    {
        if (questData.ContainsKey(achievementID))
        {
            return questData[achievementID];
        }

        // Unknown ids return null and are not cached, so a later call checks the static data
        // again.
        if (!GSStaticData<GSAchievement>.data.ContainsKey(achievementID))
        {
            return null;
        }

        GSAchievement achievement = GSStaticData<GSAchievement>.data[achievementID];

        DB.QuestDB.QuestDaily value = new QuestDaily();
        value.goalType = achievement.goalType;
        value.num = achievement.num;
        value.reqProperty = achievement.reqProperty;
        value.reqClass = achievement.reqClass;
        value.reqBattleDifficulty = achievement.reqBattleDifficulty;
        value.icon = achievement.icon;

        // Fields with no achievement counterpart get fixed values: -1 for IDs and types, level
        // limits of 0 to int.MaxValue, and an empty name and reward list.
        value.ID = -1;
        value.type = -1;
        value.var3 = -1;
        value.minLvl = 0;
        value.maxLvl = int.MaxValue;
        value.weight = -1;
        value.displayKey = -1;
        value.smallName = Core.Str.EMPTY;
        value.rewardItemIDs = new List<int>();

        questData.Add(achievementID, value);

        return value;
    }

    public void PostProcessData()
    {

    }
}

public class Achievement : GSAchievement
{
	public float percentProgress; //out of 100
	public bool completed; // true when Achievement is 100% complete
	
	public Achievement() {}
	
	public static Achievement FromStaticAchievement(GSAchievement staticAchievement, float progress, bool completed)
	{
		// An explicit copy is used because the static record is a GSAchievement, not an
		// Achievement.
		return new Achievement() {
			id = staticAchievement.id,
			name = staticAchievement.name,
			goalType = staticAchievement.goalType,
			description = staticAchievement.description,
			num = staticAchievement.num,
			reqProperty = staticAchievement.reqProperty,
			reqClass = staticAchievement.reqClass,
			reqBattleDifficulty = staticAchievement.reqBattleDifficulty,
			icon = staticAchievement.icon,
			percentProgress = progress,
			completed = completed
		};
	}

	public static ActiveQuest ActiveQuestFromAchievement(Achievement achievement)
	{
		// progress converts the 0–100 percentage to a fraction, so 45 becomes 0.45. expireTs takes
		// the largest int, and both IDs are -1.
		return new ActiveQuest{
			achievementID = achievement.id,
			expireTs = int.MaxValue,
			ID = -1,
			progress = achievement.percentProgress/100f,
			questID = -1
		};
	}

	public new void PostProcessData()
	{

	}
}
