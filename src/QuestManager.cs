using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using ServerObjects;
using UnityEngine;

/// <summary>
/// progress is a fraction from 0 to 1 of the quest's required count; a non-empty achievementID
/// marks an achievement wrapped as a quest.
/// </summary>
public class ActiveQuest {
	public string achievementID;		// this is set if this ActiveQuest is an Achievement
	public int ID;
	public int questID;
    public int expireTs;
    public float progress;              //this is a value from 0 to 1.  Example: 0.5 means the progress == 50%

    public bool IsComplete() {
        // The tolerance lets a float that lands just under 1, such as 0.9999, count as complete.
        return progress >= 1 - Core.Util.EPSILON;
    }

    public bool IsAchievementQuest() {
        return !Core.Str.IsEmpty(achievementID);
    }

	/// <summary>
	/// Whether this quest/achievement is visible to the player.
	/// </summary>
	/// <returns><c>true</c>, if visible, <c>false</c> otherwise.</returns>
	public bool IsVisible() {
		int displayKey = DB.QuestDB.GetDataForActiveQuest(this).displayKey;
		// displayKey 0 means always visible; any other key must be in the user's keys.
		return displayKey == 0 || BlitzHelper.currentUser.keys.ContainsKey(displayKey);
	}
}

/// <summary>
/// Keeps track of the current quest state, clears new quest notifications
/// when viewed, etc.
/// </summary>
public class QuestManager {
    public delegate void QuestsUpdated(List<ActiveQuest> updatedQuests);

    public static event QuestsUpdated onQuestsUpdated;

	/// <summary>
	/// Raised after the quests are marked as viewed so that visual displays that use quest
	/// data can refresh themselves.
	/// </summary>
	public delegate void QuestsViewed();
    public static event QuestsViewed onQuestsViewed;


    #region Singleton Code
    /// <summary>
    /// Created lazily on first access to Instance.
    /// </summary>
    static private QuestManager instance = null;
    static public QuestManager Instance {
        get {
            if (instance == null) {
                instance = new QuestManager();
            }
            return instance;
        }
    }
    #endregion

    public bool isInitialized = false;

    private bool isRefreshInProgress;

    private float refreshInterval = 180; //used to determine if a refersh call is necessary

    private string SeenQuestsKey = "SeenQuests";

    /// <summary>
    /// Call once. Each call adds another subscription, so a second call would report every event
    /// twice.
    /// </summary>
    public void Init() {
        //track user's new quests from server relative to most recently viewed new quests
        menu_HeroSummoner.onHeroesSummoned    += HeroesSummoned;
        Menu_Awakening.onHeroesAwakened       += HeroAwakened; 
        SkillInfoPopup.onHeroSkillLeveled     += HeroSkillsLeveled;
        ItemManager.OnItemsUpdate             += ItemsUpdated;
        PetManager.OnPetUpgraded += PetUpgraded;
        UnitManager.OnUnitRankUp += UnitRankUp;
        isInitialized = true;
    }

    public void WatchBattle() {
        // Kept apart from Init. Each call adds one more battle subscription.
        BattleUIManager.onBattleComplete += BattleComplete;
    }

    /// <summary>
    /// Returns achievements and quests that are the WIP state.
    /// </summary>
    public List<ActiveQuest> GetActiveAchievementsAndQuests() {
        // Copies the user's quests into a new list so that appending achievements leaves the
        // user's array unchanged.
        List<ActiveQuest> allActiveQuests = new List<ActiveQuest>(BlitzHelper.currentUser.activeQuests);
        allActiveQuests.AddRange(Singleton<AchievementManager>.Instance.GetActiveAchievementsAsQuests());
        return allActiveQuests;
    }

    /// <summary>
    /// Listens for battle complete 
    /// </summary>
    /// <param name="isWin">Whether the battle was won.</param>
    private void BattleComplete(bool isWin, bool isPvp, List<BattleCharacter> defeatedEnemies) {
        // Converts BattleCharacter to Character and forwards to the public overload.
        BattleComplete(isWin, isPvp, (defeatedEnemies ?? new List<BattleCharacter>()).Select(x => x.character).ToList());
    }

