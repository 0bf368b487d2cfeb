/*
 * Holds the PvP static data loaded from the PvpDB asset in one static pvpObj: tiers, win rewards
 * and tournament rewards. It also defines runtime classes for a tournament leaderboard and for
 * battle logs. Every lookup that reads the data calls Init first when the data is null, so Reset
 * only drops the data and the next lookup reloads it. Tier lookups match either a tier ID or an
 * inclusive trophy range, and the win-reward lookups depend on the order of the pvpWinRewards
 * array. Tournament caches users grouped by rank, AlterUserTrophyDelta clears that cache, and
 * BattleLog parses its JSON lazily into player and opponent.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DB;
using ServerObjects;

namespace DB
{
    public class PvpDB
    {
        [Serializable]
        public class pvpObj
        {
            public pvpWinReward[] pvpWinRewards;
            public pvpTournyReward[] pvpTournyRewards;
            public pvpTier[] pvpTiers;
        }
        [Serializable]
        public class pvpWinReward
        {
            public int wins;
            public int craftingID;
            public int pvpTier;
        }
        [Serializable]
        public class pvpTier
        {
            public int ID;
            public int minTrophy;
            public int maxTrophy;
            public string name;
            public string localizedName;
            public string icon;
            public string banner;
            public string badge;
        }
        [Serializable]
        public class pvpTournyReward
        {
            public int tier;
            public int rankMin;
            public int rankMax;
            public pvpTournyRewardItem[] rewards;

            /// <summary>
            /// Every item gets a trailing comma and space. For tier 1, ranks 1 to 10 and one item
            /// with itemID 5 and quantity 2, the result is "[ tier 1, rankMin 1, rankMax 10,
            /// rewards [ [ itemID 5, quantity 2 ], ], ]".
            /// </summary>
            public static string GenerateLog(pvpTournyReward reward)
            {
                string rewardsLog = string.Empty;
                foreach (pvpTournyRewardItem reward_item in reward.rewards)
                {
                    rewardsLog += string.Format("[ itemID {0}, quantity {1} ], ", reward_item.itemID, reward_item.quantity);
                }

                return string.Format("[ tier {0}, rankMin {1}, rankMax {2}, rewards [ {3}], ]", reward.tier, reward.rankMin, reward.rankMax, rewardsLog);
            }
        }
        [Serializable]
        public class pvpTournyRewardItem
        {
            public int itemID;
            public int quantity;
        }
        
        public class Tournament
        {
            public int tier;
            public int weekID;
            public TournamentUser[] users;
            public int endtime;
            public float SecondsRemaining()
            {
                return DBTimeHelper.SecondsUntilTimestamp(endtime);
            }
            /// <summary>
            /// Linear scan that returns the first user with the ID, or null when users is null or
            /// no user matches.
            /// </summary>
            public TournamentUser UserById(int ID)
            {
                if (users == null) return null;
                for (int x = 0; x < users.Length; x++)
                {
                    if (users[x].ID == ID) return users[x];
                }
                return null;
            }
            /// <summary>
            /// Adds tChange to the first matching user's delta and clears the rank cache. An
            /// unknown ID changes nothing and keeps the cache.
            /// </summary>
            public void AlterUserTrophyDelta(int userID, int tChange)
            {
                if (users == null) return;
                for (int x = 0; x < users.Length; x++)
                {
                    if (users[x].ID == userID)
                    {
                        users[x].trophyDelta+=tChange;
                        _rankings = null;
                        return;
                    }
                }
            }

            //dict key: trophyDelta, value: list of userIDs with that trophyDelta
            private Dictionary<int, List<int>> _rankings;
            /// <summary>
            /// Keys are 1-based ranks and values are the IDs that share that rank, as built by
            /// Rankings.
            /// </summary>
            public Dictionary<int, List<int>> rankings
            {
                get
                {
                    // Rankings are computed once and cached. Later calls to AlterUserTrophyDelta
                    // clear this cache, so the next read uses the current deltas.
                    if (_rankings == null)
                    {
                        _rankings = Rankings();
                    }
                    return _rankings;
                }
            }

            /// <summary>
            /// Groups user IDs by their trophyDelta value, keeping each group in users array order.
            /// A null users array gives an empty dictionary.
            /// </summary>
            public Dictionary<int, List<int>> UsersByTrophyCount()
            {
                var byTrophyCount = new Dictionary<int, List<int>>();
                if (users == null) return byTrophyCount;
                foreach (var user in users)
                {
                    var trophyCount = user.trophyDelta;
                    if (!byTrophyCount.ContainsKey(trophyCount))
                    {
                        byTrophyCount[trophyCount] = new List<int>();
                    }
                    byTrophyCount[trophyCount].Add(user.ID);
                }
                return byTrophyCount;
            }

            /// <summary>
            /// Sorts the distinct deltas from highest to lowest, gives tied users the same rank,
            /// then skips ahead by the size of the tie. For deltas 30, 30 and 10, both users with
            /// 30 go under rank 1 and the user with 10 goes under rank 3; rank 2 is absent.
            /// </summary>
            private Dictionary<int, List<int>> Rankings()
            {
                var trophyCountsToIDs = UsersByTrophyCount();

                //grab unique trophy counts
                var trophyTally = new List<int>(trophyCountsToIDs.Keys);
                // Comparing y against x puts the largest delta first, so rank 1 goes to the
                // highest delta.
                trophyTally.Sort((int x, int y) => { return y.CompareTo(x); });
                var usersByRank = new Dictionary<int, List<int>>();
                var rank = 1; //ranking isn't 0-based; it's a 1-based index

                foreach (var tRow in trophyTally)
                {
                    usersByRank[rank] = trophyCountsToIDs[tRow];
                    rank += usersByRank[rank].Count; //in case there are multiple users with same trophy count
                }

                return usersByRank;
            }

            /// <summary>
            /// Returns 0 both for IDs that are missing from users and when no rank holds the ID;
            /// ranks start at 1, so 0 never collides with a real rank. Reading rankings here
            /// rebuilds the cache if AlterUserTrophyDelta cleared it.
            /// </summary>
            public int RankingForUser(int userID)
            {
                TournamentUser user = this.UserById(userID);
                if (this.rankings != null && user != null)
                {
                    foreach (var kvPair in this.rankings)
                    {
                        foreach (var tuID in kvPair.Value)
                        {
                            if (userID == tuID) return kvPair.Key;
                        }
                    }
                }
                return 0;
            }

            /// <summary>
            /// Returns null when users is null. The new list holds the same TournamentUser objects,
            /// so writing the current user's pvpTrophies into trophies also changes that user
            /// inside users.
            /// </summary>
            public List<TournamentUser> SortedUsers()
            {
                if (users == null) return null;
                List<TournamentUser> byDelta = new List<TournamentUser>(users);
                for (int i = 0; i < byDelta.Count; i++)
                {
                    if (byDelta[i].ID == BlitzHelper.currentUser.ID)
                    {
                        byDelta[i].trophies = BlitzHelper.currentUser.pvpTrophies;
                        break;
                    }
                }
                // Descending by trophyDelta, the same order Rankings uses. List.Sort is not
                // stable, so users with equal deltas may come back in any order relative to each
                // other.
                byDelta.Sort((TournamentUser a, TournamentUser b) => { return b.trophyDelta.CompareTo(a.trophyDelta); });
                return byDelta;
            }
        }
        public class TournamentUser
        {
            public string name;
            public int ID;
            public int trophies;
            public int trophyDelta;
            public int exp;
            /// <summary>
            /// Recomputed from exp through AccountLevelDB on every read; nothing is cached.
            /// </summary>
            public int level
            {
                get
                {
                    return AccountLevelDB.GetAccountLevel(exp);
                }
            }
        }
        
        public class BattleLog
        {
            public int oppID;
            public int status;
            public int endTime;
            public string username;
            public int userlevel;

            //this is a JSON with a dict: {"user":{pvpplayer}, "opp":{pvpplayer}}
            public string json;
            private BattleLogUser _player;
            /// <summary>
            /// The first read parses the whole json and keeps only the "user" entry. If the key is
            /// absent, the dictionary indexer throws KeyNotFoundException.
            /// </summary>
            public BattleLogUser player
            {
                get
                {
                    if (_player == null)
                    {
                        Dictionary<string,BattleLogUser> battlePlayers = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string,BattleLogUser>>(json);
                        _player = battlePlayers["user"];
                    }
                    return _player;
                }
            }
            private BattleLogUser _opponent;
            /// <summary>
            /// Parses json again on its own first read, independently of player, and keeps the
            /// "opp" entry.
            /// </summary>
            public BattleLogUser opponent
            {
                get
                {
                    if (_opponent == null)
                    {
                        Dictionary<string,BattleLogUser> battlePlayers = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string,BattleLogUser>>(json);
                        _opponent = battlePlayers["opp"];
                    }
                    return _opponent;
                }
            }
        }
        public class BattleLogUser
        {
            public List<BattleLogUnit> units;
            public int trophyChange;
            public int trophies;
        }
        public class BattleLogUnit
        {
            public int classID;
            public int lvl;
            public float hpPct;
            public int power;
        }

        public static readonly int[] s_PlacementMatchkeys = { 11, 12, 13 };
        private static Dictionary<int, string> s_leagueAccountIconNames = new Dictionary<int, string>() { { 1, "ID_1straw" }, { 2, "ID_2stone" }, { 3, "ID_3blackiron" }, { 4, "ID_4gold" }, { 5, "ID_5caernsteel" }, { 6, "ID_6jade" }, { 7, "ID_7bloodstone" }, };
        private static pvpObj s_Pvpdata = null;

        /// <summary>
        /// Only clears the data; the next lookup that reads it reloads it through Init.
        /// </summary>
        public static void Reset()
        {
            s_Pvpdata = null;
        }

        public static void InitFromEditor()
        {
        }

        /// <summary>
        /// Deserializes the PvpDB asset into s_Pvpdata, replacing any earlier data, then fills each
        /// tier's localizedName from its name. If pvpTiers comes back null, the loop throws.
        /// </summary>
        public static void Init()
        {
            TextAsset _textAsset = DBFileHelper.TestLoadFromAB("PvpDB");
            ObjectSerializer<pvpObj> _serializer = new ObjectSerializer<pvpObj>();
            s_Pvpdata = _serializer.GetSerializedObjectFromTextAsset(_textAsset);
            foreach (pvpTier _pvpTier in s_Pvpdata.pvpTiers)
                _pvpTier.localizedName = LocUtil.Localize(_pvpTier.name);
        }

        private static void InitFromJSON()
        {
        }

        /// <summary>
        /// Builds a new dictionary on each call, keyed from 10 upward; each key also goes in as the
        /// first constructor argument of its entry. placementProgress 0 and 1 give three entries
        /// (10 to 12). Any other value, negatives included, takes the last branch and gives four
        /// (10 to 13).
        /// </summary>
        public static Dictionary<int, pvpUnitObj> GetFakedOpponents(int placementProgress)
        {
            var baseFakedPlayerID = 10;
            Dictionary<int, pvpUnitObj> fakedOpponents = new Dictionary<int, pvpUnitObj>();

            if (placementProgress == 0)
            {
                var buffs = new Dictionary<int, int>() { { 101, 1 }, { 102, 1 }, { 103, 1 }, {104, 1} };
                fakedOpponents.Add(baseFakedPlayerID, new pvpUnitObj(baseFakedPlayerID, 58, 6, 1, 680, null, buffs, "Ursus Warcaller"));
                
                // buffs is rebound to a new dictionary rather than cleared, so the dictionary
                // already passed to the first entry stays unchanged.
                buffs = new Dictionary<int, int>() { { 101, 1 } };
                fakedOpponents.Add(baseFakedPlayerID + 1, new pvpUnitObj(baseFakedPlayerID + 1, 183, 8, 1, 550, null, buffs, "Natalia"));
                fakedOpponents.Add(baseFakedPlayerID + 2, new pvpUnitObj(baseFakedPlayerID + 2, 33, 8, 1, 550, null, null, "Lesser Wolf")); //  Lesser Wolf
            }
            else if (placementProgress == 1)
            {
                var buffs = new Dictionary<int, int>() { { 101, 1 }, { 102, 1 } };
                fakedOpponents.Add(baseFakedPlayerID, new pvpUnitObj(baseFakedPlayerID, 88, 6, 1, 700, null, buffs, "Red Branch Ranger")); // Red Branch Ranger
                fakedOpponents.Add(baseFakedPlayerID + 1, new pvpUnitObj(baseFakedPlayerID + 1, 41, 5, 1, 250, null, null, "Centaur Lancer")); // Centaur Lancer
                fakedOpponents.Add(baseFakedPlayerID + 2, new pvpUnitObj(baseFakedPlayerID + 2, 155, 6, 1, 230, null, null, "Sap Stumbler")); // Sap Stumbler
            }
            else
            {
                var buffs = new Dictionary<int, int>() { { 101, 1 }, { 102, 1 }, { 103, 1 } };
                fakedOpponents.Add(baseFakedPlayerID, new pvpUnitObj(baseFakedPlayerID, 97, 7, 1, 620, null, buffs, "Trelis Barbarian"));
                fakedOpponents.Add(baseFakedPlayerID + 1, new pvpUnitObj(baseFakedPlayerID + 1, 193, 8, 1, 520, null, null, "Dark Wisp")); // Dark Wisp
                fakedOpponents.Add(baseFakedPlayerID + 2, new pvpUnitObj(baseFakedPlayerID + 2, 33, 8, 1, 520, null, null, "Lesser Wolf")); // Lesser Wolf

                buffs = new Dictionary<int, int>() { { 101, 1 }, { 102, 1 }, {103, 1} };
                fakedOpponents.Add(baseFakedPlayerID + 3, new pvpUnitObj(baseFakedPlayerID + 3, 25, 8, 1, 1600, null, buffs, "Unicorn")); // Unicorn
            }
            
            return fakedOpponents;
        }

        /// <summary>
        /// leagueID is matched against pvpTier.ID, not against an array index; the result is null
        /// when no tier has that ID.
        /// </summary>
        public static string GetLeagueAccountIcon(int leagueID)
        {
            pvpTier accountTier = DB.PvpDB.GetPVPTier(leagueID);
            if (accountTier != null) {
                return accountTier.icon;
            }
            return null;
        }

        /// <summary>
        /// Same ID lookup as GetLeagueAccountIcon, returning the banner field instead.
        /// </summary>
        public static string GetLeagueAccountBanner(int leagueID) {
            pvpTier accountTier = DB.PvpDB.GetPVPTier(leagueID);
            if(accountTier != null) {
                return accountTier.banner;
            }
            return null;
        }

        public static string GetLeagueAccountBadge(int leagueID)
        {
            pvpTier accountTier = DB.PvpDB.GetPVPTier(leagueID);
            if (accountTier != null)
            {
                return accountTier.badge;
            }
            return null;
        }

        /// <summary>
        /// Checks the items of every reward in every tier, not just the requested tier, and logs
        /// any item with an itemID or quantity below 1. Entries that trigger a log are still
        /// returned when their tier matches, and results keep the data's order.
        /// </summary>
        public static List<pvpTournyReward> GetTournamentRewards(int tier) {
            if(s_Pvpdata == null) {
                Init();
            }

            List<pvpTournyReward> rewards = new List<pvpTournyReward>();

            int index = 0;
            foreach(PvpDB.pvpTournyReward reward in s_Pvpdata.pvpTournyRewards) {
                // Incremented before it is used, so the logged index is 1-based: the first entry
                // logs as index 1.
                index++;

                foreach(pvpTournyRewardItem reward_item in reward.rewards) {
                    if(reward_item.itemID < 1){
                        Debug.LogError(string.Format("PvpDB.GetTournamentRewards: pvpTournyReward at index {0} has a reward item with the invalid itemID {1}.\npvpTournyReward object:\n{2}", index, reward_item.itemID, pvpTournyReward.GenerateLog(reward)));
                    }
                
                    if(reward_item.quantity < 1) {
                        Debug.LogError(string.Format("PvpDB.GetTournamentRewards: pvpTournyReward at index {0} has a reward item with the invalid quantity {1}.\npvpTournyReward object:\n{2}", index, reward_item.quantity, pvpTournyReward.GenerateLog(reward)));
                    }
                }

                if(reward.tier == tier) {
                    rewards.Add(reward);
                }
            }

            return rewards;
        }

        /// <summary>
        /// Returns the first tier whose ID equals tier, or null when none does.
        /// </summary>
        public static pvpTier GetPVPTier(int tier) {
            if(s_Pvpdata == null) {
                Init();
            }

            foreach(pvpTier this_tier in s_Pvpdata.pvpTiers) {
                if (this_tier.ID == tier) {
                    return this_tier;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the array index of the first tier whose inclusive range holds tCount, which need
        /// not equal its ID. With ranges 0–99 and 100–199, a count of 100 gives index 1. -1 means
        /// no range matched.
        /// </summary>
        public static int GetTierIndexByTrophyCount(int tCount)
        {
            if (s_Pvpdata == null)
            {
                Init();
            }
            for (int i = 0; i < s_Pvpdata.pvpTiers.Length; i++)
            {
                if (tCount >= s_Pvpdata.pvpTiers[i].minTrophy && tCount <= s_Pvpdata.pvpTiers[i].maxTrophy)
                {
                    return i;
                }
            }
            return -1;// trophyCount not found in DB
        }

        /// <summary>
        /// Same inclusive range test as GetTierIndexByTrophyCount, but returns the tier itself, or
        /// null.
        /// </summary>
        public static pvpTier GetPVPTierByTrophyCount(int tCount) {
            if(s_Pvpdata == null) {
                Init();
            }
            foreach(pvpTier this_tier in s_Pvpdata.pvpTiers) {
                if (tCount >= this_tier.minTrophy && tCount <= this_tier.maxTrophy) {
                    return this_tier;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns wins so far (Key) and wins needed (Value) toward the next reward of tier. It
        /// takes the first entry of that tier that needs more than totalWins; when the entry just
        /// before it in the array has the same tier, both numbers count from that earlier
        /// threshold. With tier entries at 5 and 10 wins, totalWins 7 gives (2, 5) and totalWins 3
        /// gives (3, 5). When no entry qualifies, both values are 0.
        /// </summary>
        public static KeyValuePair<int, int> GetNextWinsRewardsValues(int totalWins, int tier) {
            if (s_Pvpdata == null) {
                Init();
            }

            int winsRequired = 0;
            int winsCurrent = 0;

            for (int i = 0; i < s_Pvpdata.pvpWinRewards.Length; i++) {
                if (s_Pvpdata.pvpWinRewards[i].pvpTier == tier && s_Pvpdata.pvpWinRewards[i].wins > totalWins) {
                    if (i > 0 && s_Pvpdata.pvpWinRewards[i-1].pvpTier == tier) {
                        winsRequired = s_Pvpdata.pvpWinRewards[i].wins - s_Pvpdata.pvpWinRewards[i-1].wins;
                        winsCurrent = totalWins-s_Pvpdata.pvpWinRewards[i-1].wins;
                    }
                    else {
                        winsRequired = s_Pvpdata.pvpWinRewards[i].wins;
                        winsCurrent = totalWins;
                    }
                    break;
                }
            }
            return new KeyValuePair<int, int>(winsCurrent, winsRequired);
        }

        /// <summary>
        /// Returns the index of the first reward across all tiers that needs more wins than
        /// totalWins. Returns 0 when none does, the same value as the first index. Like the other
        /// lookups, this one calls Init first when no data is loaded.
        /// </summary>
        public static int ChestTierForWins(int totalWins)
        {
            if (s_Pvpdata == null)
            {
                Init();
            }
            int chestTier = 0;
            for(int i =0; i < s_Pvpdata.pvpWinRewards.Length; i++)
            {
                pvpWinReward winReward = s_Pvpdata.pvpWinRewards[i];
                // The comparison is strict. With thresholds 5, 10 and 20 in that order, 10 wins
                // gives index 2, because the 10-win entry counts as reached.
                if(totalWins < winReward.wins)
                {
                    chestTier = i;
                    break;
                }
            }

            return chestTier;
        }
    }

}
