/*
 * Loads daily quest data from three assets into static fields (quests keyed by ID, quest types and
 * quest goal types) and finds the quest data behind an active quest. Lookups run Init when
 * dailyQuests is null, and Reset clears all three fields so the next lookup reloads them. An
 * active quest that carries an achievement ID is resolved through GSAchievement instead of the
 * loaded dictionary.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace DB
{
    public class QuestDB
    {
        [Serializable]
        public class QuestImportObj
        {
            public QuestDaily[] quests;
            public QuestType[] questTypes;
            public QuestGoalType[] questGoalTypes;
        }
        [Serializable]
        public class QuestDaily
        {
            public int ID;
            public int type;
            public int goalType;
            public int difficulty;
            public int num;
            public int reqClass;
            public int reqBattleDifficulty;
            public int var3;
            public int minLvl;
            public int maxLvl;
            public int weight;
            public int displayKey;
            public string name;
            public string smallName;
            public string description;
            public string icon;
            public string reqProperty;
            public string localizedName;
            public string localizedSmallName;
            public string localizedDescription;
            public List<int> rewardItemIDs;
        }
        [Serializable]
        public class QuestType
        {
            public int ID;
            public string type;
        }
		[Serializable]
        public class QuestGoalType
        {
            public int ID;
            public string type;
        }

        

        /// <summary>
        /// Members carry explicit numbers starting at 1, so their order in the list does not change
        /// their values.
        /// </summary>
        public enum GoalType
        {
            KillMonsters = 1,
            TypeHunt = 2,
            Summon = 3,
            Awakening = 4,
            LevelSkill = 5,
            WinPVPBattle = 6,
            UseExp = 7,
            LevelPet = 8,
            RankupHero = 9,
            friendshipCombo = 10,
            BrawlComplete = 11,
            BrawlChampion = 12,
            CookingIngredient = 13,
        }

        /// <summary>
        /// Keyed by quest ID; null means nothing is loaded yet, which is the condition the lookup
        /// uses to call Init.
        /// </summary>
        private static Dictionary<int,QuestDaily> dailyQuests = null;
        private static QuestType[] questTypes;
        private static QuestGoalType[] questGoalTypes;

        public static void Reset(){
            dailyQuests = null;
            questTypes = null;
            questGoalTypes = null;
        }

        public static void InitFromEditor()
        {
        }

        /// <summary>
        /// Each call reloads all three assets and replaces earlier data. Localization runs after
        /// loading and covers name and description; a null dictionary from the serializer makes the
        /// Values loop throw.
        /// </summary>
        public static void Init()
        {
            TextAsset _textAsset = DBFileHelper.TestLoadFromAB("QuestDB_DailyQuests");
            ObjectSerializer<Dictionary<int,QuestDaily>> _serializer = new ObjectSerializer<Dictionary<int,QuestDaily>>();
            dailyQuests = _serializer.GetSerializedObjectFromTextAsset(_textAsset);

            TextAsset _questTypesTextAsset = DBFileHelper.TestLoadFromAB("QuestDB_QuestTypes");
            ObjectSerializer<QuestType[]> _questTypesSerializer = new ObjectSerializer<QuestType[]>();
            questTypes = _questTypesSerializer.GetSerializedObjectFromTextAsset(_questTypesTextAsset);

			TextAsset _questGoalTypesTextAsset = DBFileHelper.TestLoadFromAB("QuestDB_QuestGoalTypes");
            ObjectSerializer<QuestGoalType[]> _questGoalTypesSerializer = new ObjectSerializer<QuestGoalType[]>();
            questGoalTypes = _questGoalTypesSerializer.GetSerializedObjectFromTextAsset(_questGoalTypesTextAsset);

            //Load Localized strings
            foreach(QuestDaily _questDaily in dailyQuests.Values)
            {
                _questDaily.localizedName = LocUtil.Localize(_questDaily.name);
                _questDaily.localizedDescription = LocUtil.Localize(_questDaily.description);
            }
        }


        private static void InitFromJSON()
        {
        }

        /// <summary>
        /// The achievement check comes first, so a quest with a non-empty achievementID never reads
        /// dailyQuests, even when its questID is also loaded. Otherwise this returns the quest for
        /// questID, or null when that ID is not loaded.
        /// </summary>
        public static QuestDaily GetDataForActiveQuest(ActiveQuest activeQuest){
            if (dailyQuests == null)
            {
                Init();
            }
            if (!Core.Str.IsEmpty(activeQuest.achievementID)){
                return GSAchievement.QuestDataFromAchievementID(activeQuest.achievementID);
            }
            if (dailyQuests.ContainsKey(activeQuest.questID)){
                return dailyQuests[activeQuest.questID];
            }
            return null;
        }
        
    }


}
