/*
 * Holds one level's cumulative and to-next experience for each of five rarities, numbered 1 to 5,
 * with static helpers that fetch the record whose ID is "level " followed by the level number.
 */
using System;
using UnityEngine;

[Serializable]
public class GSLevelExperience : GSStaticData<GSLevelExperience>, IStaticData
{
	public int level;
	public int commonTotal;
	public int commonToNext;
	public int rareTotal;
	public int rareToNext;
	public int veryRareTotal;
	public int veryRareToNext;
	public int epicTotal;
	public int epicToNext;
	public int legendaryTotal;
	public int legendaryToNext;

	/// <summary>
	/// In both instance lookups, a rarity outside 1 to 5 logs an error and gives 0.
	/// </summary>
	public int toNext(int rarity)
	{
		switch (rarity)
		{
			case 1: return commonToNext;
			case 2: return rareToNext;
			case 3: return veryRareToNext;
			case 4: return epicToNext;
			case 5: return legendaryToNext;
			default:
				Debug.LogError("Unsupported rarity: " + rarity, null);
				return 0;
		};
	}

	public int total(int rarity)
	{
		switch (rarity)
		{
			case 1: return commonTotal;
			case 2: return rareTotal;
			case 3: return veryRareTotal;
			case 4: return epicTotal;
			case 5: return legendaryTotal;
			default:
				Debug.LogError("Unsupported rarity: " + rarity, null);
				return 0;
		};
	}

	public static int toNext(int level, int rarity)
	{
		GSLevelExperience exp = GSStaticData<GSLevelExperience>.ByID("level " + level);

		return exp.toNext(rarity);
	}
	
	public static int total(int level, int rarity)
	{
		GSLevelExperience exp = GSStaticData<GSLevelExperience>.ByID("level " + level);
		
		return exp.total(rarity);
	}

	/// <summary>
	/// Returns the highest level whose cumulative total for the rarity is at most experience,
	/// whatever the iteration order; totals 0, 100 and 250 with 120 experience give the level
	/// holding 100. When no level qualifies, 0 is logged and returned.
	/// </summary>
	public static int levelFromExperience(int rarity, int experience)
	{
		int currLevel = 0;

		foreach (GSLevelExperience exp in GSStaticData<GSLevelExperience>.data.Values)
		{
			if (experience >= exp.total(rarity) && exp.level > currLevel)
				currLevel = exp.level;
		}

		if (currLevel == 0)
			Debug.LogError("Could not find the level from experience for rarity " + rarity + " and experience " + experience, null);

		return currLevel;
	}
	
	public void PostProcessData()
	{}
}