    /// <summary>
    /// Updates the progress of any active quests.
    /// </summary>
    private void ProgressActiveQuests(Dictionary<ActiveQuest, int> questsToUpdate) {
        // An empty map makes no server call.
        if(questsToUpdate.Count == 0) {
            return;
        }

        List<ServerManager.GoalProgressObj> serverProgressRequests = new List<ServerManager.GoalProgressObj>();
        Dictionary<int, float> newQuestProgressState = new Dictionary<int, float>();    // quest.ID => quest.progress
        List<int> ignoreUpdateQuestIDs = new List<int>();	// track quests we will ignore update calls from

        int numQuests = 0;
        foreach(ActiveQuest quest in questsToUpdate.Keys) {
            DB.QuestDB.QuestDaily questDailyData = DB.QuestDB.GetDataForActiveQuest(quest);

            if (quest.IsAchievementQuest()) {   // achievement quest...
                Singleton<AchievementManager>.Instance.RecordProgress(quest.achievementID, questsToUpdate[quest]);   // tell Achievement system about progress because the AchievementManager tells the server to the update

            } else if (!quest.IsVisible()) {  // hidden quest...
                ignoreUpdateQuestIDs.Add(quest.questID);    // add to list of things to ignore completion checks for
                continue;
            } else {     // normal visible quest...
                int progressNum = questsToUpdate[quest];
                // local cache of quest state
                int roundedQuestProgress = Mathf.RoundToInt(questDailyData.num * quest.progress);     // we calculate with ints, x * p = y
                roundedQuestProgress += progressNum;
                // The clamp caps overshoot. Example: num 10, progress 0.9, delta 3 gives 12/10,
                // stored as 1.
                float newProgress = Mathf.Clamp((float)roundedQuestProgress / questDailyData.num, 0, 1);   // convert back to % progress
                newQuestProgressState[quest.ID] = newProgress;

                // server update data
                serverProgressRequests.Add(new ServerManager.GoalProgressObj(quest.ID, newProgress));
                numQuests++;
            }
        }

        // When only achievements or hidden quests changed, no request is sent.
        if(serverProgressRequests.Count > 0) {
            // send data to server
            ServerManager.Instance.SendMSG_setDailyGoalProgress(serverProgressRequests.ToArray(), resp => {
                // On failure, local progress stays as it was.
                if(resp.success) {
                    // apply the updated state locally
                    foreach(ActiveQuest quest in questsToUpdate.Keys) {
                        // These skips must match the first loop, or the lookup below would throw
                        // KeyNotFoundException for a missing quest.ID.
                        if (quest.IsAchievementQuest() || ignoreUpdateQuestIDs.Contains(quest.questID)) {
                            continue;   // these quests have no updates on this side
                        }

                        quest.progress = newQuestProgressState[quest.ID];

                        if(quest.IsComplete()) {
                            // Every quest that is complete after the update is notified, including
                            // ones that were already complete.
                            NotificationManager.Notify(quest.ID, NotificationManager.NotificationType.ActionAvailable, NotificationManager.NotificationCategory.DailyGoal);
                        }
                    }
                    // sort user quests
                    SortUserQuests();
                }
            });
        }
    }

    /// <summary>
    /// On failure the existing quest list is kept, but new-quest checks, notifications, the event
    /// and the callback still run.
    /// </summary>
    public void RefreshQuestList(System.Action callback=null) {
        ServerManager.Instance.SendMSG_getDailyQuests(r => {   
            if(r.success) {
                if(r.activeQuests != null) {
                    BlitzHelper.currentUser.activeQuests = r.activeQuests;
                } else {
                    // A null list from the server becomes an empty array so later loops can
                    // iterate it.
                    BlitzHelper.currentUser.activeQuests = new ActiveQuest[0] { };
                }
            }

            List<ActiveQuest> newQuests = GetNewQuests();
            UpdateNotifications(newQuests);

            // The sort runs before the event so observers see the sorted order.
            SortUserQuests();

			if(onQuestsUpdated != null)
				onQuestsUpdated(newQuests);
            
            if(callback != null)
                callback();
        }); 
    }

