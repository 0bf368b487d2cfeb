/*
 * Loads friendship level thresholds and per-class friendship skills from one asset and answers
 * lookups over them, calling Init whenever the cache is null.
 */
using System;
using UnityEngine;

namespace DB
{
	public class FriendshipDB 
	{
		private static FriendshipImport s_FriendshipData = null;

		[Serializable] 
		private class FriendshipImport
		{
			public FriendshipLvl[] fLvl;
			public FriendshipSkill[] fSkills;
		}
		
		[Serializable] 
		private class FriendshipLvl
		{
			public float comboChance;
			public int level;
			public int reqExp;

			public FriendshipLvl(float comboChance, int level, int reqExp)
			{
				this.comboChance = comboChance;
				this.level = level;
				this.reqExp = reqExp;
			}
		}
		
		[Serializable] 
		private class FriendshipSkill
		{
			public int classID;
			public int skillID;
			
			public FriendshipSkill(int classID, int skillID)
			{
				this.classID = classID;
				this.skillID = skillID;
			}
		}
		
		public FriendshipDB()
		{
		}

		public static void Reset() 
		{
			s_FriendshipData = null;
		}

		public static void initFromEditor()
		{
		}	
		
		public static void Init()
		{
			TextAsset jsonText = DBFileHelper.TestLoadFromAB("FriendshipDB");
			ObjectSerializer<FriendshipImport> serializer = new ObjectSerializer<FriendshipImport>();
			s_FriendshipData = serializer.GetSerializedObjectFromTextAsset(jsonText);
		}

		private static void initFromJSON()
		{

		}	
		
		/// <summary>
		/// Returns the level of the last entry, in file order, whose reqExp is at most fExp, or -1
		/// when fExp is below every threshold. With thresholds 0, 100 and 300 in ascending order,
		/// 150 gives the level of the 100 entry.
		/// </summary>
		public static int GetFriendshipLevel(int fExp)
		{
			if (s_FriendshipData == null) { Init(); }
			
			int currLvl = -1;
			foreach (var l in s_FriendshipData.fLvl)
			{
				if (fExp >= l.reqExp)
				{
					currLvl = l.level;
				}
			}
			
			return currLvl;
		}
		
		/// <summary>
		/// Returns 0 for a level with no entry.
		/// </summary>
		public static int GetFriendshipExpNeeded(int fLvl)
		{
			if (s_FriendshipData == null) { Init(); }
			
			foreach (var l in s_FriendshipData.fLvl)
			{
				if (l.level == fLvl)
					return l.reqExp;
			}

			return 0;
		}
		
		public static float GetComboChance(int fLvl)
		{
			if (s_FriendshipData == null) { Init(); }

			foreach (var l in s_FriendshipData.fLvl)
			{
				// comboChance is stored as a percentage: 25 becomes 0.25, and values above 100
				// clamp to 1; an unknown level gives 0.
				if (l.level == fLvl)
					return Mathf.Clamp(l.comboChance/100, 0f, 1f);
			}
			
			return 0;
		}	
		
		public static int GetClassFriendshipSkillID(int classID)
		{
			if (s_FriendshipData == null) { Init(); }
			
			// First matching class wins; 0 means the class has no friendship skill.
			foreach (var s in s_FriendshipData.fSkills)
			{
				if (s.classID == classID)
					return s.skillID;
			}
			
			return 0;
		}
	}
}
