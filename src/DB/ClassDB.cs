/*
 * Loads unit class records and default class keys from two assets, then derives a map from each
 * class's first rank-up requirement key to that class ID. Lookups call init when their cache is
 * null, and Reset clears all three caches so the next lookup reloads them.
 */
using System;
using System.Collections.Generic;

namespace DB
{
	public static class ClassDB
	{
		public enum Affinity
		{
			Wyld = 1,
			Dark = 2,
			Gaea = 3,
			Mirror = 4,
			Elemental = 5
		}
		
		[Serializable]
		public class UnitClass
		{
			public int ID;
			public string name;
			public string resourceName;
			public string img;
			public string imgPiece;
			public int b_hp;
			public int b_att;
			public int b_level;
			public int b_def;
			public int b_spd;
			public float b_crit;
			public float b_critDmg;
			public float b_spec; // b_spec is representative of accuracy, which is currently being used as the special value for class stats
			public float b_pen;
			public float l_hp;
			public float l_att;
			public float l_def;
			public float l_spd;
			public float l_crit;          
			public float l_critDmg;
			public float l_spec; // b_spec is representative of accuracy, which is currently being used as the special value for class stats
			public float l_pen;
			public ClassDB.rankBonus[] rankB;
			public ClassDB.rankUpObj[] rankUp;
			public ClassDB.friendBaseObj[] friendBase;
			public bool hidden;
			public int[] properties;
			public awakenBonus[] awakeB;
		}
		
		[Serializable]
		public class rankBonus
		{
			public int rank;
			public int att;
			public int hp;
			public int def;
			public int spd;
			public float crit;
			public float critDmg;
			public float special;
			public float penetration;
		}
		
		[Serializable]
		public class rankUpObj
		{
			public int rank;
			public int reqLevel;
			public int craftingID;
		}
		
		[Serializable]
		public class friendBaseObj
		{
			public int classID2;
			public int exp;
		}

		[Serializable]
		public class awakenBonus
		{
			public int awakeLvl;
			public int att;
			public int hp;
			public int def;
			public int spd;
			public float crit;
			public float critDmg;
			public float special;
			public float penetration;
		}

		[Serializable]
		public class DefaultUnitKey
		{
			public int classID;
			public int keyID;
		}
		
		private static Dictionary<int, UnitClass> s_UnitClasses;
		private static List<DefaultUnitKey> s_DefaultClassKeys;
		/// <summary>
		/// Keyed by the reqKey of a class's rank-1 rank-up requirement, valued by class ID; filled
		/// by BuildRankUpDictionary.
		/// </summary>
		private static Dictionary<int, int> s_RankupItemClasses;

		public static void Reset()
		{
			s_UnitClasses = null;
			s_DefaultClassKeys = null;
			s_RankupItemClasses = null;
		}
		
		// Public methods
		public static UnitClass getUnitClass(int classID)
		{
			// TryGetValue leaves uc null for an unknown class ID, so callers get null rather than
			// an exception.
			if (s_UnitClasses == null) { init(); }

			UnitClass uc = null;
			s_UnitClasses.TryGetValue(classID, out uc);
			return uc;
		}
		
		public static void initFromEditor()
		{
		}

		public static void init()
		{
			UnityEngine.TextAsset jsonText = DBFileHelper.TestLoadFromAB("ClassDB_UnitClasses");
			ObjectSerializer<Dictionary<int,ClassDB.UnitClass>> serializer = new ObjectSerializer< Dictionary<int,ClassDB.UnitClass> >();
			s_UnitClasses = serializer.GetSerializedObjectFromTextAsset(jsonText);		

			UnityEngine.TextAsset jsonText2 = DBFileHelper.TestLoadFromAB("ClassDB_DefaultClassKeys");
			ObjectSerializer<List<ClassDB.DefaultUnitKey>> serializer2 = new ObjectSerializer< List<ClassDB.DefaultUnitKey> >();
			s_DefaultClassKeys = serializer2.GetSerializedObjectFromTextAsset(jsonText2);
			
			// Must run after s_UnitClasses is assigned: BuildRankUpDictionary calls getUnitClass
			// and GetRankupItem, which would call init again if the dictionary were still null.
			BuildRankUpDictionary();
		}