    public void RemoveQuest(ActiveQuest activeQuest) {
        List<ActiveQuest> arrayQuests = new List<ActiveQuest>();  // we need to move to list to remove things
        arrayQuests.AddRange(BlitzHelper.currentUser.activeQuests);
        // Removes by reference. If the quest is absent, the array is unchanged but its
        // notification is still cleared.
        arrayQuests.Remove(activeQuest);
        BlitzHelper.currentUser.activeQuests = arrayQuests.ToArray();

        NotificationManager.Get().ClearNotification(activeQuest.ID, NotificationManager.NotificationType.ActionAvailable, NotificationManager.NotificationCategory.DailyGoal, true);

        SortUserQuests();
		if (onQuestsUpdated != null)
			onQuestsUpdated(null);	// observers of the events update anything that changes from removing the quest completely
    }

    /// <summary>
    /// Only visible quests are recorded, so a hidden quest counts as new once it becomes visible.
    /// Seen IDs persist in PlayerPrefs as a JSON list.
    /// </summary>
    public void MarkQuestsSeen() {
        List<int> seenQuestIds = GetSeenQuestIds();
        foreach(ActiveQuest quest in BlitzHelper.currentUser.activeQuests) {
			if (quest.IsVisible() && !seenQuestIds.Contains(quest.ID))
				seenQuestIds.Add(quest.ID);
        }

        var json = JsonConvert.SerializeObject(seenQuestIds);
        PlayerPrefs.SetString(SeenQuestsKey, json);

        if (onQuestsViewed != null)
            onQuestsViewed();
    }

    public void SortUserQuests() {
        if (BlitzHelper.currentUser.activeQuests.Length > 0) {
            // sort the current user quest list
            List<ActiveQuest> questList = BlitzHelper.currentUser.activeQuests.ToList();
            // Sorts by progress in descending order, so complete quests come first. List.Sort is
            // not stable, so quests with equal progress may swap places.
            questList.Sort((x, y) => y.progress.CompareTo(x.progress));
            BlitzHelper.currentUser.activeQuests = questList.ToArray();
        }
    }

    private List<int> GetSeenQuestIds() {
        // The "[]" default makes the first run return an empty list.
        var json = PlayerPrefs.GetString(SeenQuestsKey, "[]");
        return JsonConvert.DeserializeObject<List<int>>(json);
    }

    public List<ActiveQuest> GetNewQuests() {
        if (BlitzHelper.currentUser == null) {
            return new List<ActiveQuest>();
        }

        return CheckForNewQuests(BlitzHelper.currentUser.activeQuests);
    }

    /// <summary>
    /// Returns visible quests whose ID is not in the seen list. A null array gives an empty list.
    /// </summary>
    public List<ActiveQuest> CheckForNewQuests(ActiveQuest[] activeQuests) {
        if (activeQuests == null) {
            return new List<ActiveQuest>();
        }

        List<int> seenQuestIds = GetSeenQuestIds();

        List<ActiveQuest> newQuests = new List<ActiveQuest>();
        for (int i = 0; i < activeQuests.Length; i++) {
			if (!activeQuests[i].IsVisible())
				continue;
            
            bool seen = false;
            for (int j = 0; j < seenQuestIds.Count; j++) {
                if (activeQuests[i].ID == seenQuestIds[j]) {
                    seen = true;
                    break;
                }
            }
            
            if (seen)
                continue;
            
            newQuests.Add(activeQuests[i]);
        }

        return newQuests;
    }

