/*
 * Holds a static pet definition with its name, rarity, skill and asset fields, plus values derived
 * from them. staticSkill looks up the skill by ID once and caches it. rarityColor and rarityIcon
 * are recomputed from the rarity string on each read. ByItemID indexes all loaded pets by itemID
 * on its first successful call. PostProcessData localizes the name, and the rarity through a fixed
 * table of keys.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Represents a pet drop.
/// </summary>
[System.Serializable]
public class GSPet : GSStaticData<GSPet>, IStaticData {

	public int itemID;
	public string name;
	public string race;
	public string rarity;
	public string skill;
	public string image;
	public string prefab;
	public float prefabYOffset;

	public string localizedName;
	public string localizedRarity;

	[JsonIgnore]
	private static Dictionary<int, GSPet> byItemID = null;

	[JsonIgnore]
	private GSSkill _staticSkill;
	[JsonIgnore]
	public GSSkill staticSkill {
		get {
			// A failed lookup is not cached, so every later read repeats the search and logs the
			// error again.
			if (_staticSkill == null) {
				List<GSSkill> allSkillsWithName = GSSkill.BySkillID(skill, false);
				if (allSkillsWithName == null || allSkillsWithName.Count < 1) {
					Debug.LogError("GSPet: no skill found for skillID: " + skill);
					return null;
				} else if (allSkillsWithName.Count > 1) {
					Debug.LogWarning("GSPet: skill " + skill + " has more than 1 awaken level, which pets can't use.");
				}
				// When several skills match, the first one is used after the warning.
				_staticSkill = allSkillsWithName[0];
			}
			return _staticSkill;
		}
	}



	[JsonIgnore]
	public Color rarityColor {
		get {
			int rarityNumber = GSCharacter.rarityNumberForName(rarity);
			return ColorConstants.RarityColor(rarityNumber);
		}
	}
	[JsonIgnore]
	public string rarityIcon {
		get {
			// For example, "very rare" becomes "Very Rare" in title case and then
			// "Ico_Rarity_VeryRare". Title casing follows the thread's current culture.
			return "Ico_Rarity_" + System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(rarity).Replace(" ",string.Empty);
		}
	}


	public static string iconForStatType(PetStatType stat) {
		switch (stat) {
		case PetStatType.Attack:
			return "Ico_Stat_Attack";
		case PetStatType.Defense:
			return "Ico_Stat_Def";
		case PetStatType.Speed:
			return "Ico_Stat_Speed";
		case PetStatType.Health:
			return "Ico_Stat_Health";
		case PetStatType.Crit:
			return "Ico_Stat_Crit";
		case PetStatType.CritDamage:
			return "Ico_Stat_CritDmg";
		case PetStatType.Skill:
			return "Ico_Tab_Skills";
		default: 
			return null;
		}
	}

	public static GSPet ByItemID(int itemID) {
		if (byItemID == null) {
			// While data is unloaded, the call returns null and leaves the index unbuilt, so a
			// later call can still build it.
			if (data == null) {
				return null;
			}
			byItemID = new Dictionary<int, GSPet>(data.Count);
			foreach (GSPet staticPet in data.Values) {
				// If two pets share an itemID, the one enumerated last wins.
				byItemID[staticPet.itemID] = staticPet;
			}
		}
		if (byItemID.ContainsKey(itemID)) {
			return byItemID[itemID];
		}
		Debug.LogError("itemID " + itemID + " was not found!");
		return null;
	}

	public void PostProcessData() {
		localizedName = LocUtil.Localize(name);
		localizedRarity = LocUtil.Localize(RarityLocalizer(rarity));
	}

	private string RarityLocalizer(string rarity) {
		switch (rarity) {
		case "Common":
			return "Data_ENUM_Common";
		case "Legendary":
			return "Data_ENUM_Legendary";
		case "Epic":
			return "Data_ENUM_Epic";
		case "Rare":
			return "Data_ENUM_Rare";
		case "Very Rare":
			return "Data_ENUM_VeryRare";
		default:
			// Matching is case-sensitive, so "common" or an unknown rarity gives an empty key.
			return Core.Str.EMPTY;
		}
	}
}