		private static void initFromJSON()
		{
		}
		
		/// <summary>
		/// Maps the reqKey of each enabled character class's rank-1 rank-up requirement to its
		/// class ID, so an item ID can be traced back to the class it ranks up. When two classes
		/// share a reqKey, the first one seen is kept and the later one is only logged.
		/// </summary>
		private static void BuildRankUpDictionary()
		{
			s_RankupItemClasses = new Dictionary<int, int>();
			
			foreach (GSCharacter character in GSStaticData<GSCharacter>.data.Values)
			{
				if (!character.enabled)
					continue;
				
				UnitClass uClass = getUnitClass(character.classID);
				
				if (GetRankupItem(uClass.ID, 1) != null)
				{
					if (!s_RankupItemClasses.ContainsKey(GetRankupItem(uClass.ID, 1).reqKey))
					{
						s_RankupItemClasses.Add(GetRankupItem(uClass.ID, 1).reqKey, uClass.ID);
					}
					else
					{
						UnityEngine.Debug.LogError("ERROR! duplicate rankup item found: " + GetRankupItem(uClass.ID, 1).reqKey + " for unitID: " + uClass.ID);
					}
				}
			}
		}
		
		public static Dictionary<int, UnitClass> getAllClasses()
		{
			if (s_UnitClasses == null) { init(); }
			return s_UnitClasses;
		}

		public static CraftingDB.cRequirement GetRankupItem(int classID, int currRank)
		{
			if (s_UnitClasses == null) { init(); }

			// A known class with no rankUp array logs an error only when its character is enabled,
			// then returns null.
			if (s_UnitClasses.ContainsKey(classID) && s_UnitClasses[classID].rankUp == null)
			{
				var gs = GSCharacter.ByClassID(classID);
				if (gs != null && gs.enabled)
					UnityEngine.Debug.LogError("no CraftingRequirement data found for classID " + classID + ", rank " + currRank + " (" + gs.id + ")");
				return null;
			}
			
			// currRank is 1-based: rank 1 reads rankUp[0], and ranks below 1 or past the array end
			// return null. The result is the first requirement listed for that entry's craftingID.
			if (s_UnitClasses.ContainsKey(classID) &&
			    s_UnitClasses[classID].rankUp.Length > currRank - 1 &&
			    currRank >= 1 &&
			    s_UnitClasses[classID].rankUp[currRank - 1] != null)
			{
				return CraftingDB.GetCraftingRequirement(s_UnitClasses[classID].rankUp[currRank - 1].craftingID)[0];
			}
			
			return null;
		}
		
		/// <summary>
		/// Returns 0 when the item is not a known rank-up item.
		/// </summary>
		public static int GetRankupItemClass(int itemID)
		{
			if (s_UnitClasses == null) { init(); }

			if (s_RankupItemClasses.ContainsKey(itemID))
			{
				return s_RankupItemClasses[itemID];
			}
			return 0;
		}

		/// <summary>
		/// Linear scan of the class's property IDs; an unknown class or a null property array gives
		/// false.
		/// </summary>
		public static bool ClassHasProperty(int classID, int property)
		{
			UnitClass uc = getUnitClass(classID);

			if (uc != null && uc.properties != null)
			{
				for (int i = 0; i < uc.properties.Length; i++)
				{
					if (uc.properties[i] == property)
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Collects key IDs for the class in file order, keeping duplicates; returns an empty list
		/// when the class has none.
		/// </summary>
		public static List<int> GetDefaultKeys(int classID)
		{
			if (s_DefaultClassKeys == null) { init(); }

			List<int> keys = new List<int>();
			foreach (var k in s_DefaultClassKeys)
			{
				if (k.classID == classID)
				{
					keys.Add(k.keyID);
				}
			}

			return keys;
		}
	}
}