    /// <summary>
    /// Order matters: every DailyGoal ActionAvailable notification is cleared, then re-added only
    /// for quests complete now, so removed quests lose their marker.
    /// </summary>
    public void UpdateNotifications(List<ActiveQuest> newQuests) {
        /* SHOW NEW NOTIFICATIONS FOR NEW QUESTS */
        foreach(ActiveQuest newQuest in newQuests) {
			if (newQuest != null) {
                NotificationManager.Notify(newQuest.ID, NotificationManager.NotificationType.New, NotificationManager.NotificationCategory.DailyGoal);
			}
		}

        /* CLEAR OLD "ACTION AVAILABLE" NOTIFICATIONS THAT MIGHT NO LONGER EXISTS */
        if(NotificationManager.Get() != null) {
            NotificationManager.Get().ClearNotifications(NotificationManager.NotificationType.ActionAvailable, NotificationManager.NotificationCategory.DailyGoal, true);
        }

        /* SHOW ACTION AVAILABLE NOTIFICATIONS FOR QUESTS THAT HAVE BEEN COMPLETED */
        foreach (ActiveQuest activeQuest in BlitzHelper.currentUser.activeQuests) {
			if(activeQuest!=null && activeQuest.IsComplete()) {
                // check for valid quest
                NotificationManager.Notify(activeQuest.ID, NotificationManager.NotificationType.ActionAvailable, NotificationManager.NotificationCategory.DailyGoal);
            }
        }
    }

    /// <summary>
    /// Unlike CheckForNewQuests, hidden quests count here too. foundMatch stays true when the ID is
    /// absent from the seen list.
    /// </summary>
    public bool NewQuestsFound() {
        List<int> seenQuestIds = GetSeenQuestIds();

        bool foundNewQuest = false;

        foreach (ActiveQuest activeQuest in BlitzHelper.currentUser.activeQuests) {
            bool foundMatch = true;
            foreach (int seenId in seenQuestIds) {
                if(seenId == activeQuest.ID) {
                    foundMatch = false;
                    break;
                }
            }

            if(foundMatch) {
                foundNewQuest = true;    // this activeQuest was not seen yet...
                
                NotificationManager.Notify(activeQuest.ID, NotificationManager.NotificationType.New, NotificationManager.NotificationCategory.DailyGoal);
            }

            if(activeQuest.IsComplete()) {
                NotificationManager.Notify(activeQuest.ID, NotificationManager.NotificationType.ActionAvailable, NotificationManager.NotificationCategory.DailyGoal);
            }
        }

        return foundNewQuest;
    }

    /// <summary>
    /// Returns 0 for a null list or a battle below the quest's difficulty. A non-empty reqProperty
    /// must equal the enemy's affinity or race, and reqClass 0 accepts any class. Example: 5
    /// enemies, 2 matching, returns 2.
    /// </summary>
    private int CountKillsForQuest(List<Character> defeatedEnemies, ActiveQuest activeQuest) {
        if(defeatedEnemies == null) {
            return 0;
        }

        DB.QuestDB.QuestDaily questDailyData = DB.QuestDB.GetDataForActiveQuest(activeQuest);
        if(BattleInitData.difficulty < questDailyData.reqBattleDifficulty) {    // quest data defines the battles that qualify for kills...
            return 0;
        }
        
        int killsUpdated = 0;
        foreach(Character character in defeatedEnemies) {
            // Properties
            if(!Core.Str.IsEmpty(questDailyData.reqProperty)) {
                if(character.affinity != questDailyData.reqProperty && character.race != questDailyData.reqProperty) {
                    continue;
                }
            }
            
            // ClassIDs
            if(questDailyData.reqClass != 0 && questDailyData.reqClass != character.classID) {
                continue;
            }
            
            killsUpdated++;
        }

        return killsUpdated;
    }

