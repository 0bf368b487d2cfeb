/*
 * Data-only classes for replies from the game server. ServerObj_Response is the top-level shape,
 * with one field for each kind of change a request can report. The smaller classes describe the
 * entries inside it, such as added items, keys, unit experience, pets, PvP opponents, event tables
 * and side quests. None of them has logic; the few constructors only copy their arguments into
 * fields.
 */
using System.Collections.Generic;

namespace ServerObjects
{
    /// <summary>
    /// Fields without an initializer start as null, false or zero. The stamina and quick-loot
    /// stamina values, their timestamps, numTrophies and currentTime start at -1, which lets an
    /// unset value be told apart from a real zero.
    /// </summary>
    public class ServerObj_Response
    {
        public bool success;
        public Dictionary<int, long> cur;
        public Dictionary<int, long> currency;
        public keyObj[] keysAdded;

        public itemsAddedObj[] itemsAdded;
        /// <summary>
        /// Unlike itemsAdded, which is an array, added units come keyed by an int.
        /// </summary>
        public Dictionary<int, unitDataObj> unitsAdded;
        public int[] unitsRemoved;
        public unitDataObj unitData;
        public unitexpResponseObj[] unitExp;
        public currAddedObj[] curAdded;
        public itemsRemovedObj[] removedItems;
        public unitKeyAddObj[] unitKeysAdded;
        public Pet[] petAdded;
        public PetRemovedObj petRemoved;
        public Pet petUpgraded;
        public PetUnequippedObj[] petsUnequipped;
        public Pet petEquipped;

        /// <summary>
        /// -1 stays in place unless the reply carries a stamina value.
        /// </summary>
        public float stamina = -1;
        public long staminaTimestamp = -1;
        public float quickLootStamina = -1;
        public long quickLootStaminaTimestamp = -1;
        /// <summary>
        /// oppData and oppDataRaid share the same opponent shape.
        /// </summary>
        public pvpOppData[] oppData;
        public pvpOppData[] oppDataRaid;
        public int[] userExpAdded;
        public int battleID;
        public int pvpID;
        public int numTrophies = -1;
        public int pvpDayWins;
        public long pvpChestResetTS;
        public itemsAddedObj chestItemAdded;
        public bool loggedOut;
        public string error;
        public Mail[] mail;
        public ActiveQuest[] activeQuests;
        public DB.PvpDB.Tournament tournament;
        public DB.PvpDB.BattleLog[] PVPLogs;
        public DailyShopHero dailyShopHero;
        public DailyHeroPiece dailyHeroPieces;
        public DailyHeroPieceNew[] dailyHeroPiecesNew;
        public List<LeaderboardUserDataFull> leaderboardUsers;
        public DB.PvpDB.Tournament prevTournament;
        public ResetTimerManager.ResetTime[] resetTimers;
        public long currentTime = -1;
        public string dailyRewardJson;
        public string debugString;
        public AccountConflictObj accountConflicts;
        public string battleOverKey;
        public Brawl brawl;
        public List<Brawl> endedBrawls;

        public EventData eventData;
        public int refreshCount;
        public List<UserSideQuest> sideQuests;
        public long sideQuestLastRefresh;

        public long pushTime;
        public string msgID;

        public string rawJson;
        public float energyAdded;
    }

    /// <summary>
    /// The only constructor takes both values, so this class has no parameterless constructor.
    /// </summary>
    public class itemsAddedObj
    {
        public int itemID;
        public int quantity;
        public itemsAddedObj(int itemID, int quantity)
        {
            this.itemID = itemID;
            this.quantity = quantity;
        }
    }

    public class keyObj
    {
        public int keyID;
        public int quantity;
    }

    public class itemsRemovedObj
    {
        public int itemID;
        public int quantity;
    }

    public class unitDataObj
    {
        public int unitID;
        public int classID;
        public int exp;
        public int rank;
        public string name;
        public Dictionary<int, int> unitKeys; //keyID, amount
    }
    public class unitexpResponseObj
    {
        public int unitID;
        public int exp;
        public int level;
    }

    /// <summary>
    /// Constructor arguments come amount first, then currency type; the fields keep that same
    /// order.
    /// </summary>
    public class currAddedObj
    {
        public int amount;
        public int currencyType;
        public currAddedObj(int iAmount, int iCurrencyType)
        {
            amount = iAmount;
            currencyType = iCurrencyType;
        }
    }
    public class AccountConflictObj
    {
        public int userID;
        public int level;
        public string platform;
        public string platformID;
        public string username; //Guest Login
        public string password; //Guest Login
    }
    public class unitKeyAddObj
    {
        public int keyID;
        public int quantity;
        public int unitID;
    }
    /// <summary>
    /// Pairs an id with an exp amount, separately from unitexpResponseObj, which also carries a
    /// level.
    /// </summary>
    public class UnitExp
    {
        public int id;
        public int exp;
    }
    public class FriendshipObj
    {
        public int classID1;
        public int classID2;
        public int exp;
    }
    public class PetAddedObj
    {
        public int petID;
        public int typeID;
        public int petAttribID;
    }
    public class PetRemovedObj
    {
        public int petID;
        public int unitID;
        public int sellValue;
    }
    public class PetUpgradedObj
    {
        public int petID;
        public int petAttribID;
        public int stars;
    }
    public class PetUnequippedObj
    {
        public int petID;
        public int unitID;
        public int cost;
    }
    public class PetEquipped
    {
        public int petID;
        public int unitID;
    }

    /// <summary>
    /// Describes one PvP opponent: keys and items are plain int arrays, while units and pets hold
    /// full objects.
    /// </summary>
    public class pvpOppData
    {
        public int userID;
        public int level;
        public int[] keys;
        public int[] items;
        public Dictionary<int, pvpUnitObj> units;

        public int[] pvpDefenders;
        public int numTrophies;
        public string username;
        public List<Pet> pets;
    }

    public class pvpUnitObj
    {
        public int unitID;
        public int classID;
        public int level;
        public int rank;
        public int exp;
        public int[] itemLevels;
        public Dictionary<int, int> unitKeys; //keyID, amount
        public string name;

        /// <summary>
        /// The arrays and dictionary passed in are stored by reference, not copied, so later
        /// changes made by the caller show through.
        /// </summary>
        public pvpUnitObj(int unitID, int classID, int level, int rank, int exp, int[] itemLevels, Dictionary<int, int> unitKeys, string name)
        {
            this.unitID = unitID;
            this.classID = classID;
            this.level = level;
            this.rank = rank;
            this.exp = exp;
            this.itemLevels = itemLevels;
            this.unitKeys = unitKeys;
            this.name = name;
        }
    }

    /// <summary>
    /// Marked Serializable, unlike the other classes here; every table except the rewards list is
    /// keyed by string.
    /// </summary>
    [System.Serializable]
    public class EventData
    {
        public Dictionary<string, GSSchedule> schedule;
        public Dictionary<string, GSNews> news;
        public Dictionary<string, GSChallengeEvent> challengeEvents;
        public Dictionary<string, GSChallengeEventBattle> challengeEventBattles;
        public Dictionary<string, GSStoreEvent> storeEvents;
        public Dictionary<string, GSExpEvent> expEvents;
        public List<string> challengeEventBattlesRewardsCollected;
    }

    /// <summary>
    /// complete, won and collected are int fields, not bool, and endTS is an int rather than a long
    /// like the other timestamps here.
    /// </summary>
    public class UserSideQuest
    {
        public int ID;
        public int sideQuestID;
        public int endTS;
        public int complete;
        public int won;
        public int collected;
        public int slot;
        public int[] units;
    }
}
