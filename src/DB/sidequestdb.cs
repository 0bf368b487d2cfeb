/*
 * Loads side quests keyed by ID from the SideQuestDB asset and localizes each quest's name and
 * description right after loading. GetSideQuestById runs Init when nothing is loaded and returns
 * null for unknown IDs. Reset clears the data so the next lookup reloads it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace DB
{
	public class SideQuestDB
	{
		[Serializable]
		public class SideQuest : IStaticData
		{
			public int ID ;
			public string name ;
			public string description ;
			public int type ;
			public string chest ;
			public string area ;
			public float duration ;
			public int giveExp ;
			public int rewardItemID ;
			public int failItemdID ;
			public int minLvl ;
			public int maxLvl ;
			public int hideKey ;
			public int requiredKey1 ;
			public int requiredKey2 ;
			public int requiredKey3 ;
			public int winKey ;
			public int nextQuest ;
			public int weight ;
			public float power ;
			public int heroCount ;
			public string story ;
			public int slots;
			public List<SideQuestRequirements> reqs;

			public string localizedName ;
			public string localizedDescription ;

			/// <summary>
			/// Called by Init for every loaded quest; fills the localized fields from the name and
			/// description keys.
			/// </summary>
			public void PostProcessData ()
			{
				localizedName = LocUtil.Localize(name) ;
				localizedDescription = LocUtil.Localize(description) ;
			}
		}

		[Serializable]
		public class SideQuestRequirements
		{
			public int sideQuestID;
			public string type;
			public System.Object value;
			/// <summary>
			/// Throws NullReferenceException when value is null.
			/// </summary>
			public string valueAsString { get { return value.ToString(); } }
			/// <summary>
			/// Int32.TryParse writes 0 into result when parsing fails, so text such as "abc" gives
			/// 0 rather than -1; "12" gives 12.
			/// </summary>
			public int valueAsInt
			{
				get
				{
					int result = -1;
					Int32.TryParse(valueAsString, out result);
					return result;
				}
			}
		}

		private static Dictionary <int, SideQuest> sideQuests = null ;

		public static void Reset()
		{
			sideQuests = null;
		}

		public static void InitFromEditor()
		{
		}

		public static void Init()
		{
			TextAsset _textAsset = DBFileHelper.TestLoadFromAB("SideQuestDB");
			ObjectSerializer<Dictionary<int, SideQuest>> _serializer = new ObjectSerializer<Dictionary<int, SideQuest>>();
			sideQuests = _serializer.GetSerializedObjectFromTextAsset(_textAsset);
  			// A null result from the serializer skips post-processing and leaves sideQuests null.
  			if (sideQuests != null){
				foreach (var pair in sideQuests){
					pair.Value.PostProcessData() ;
				}
			}
		}

		private static void InitFromJSON()
		{
		}

		public static SideQuest GetSideQuestById(int questId)
		{
			if (sideQuests == null)
			{
				Init();
			}
			if (sideQuests.ContainsKey(questId))
			{
				return sideQuests[questId];
			}
			return null;
		}
	}
}