    #region Listener methods
    //checks to see if the battle just played has helped any active quests.
    public void BattleComplete(bool isWin, bool isPvp, List<Character> defeatedEnemies) {
        // Hidden quests are included here; ProgressActiveQuests filters them.
        List<ActiveQuest> activeQuests = GetActiveAchievementsAndQuests();  // note: can contain non-visible items
        Dictionary<ActiveQuest, int> progressesToUpdate = new Dictionary<ActiveQuest, int>();  // the delta of progress we want updated...
        Debug.Log("battle complete friendships done test: " + BattleInitData.friendshipCombosDone);

        //loop through each quest to see which ones were affected
        foreach(ActiveQuest activeQuest in activeQuests) {
            DB.QuestDB.QuestDaily questDailyData = DB.QuestDB.GetDataForActiveQuest(activeQuest);

            switch ((DB.QuestDB.GoalType)questDailyData.goalType) {
            case DB.QuestDB.GoalType.friendshipCombo:
                if (BattleInitData.friendshipCombosDone > 0 && BattleInitData.difficulty >= questDailyData.reqBattleDifficulty) {
                    // Adds the battle's full combo count, but only at or above the required
                    // difficulty.
                    progressesToUpdate[activeQuest] = BattleInitData.friendshipCombosDone;
                }
                break;
            case DB.QuestDB.GoalType.KillMonsters:
            case DB.QuestDB.GoalType.TypeHunt:
                // A zero count is still added, so the quest is sent to the server with unchanged
                // progress.
                progressesToUpdate[activeQuest] = CountKillsForQuest(defeatedEnemies, activeQuest);
                break;
            case DB.QuestDB.GoalType.WinPVPBattle:
                // Adds one per PvP win.
                if (isPvp && isWin) {
                    progressesToUpdate[activeQuest] = 1;
                }
                break;
            }
        }

        ProgressActiveQuests(progressesToUpdate);
    }

    /// <summary>
    /// Heroes summoned
    /// </summary>
    /// <param name="summonedChatacter">Summoned chatacter.</param>
    private void HeroesSummoned(Character summonedChatacter) {
        List<ActiveQuest> activeQuests = GetActiveAchievementsAndQuests();
        Dictionary<ActiveQuest, int> progressesToUpdate = new Dictionary<ActiveQuest, int>();  // the delta of progress we want updated...

        foreach (ActiveQuest activeQuest in activeQuests) {
            DB.QuestDB.QuestDaily questDailyData = DB.QuestDB.GetDataForActiveQuest(activeQuest);
            // Quests without daily data are logged and skipped.
            if (questDailyData == null) {
                Debug.LogError(string.Format("QuestManager.HeroesSummoned: Quest with ID {0} does not exist.", activeQuest.questID));
                continue;
            }

            if (questDailyData.goalType != (int)DB.QuestDB.GoalType.Summon) {
                continue;
            }

            // An empty reqProperty accepts a summon of any rarity.
            if(Core.Str.IsEmpty(questDailyData.reqProperty) || Core.Str.Equals(questDailyData.reqProperty, summonedChatacter.rarityName)) {
                progressesToUpdate[activeQuest] = 1;
            }
        }

        ProgressActiveQuests(progressesToUpdate);
    }
    
    /// <summary>
    /// Heroes awakened
    /// </summary>
    /// <param name="count">Count.</param>
    private void HeroAwakened(int count) {
        List<ActiveQuest> activeQuests = GetActiveAchievementsAndQuests();
        Dictionary<ActiveQuest, int> progressesToUpdate = new Dictionary<ActiveQuest, int>();  // the delta of progress we want updated...

        foreach (ActiveQuest activeQuest in activeQuests) {
            DB.QuestDB.QuestDaily questDailyData = DB.QuestDB.GetDataForActiveQuest(activeQuest);
            if (questDailyData.goalType == (int)DB.QuestDB.GoalType.Awakening) {
                // Adds the whole count as the delta.
                progressesToUpdate[activeQuest] = count;
            }
        }

        ProgressActiveQuests(progressesToUpdate);
    }

    private void HeroSkillsLeveled(int count) {
        List<ActiveQuest> activeQuests = GetActiveAchievementsAndQuests();
        Dictionary<ActiveQuest, int> progressesToUpdate = new Dictionary<ActiveQuest, int>();  // the delta of progress we want updated...

        foreach (ActiveQuest activeQuest in activeQuests) {
            DB.QuestDB.QuestDaily questDailyData = DB.QuestDB.GetDataForActiveQuest(activeQuest);
            if (questDailyData.goalType == (int)DB.QuestDB.GoalType.LevelSkill) {
                progressesToUpdate[activeQuest] = count;
            }
        }

        ProgressActiveQuests(progressesToUpdate);
    }
    
