using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// A hero class row of the Character table. BattleDB copies rows with GetFields(), so this class
/// has no public static or const fields (the rarity names are a property).
/// </summary>
[Serializable]
public class GSCharacter : GSStaticData<GSCharacter>, IStaticData
{
	public int classID;
	public string name;
	public string displayName;
	/// <summary>1 common, 2 rare, 3 very rare, 4 epic, 5 legendary.</summary>
	public int rarity = 1;
	public bool enabled = true;
	public string race;
	public string affinity;
	public string affinityImage;
	public string story;
	public string image;
	public string imageBoss;
	public string resourceName;
	public string skillID1;
	public string skillID2;
	public string skillID3;
	public string skillID4;
	public string skillID5;
	public string skillID6;
	public bool skillsOverridden;

	public string localizedName;
	public string localizedDisplayName;
	public string localizedRace;
	public string localizedAffinity;
	public string localizedStory;
	public string localizedRarityName;

	static readonly string[] s_RarityNames = { "None", "Common", "Rare", "Very Rare", "Epic", "Legendary" };

	/// <summary>Rarity names by number: 1 "Common" .. 5 "Legendary" (0 is unused).</summary>
	public static string[] rarityNames { get { return s_RarityNames; } }

	/// <summary>Rarity number of a name, case-insensitively; 0 when unknown.</summary>
	public static int rarityNumberForName(string rarityName)
	{
		if (string.IsNullOrEmpty(rarityName))
			return 0;
		for (int i = 1; i < s_RarityNames.Length; i++)
			if (string.Equals(s_RarityNames[i], rarityName.Trim(), StringComparison.OrdinalIgnoreCase))
				return i;
		return 0;
	}

	static Dictionary<string, GSCharacter> s_IndexedData;
	static Dictionary<int, GSCharacter> s_ByClassID;

	/// <summary>The enabled or disabled row of a class; null when no row has it.</summary>
	public static GSCharacter ByClassID(int classID)
	{
		Dictionary<string, GSCharacter> rows = data;
		if (rows == null)
			return null;
		if (s_ByClassID == null || !ReferenceEquals(s_IndexedData, rows)) {
			s_ByClassID = new Dictionary<int, GSCharacter>();
			foreach (GSCharacter c in rows.Values)
				if (!s_ByClassID.ContainsKey(c.classID))
					s_ByClassID[c.classID] = c;
			s_IndexedData = rows;
		}
		GSCharacter found;
		return s_ByClassID.TryGetValue(classID, out found) ? found : null;
	}

	/// <summary>The class whose hero piece (rank-up token) is this item.</summary>
	public static GSCharacter ByTokenID(int itemID)
	{
		int classID = DB.ClassDB.GetRankupItemClass(itemID);
		return classID > 0 ? ByClassID(classID) : null;
	}

	[JsonIgnore]
	public GSCharacter classInfo { get { return ByClassID(classID) ?? this; } }

	[JsonIgnore]
	public string rarityName { get { return rarity >= 0 && rarity < s_RarityNames.Length ? s_RarityNames[rarity] : string.Empty; } }

	[JsonIgnore]
	public Color rarityColor { get { return ColorConstants.RarityColor(rarity); } }

	[JsonIgnore]
	public string rarityIcon { get { return "Ico_Rarity_" + rarityName.Replace(" ", string.Empty); } }

	[JsonIgnore]
	public virtual string localizedDisplayRarity { get { return localizedRarityName; } }

	static string RarityTerm(int rarity)
	{
		switch (rarity) {
			case 1: return "Data_ENUM_Common";
			case 2: return "Data_ENUM_Rare";
			case 3: return "Data_ENUM_VeryRare";
			case 4: return "Data_ENUM_Epic";
			case 5: return "Data_ENUM_Legendary";
			default: return string.Empty;
		}
	}

	static string Loc(string term)
	{
		return string.IsNullOrEmpty(term) ? term : LocUtil.Localize(term);
	}

	public void PostProcessData()
	{
		localizedName = Loc(name);
		localizedDisplayName = Loc(string.IsNullOrEmpty(displayName) ? name : displayName);
		localizedRace = Loc(race);
		localizedAffinity = Loc(affinity);
		localizedStory = Loc(story);
		string rarityTerm = RarityTerm(rarity);
		localizedRarityName = string.IsNullOrEmpty(rarityTerm) ? rarityName : LocUtil.Localize(rarityTerm);
		if (localizedRarityName == rarityTerm)
			localizedRarityName = rarityName;
	}
}
