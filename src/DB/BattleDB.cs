/*
 * Loads battle and zone records from the "BattleDB" asset into two static dictionaries keyed by
 * ID, localizes their text, and answers queries about them. Every getter that reads s_Battles
 * calls init first when it is null, so data loads on first use and Reset forces a reload on the
 * next call. GetBattleEnemies turns a battle's unit list into Character instances grouped by unit
 * group. The unlock, beaten and quick-loot checks compare battle keys against
 * BlitzHelper.currentUser.keys, and the hero piece lookup chains into CraftingDB and ItemDB.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Reflection;
using Core;

namespace DB
{
	public class BattleDB
	{
		/// <summary>
		/// Null until init runs; Reset sets both dictionaries back to null so the next getter
		/// reloads them.
		/// </summary>
		public static Dictionary<int, BattleZone> s_BattleZones;
		public static Dictionary<int, BattleDBItem> s_Battles;

		[Serializable]
		public class BattleImport
		{
			public BattleDBItem[] battles;
			public BattleZone[] battleZones;
		}

		[Serializable]
		public class BattleDBItem
		{
			public int ID;
			public string name;
			public string displayName;
			public string desc;
			public string localizedDisplayName;
			public string localizedDesc;
			public int zoneID;
			public int mapID;
			public int difficulty;
			public int needKey;
			public int needKeyQuickLoot;
			public int winKey;
			public int staminaCost;
			public BattleUnitDBItem[] units;
			public BattleRewardObj reward;
			public int quickLootCost;
		}
		
		[Serializable]
		public class BattleUnitDBItem
		{
			public int ID;
			public string name;
			public float power;
			public int classID;
			public int level;
			public int awakenLvl;
			public float statMultiplier;
			public int rank;
			public int group;
			public BattleInitChar.BossType isBoss;
			public string skill1Override;
			public string skill2Override;
			public string skill3Override;
			public string skill4Override;
			public int useSkillsInSequence;
			public float aiOverride;
		}

		[Serializable]
		public class BattleRewardObj
		{
			public int minExp;
			public int maxExp;
			public int minCurrency;
			public int maxCurrency;
			public int currencyType;
			public int heroPieceCraftingID;
			public int craftingID2;
			public int craftingID3;
			public int userExp;

			public float heroPieceDropPct = 1f;
		}

		[Serializable]
		public class BattleZone
		{
			public int ID;
			public int lvlReq;
			public string name = Str.EMPTY;
			public string chapterName = Str.EMPTY;
			public string desc = Str.EMPTY;
			public string bgSprite = Str.EMPTY;
			public string localizedName = Str.EMPTY;
			public string localizedChapterName = Str.EMPTY;
			public string localizedDescription = Str.EMPTY;
		}

		public static readonly int DIFFICULTY_COUNT = 3;

		public static readonly int EASY_BATTLE_ID_REAVER_CLEAVER = 107;
		public static readonly int EASY_BATTLE_ID_CAERNHOLME_1 = 203;
		public static readonly int EASY_BATTLE_ID_HOUND_MISTRESS = 207;
		public static readonly int EASY_BATTLE_ID_TUMBLEDOWNS_3 = 303;

		public static readonly int HARD_BATTLE_ID_SKEIN_1 = 115;

		public static void Reset()
		{
			s_BattleZones = null;
			s_Battles = null;
		}
		
		public static void initFromEditor()
		{
		}

		public static void init()
		{
			TextAsset jsonText = DBFileHelper.TestLoadFromAB("BattleDB");
			ObjectSerializer<BattleImport> serializer = new ObjectSerializer<BattleImport>();
			BattleImport battleData = serializer.GetSerializedObjectFromTextAsset(jsonText);	
			
			// Fresh dictionaries replace any earlier ones, so a repeated init discards old data;
			// Dictionary.Add throws on a duplicate battle or zone ID in the asset.
			s_Battles = new Dictionary<int, BattleDBItem>();
			s_BattleZones = new Dictionary<int, BattleZone>();
			
			foreach (BattleDBItem b in battleData.battles)
				s_Battles.Add(b.ID, b);
			foreach (BattleZone bz in battleData.battleZones)
				s_BattleZones.Add(bz.ID, bz);

			
			// Localization writes into the same record objects the dictionaries hold, so every
			// caller sees the localized text; zone fields are overwritten unconditionally.
			foreach (BattleZone bz in s_BattleZones.Values)
			{
				bz.localizedName = LocUtil.Localize(bz.name);
				bz.localizedChapterName = LocUtil.Localize(bz.chapterName);
				bz.localizedDescription = LocUtil.Localize(bz.desc);
			}

			foreach (BattleDBItem btl in s_Battles.Values)
			{
				// Battle text is localized only when Str.IsEmpty rejects the source field;
				// otherwise the localized field keeps whatever the asset held.
				if (!Str.IsEmpty(btl.displayName))
					btl.localizedDisplayName = LocUtil.Localize(btl.displayName);

				if (!Str.IsEmpty(btl.desc))
					btl.localizedDesc = LocUtil.Localize(btl.desc);
			}
			
		}

		private static void initFromJSON()
		{
		}
		
		public static Dictionary<int, BattleDBItem> GetAllBattles()
		{
			if (s_Battles == null) { init(); }
			return s_Battles;
		}

		public static Dictionary<int, BattleZone> GetAllBattleZones()
		{
			if (s_BattleZones == null) { init(); }
			return s_BattleZones;
		}
		
		/// <summary>
		/// Linear scan over all battles; zone and difficulty must both match exactly, and an empty
		/// list comes back when nothing does.
		/// </summary>
		public static List<BattleDBItem> GetBattlesInZone(int zoneID, int difficulty=0)
		{
			if (s_Battles == null) { init(); }

			List<BattleDBItem> btls = new List<BattleDBItem>();

			foreach (BattleDBItem b in s_Battles.Values)
			{
				if (b.zoneID == zoneID && b.difficulty == difficulty)
					btls.Add(b);
			}

			return btls;
		}

		public static BattleDBItem GetBattleByName(string name)
		{
			if (s_Battles == null) { init(); }

			foreach (BattleDBItem b in s_Battles.Values)
			{
				if (b.name == name)
					return b;
			}

			return null;
		}

		/// <summary>
		/// Builds new Character instances for each unit of the battle and groups them by
		/// unit.group, keeping the order of the units array within a group; an unknown battle ID
		/// yields an empty dictionary.
		/// </summary>
		public static Dictionary<int, List<Character>> GetBattleEnemies(int battleID)
		{
			if (s_Battles == null) { init(); }

			Dictionary<int, List<Character>> enemies = new Dictionary<int, List<Character>>();

			if (s_Battles.ContainsKey(battleID))
			{
				BattleDBItem battle = s_Battles[battleID];
				foreach (BattleUnitDBItem unit in battle.units)
				{
					GSCharacter toAdd = GSCharacter.ByClassID(unit.classID);
					// Only skill1Override, trimmed, decides whether overrides apply; once it does,
					// all four skill slots are replaced, and a null or empty override sets its
					// slot to null rather than keeping the class skill.
					if (!String.IsNullOrEmpty(unit.skill1Override.Trim()))
					{
						// then we need to make a copy of the character with overriden skills! OH MAN.
						GSCharacter newSkills = new GSCharacter();

						// Copying every public field value into a new GSCharacter lets the
						// overrides change only the copy, leaving the object returned by ByClassID
						// untouched; reference-typed fields still point to the same objects.
						FieldInfo[] info = typeof(GSCharacter).GetFields();
						foreach (FieldInfo field in info)
						{
							field.SetValue(newSkills, field.GetValue(toAdd));
						}

						toAdd = newSkills;
						toAdd.skillsOverridden = true;
						toAdd.skillID1 = (String.IsNullOrEmpty(unit.skill1Override)) ? null : unit.skill1Override;
						toAdd.skillID2 = (String.IsNullOrEmpty(unit.skill2Override)) ? null : unit.skill2Override;
						toAdd.skillID3 = (String.IsNullOrEmpty(unit.skill3Override)) ? null : unit.skill3Override;
						toAdd.skillID4 = (String.IsNullOrEmpty(unit.skill4Override)) ? null : unit.skill4Override;
						// set up the new skill IDs!
					}
					
					// Experience is the cumulative total for unit.level at the character's rarity,
					// so the Character starts exactly at that level.
					int exp = GSLevelExperience.total(unit.level, toAdd.rarity);
					
					Character c = Character.FromCharacter(toAdd, exp, unit.ID, null, -1, unit.isBoss);
					c.rank = unit.rank;
					c.multiplier = unit.statMultiplier;
					c.powerOverride = unit.power;
					// Only the value 1 turns sequential skill use on; any other number means
					// false.
					c.useSkillsInSequence = unit.useSkillsInSequence == 1 ? true : false;
					c.aiOverride = unit.aiOverride;
					// Adds one awaken key per level below awakenLvl: awakenLvl 3 adds the keys at
					// indices 1 and 2, while 0 or 1 adds none.
					for (int lvl = 1; lvl <= unit.awakenLvl - 1; lvl++) {
						c.AddUnitKey(AwakenDB.s_AwakenKeys[lvl], 1);
					}
					
					if (!enemies.ContainsKey(unit.group))
						enemies.Add(unit.group, new List<Character>());
					
					enemies[unit.group].Add(c);
				}
			}
			
			return enemies;
		}

		/// <summary>
		/// Returns the first item ID in the reward's hero piece crafting whose category is
		/// HeroPiece, or 0 when the battle has no reward, heroPieceCraftingID is 0 or below, or no
		/// output item is a hero piece.
		/// </summary>
		public static int GetBattleHeroPieceID(int battleID)
		{
			if (s_Battles == null) { init(); }
			
			BattleRewardObj reward = GetBattleRewards(battleID);
			
			if (reward != null && reward.heroPieceCraftingID > 0)
			{
				// so... there is a hero piece.
				var items = CraftingDB.GetCraftingItemItemIDs(reward.heroPieceCraftingID);
				
				if (items.Count > 0)
				{
					// well, it looks like we have a hero piece. get the bugger
					foreach (int i in items)
					{
						if (ItemDB.GetItem(i).category == (int)ItemCategory.HeroPiece)
							return i;
					}
				}
			}
			
			return 0;
		}
		
		public static BattleRewardObj GetBattleRewards(int battleID)
		{
			if (s_Battles == null) { init(); }

			if (s_Battles.ContainsKey(battleID) && s_Battles[battleID].reward != null)
			{
				return s_Battles[battleID].reward;
			}
			
			return null;
		}

		/// <summary>
		/// Does not read battle data: it scans the current user's daily hero piece entries for this
		/// battle ID and returns that entry's resetTS, or -1 when the array is null or holds no
		/// match.
		/// </summary>
		public static int GetBattlePieceResetTime(int bID)
		{
			if (BlitzHelper.currentUser.dailyHeroPiecesNew != null)
			{
				for (int b = 0; b < BlitzHelper.currentUser.dailyHeroPiecesNew.Length; b++)
				{
					if (BlitzHelper.currentUser.dailyHeroPiecesNew[b].bID == bID)
						return BlitzHelper.currentUser.dailyHeroPiecesNew[b].resetTS;
				}
			}

			return -1;
		}

		/// <summary>
		/// A needKey of 0 opens the battle even with no current user; otherwise the user only has
		/// to hold the key at all, whatever its count, unlike BattleIsBeaten which needs a count
		/// above zero. Unknown IDs are locked.
		/// </summary>
		public static bool BattleIsUnlocked(int battleID)
		{
			if (s_Battles == null) { init(); }

			if (s_Battles.ContainsKey(battleID))
			{
				// then it is a valid battle. check for unlock requirement
				if (s_Battles[battleID].needKey == 0)
					return true; // no unlock requirement
				
				if (BlitzHelper.currentUser == null)
					return false;

				return BlitzHelper.currentUser.keys.ContainsKey(s_Battles[battleID].needKey);
			}

			return false;
		}

		/// <summary>
		/// Same rule as BattleIsUnlocked, applied to needKeyQuickLoot.
		/// </summary>
		public static bool BattleQuickLootUnlocked(int battleID)
		{
			if (s_Battles == null) { init(); }
			
			if (s_Battles.ContainsKey(battleID))
			{
				// then it is a valid battle. check for unlock requirement
				if (s_Battles[battleID].needKeyQuickLoot == 0)
					return true; // no unlock requirement
				
				if (BlitzHelper.currentUser == null)
					return false;
				
				return BlitzHelper.currentUser.keys.ContainsKey(s_Battles[battleID].needKeyQuickLoot);
			}
			
			return false;
		}

		/// <summary>
		/// A battle counts as last when its winKey is not the needKey of any difficulty-0 battle in
		/// its zone, so winning it unlocks nothing further there. Example: zone battles need keys
		/// 11 and 12; winKey 12 is not last, winKey 13 is.
		/// </summary>
		public static bool BattleIsLastInZone(int battleID)
		{
			if (s_Battles == null) { init(); }

			// get the list of battles in this zone
			var battles = GetBattlesInZone(s_Battles[battleID].zoneID, 0);
			
			List<int> needKeys = new List<int>();
			foreach (var b in battles)
			{
				if (b.needKey > 0 && !needKeys.Contains(b.needKey))
					needKeys.Add(b.needKey);
			}

			if (!needKeys.Contains(s_Battles[battleID].winKey))
				return true;
			
			return false;
		}

		public static int GetBattleStaminaCost(int battleID)
		{
			if (s_Battles == null) { init(); }
			
			if (s_Battles.ContainsKey(battleID))
			{
				// then it is a valid battle.
				return s_Battles[battleID].staminaCost;
			}
			
			return 0;
		}

		public static int GetQuickLootCost(int battleID)
		{
			if (s_Battles == null) { init(); }
			
			if (s_Battles.ContainsKey(battleID))
			{
				return s_Battles[battleID].quickLootCost;
			}
			
			return 0;
		}
		
		/// <summary>
		/// Beaten means the current user holds the battle's winKey with a count above zero; unknown
		/// battle IDs are not beaten.
		/// </summary>
		public static bool BattleIsBeaten(int battleID)
		{
			if (s_Battles == null) { init(); }
			
			if (s_Battles.ContainsKey(battleID))
			{
				int i = s_Battles[battleID].winKey;
				return (BlitzHelper.currentUser.keys.ContainsKey(i) && BlitzHelper.currentUser.keys[i] > 0);
			}
			
			return false;
		}
	}
}