    public void ItemsUpdated(Dictionary<int, int> newItems, string source) 	{
        Debug.LogWarning("testing items updated: ");
        if(newItems!=null) {
            Dictionary<ActiveQuest, int> progressesToUpdate = new Dictionary<ActiveQuest, int>();  // the delta of progress we want updated...
            foreach (int itemID in newItems.Keys) {
                // Only decreases of CookingINIT items count. Each such item adds 1, whatever the
                // amount, and all of them go in one request. Example: two ingredients used up
                // makes one call of +2.
                if(DB.ItemDB.GetItem(itemID).category==(int)ServerObjects.ItemCategory.CookingINIT && newItems[itemID] < 0) {	// only negative changes count...
                    
                    List<ActiveQuest> activeQuests = GetActiveAchievementsAndQuests();
                        
                    foreach (ActiveQuest activeQuest in activeQuests) {
                        DB.QuestDB.QuestDaily questDailyData = DB.QuestDB.GetDataForActiveQuest(activeQuest);
                        if(questDailyData==null) {
                        } else if(questDailyData.goalType==(int)DB.QuestDB.GoalType.CookingIngredient ) {
                            int delta;
                            progressesToUpdate.TryGetValue(activeQuest, out delta);
                            progressesToUpdate[activeQuest] = delta + 1;   // this is a decrease in item qty...
                        }
                    }

                }
            }			
            ProgressActiveQuests(progressesToUpdate);
        }
    }
    
    public void PetUpgraded(Pet pet, string source) {
        List<ActiveQuest> activeQuests = GetActiveAchievementsAndQuests();
        Dictionary<ActiveQuest, int> progressesToUpdate = new Dictionary<ActiveQuest, int>();  // the delta of progress we want updated...

        foreach (ActiveQuest activeQuest in activeQuests) {
            DB.QuestDB.QuestDaily questDailyData = DB.QuestDB.GetDataForActiveQuest(activeQuest);
            if (questDailyData.goalType == (int)DB.QuestDB.GoalType.LevelPet) {
                progressesToUpdate[activeQuest] = 1;
            }
        }

        ProgressActiveQuests(progressesToUpdate);
    }
    
    public void UnitRankUp(Character c, string source) {
        List<ActiveQuest> activeQuests = GetActiveAchievementsAndQuests();
        Dictionary<ActiveQuest, int> progressesToUpdate = new Dictionary<ActiveQuest, int>();  // the delta of progress we want updated...

        foreach (ActiveQuest activeQuest in activeQuests) {
            DB.QuestDB.QuestDaily questDailyData = DB.QuestDB.GetDataForActiveQuest(activeQuest);
            if (questDailyData.goalType == (int)DB.QuestDB.GoalType.RankupHero) {
                progressesToUpdate[activeQuest] = 1;
            }
        }

        ProgressActiveQuests(progressesToUpdate);
    }
    
    public void BrawlEnded(int placementIndex) {
        List<ActiveQuest> activeQuests = GetActiveAchievementsAndQuests();
        Dictionary<ActiveQuest, int> progressesToUpdate = new Dictionary<ActiveQuest, int>();  // the delta of progress we want updated...

        foreach (ActiveQuest activeQuest in activeQuests) {
            DB.QuestDB.QuestDaily questDailyData = DB.QuestDB.GetDataForActiveQuest(activeQuest);

            if (questDailyData.goalType == (int)DB.QuestDB.GoalType.BrawlComplete) {
                progressesToUpdate[activeQuest] = 1;

            } else if (questDailyData.goalType == (int)DB.QuestDB.GoalType.BrawlChampion && placementIndex == 0) {
                progressesToUpdate[activeQuest] = 1;
            }
        }

        ProgressActiveQuests(progressesToUpdate);
    }
    #endregion
}
