/*
 * Static lookup tables for account levels and hero awakening, each filled from a text asset named
 * after its class and deserialized by ObjectSerializer. Each query loads its table on first use
 * through init(). Reset() drops a table so the next query loads it again. Account level rows are
 * keyed by level; GetAccountLevel, GetExpPctToNextLevel and ExpToLevel turn experience into a
 * level, a progress fraction or the experience still needed. Awakening rows sit in a list searched
 * by class ID and awakening level, and GetAwakendLevel reads the awakening level from a unit key
 * dictionary.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace DB
{
    /// <summary>
    /// One row of the account level table, where exp is the experience threshold at which level is
    /// reached, as GetAccountLevel compares it with exp &lt;= userExp.
    /// </summary>
    [Serializable]
    public class AccountLevelObj
    {
        public int level;

        public int exp;

        public int maxStamPVE;

        public int maxStamQuickLoot;

        public int craftingID;

        public int keyID;

        public int maxStoreHeroCommon;

        public int maxStoreHeroRare;

        public int maxStoreHeroVRare;

        public int maxStoreHeroMythic;

        public int maxStoreHeroLegendary;
    }

    public class AccountLevelDB
    {
        /// <summary>
        /// Rows keyed by level; null means not loaded yet, and every query calls init() in that
        /// case.
        /// </summary>
        static private Dictionary<int, AccountLevelObj> s_AccountLevelData = null;

        /// <summary>
        /// Clears the table so the next query reloads it from the asset.
        /// </summary>
        static public void Reset()
        {
            s_AccountLevelData = null;
        }

        static public void initFromEditor()
        {
        }
        /// <summary>
        /// Replaces any loaded table with a fresh deserialization of the "AccountLevelDB" asset.
        /// </summary>
        static public void init()
        {
            TextAsset text = DBFileHelper.TestLoadFromAB("AccountLevelDB");
            var serializer = new ObjectSerializer<Dictionary<int, AccountLevelObj>>();
            s_AccountLevelData = serializer.GetSerializedObjectFromTextAsset(text);
        }

        static private void initFromJSON()
        {
        }

        /// <summary>
        /// Returns null when no row exists for lvl.
        /// </summary>
        static public AccountLevelObj GetAccountLevelData(int lvl)
        {
            if (s_AccountLevelData == null)
            {
                init();
            }

            if (s_AccountLevelData.ContainsKey(lvl))
            {
                return s_AccountLevelData[lvl];
            }

            return null;
        }

        /// <summary>
        /// Gives the fraction of the way from the current level's threshold to the next one,
        /// clamped to 0..1. For example, thresholds 100 and 300 with 200 exp give 100 / 200 = 0.5.
        /// At the highest level there is no next row, so the result is 0.
        /// </summary>
        static public float GetExpPctToNextLevel()
        {
            int currLevel = AccountLevelDB.GetAccountLevel(BlitzHelper.currentUser.exp);
            AccountLevelObj obj1 = AccountLevelDB.GetAccountLevelData(currLevel);
            AccountLevelObj obj2 = AccountLevelDB.GetAccountLevelData(currLevel + 1);

            if (obj1 != null && obj2 != null)
            {
                // The float cast keeps the division from truncating to 0 or 1.
                return Mathf.Clamp((BlitzHelper.currentUser.exp - obj1.exp) / (float)(obj2.exp - obj1.exp), 0f, 1f);
            }

            return 0;
        }

        /// <summary>
        /// Scans every row for the highest level whose threshold is at or below userExp. For
        /// example, thresholds 1:0, 2:100 and 3:250 with userExp 180 give level 2. The result
        /// starts at 1, so it is 1 when no row qualifies.
        /// </summary>
        static public int GetAccountLevel(long userExp)
        {
            if (s_AccountLevelData == null)
            {
                init();
            }

            int maxLvl = 1;
            foreach (int level in s_AccountLevelData.Keys)
            {
                if (s_AccountLevelData[level].exp <= userExp && s_AccountLevelData[level].level > maxLvl)
                {
                    maxLvl = s_AccountLevelData[level].level;
                }
            }

            return maxLvl;
        }

        /// <summary>
        /// Returns the target level's threshold minus the current user's exp, which is negative
        /// once that level is passed. With no current user, exp counts as 0. If no row has that
        /// level, the result is -1.
        /// </summary>
        static public long ExpToLevel(int level)
        {
            if (s_AccountLevelData == null)
            {
                init();
            }

            long currExp = BlitzHelper.currentUser != null ? BlitzHelper.currentUser.exp : 0;
            foreach (var levelObj in s_AccountLevelData.Values)
            {
                if (levelObj.level == level)
                {
                    return levelObj.exp - currExp;
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// One awakening row for a class at one awakening level.
    /// </summary>
    [Serializable]
    public class AwakenObj
    {
        public int classID;

        public int awakeLvl;

        public int hp;

        public int att;

        public int def;

        public int spd;

        public int crit;

        public float critDmg;

        public float special;

        public float penetration;

        public int craftingID;

        public bool isNewSkill;

        public string skillDesc;

    }


    public class AwakenDB
    {

        /// <summary>
        /// Highest awakening level GetAwakendLevel checks for.
        /// </summary>
        private const int awakenLvlMax = 9;
        static private List<AwakenObj> s_AwakenData = null;
        /// <summary>
        /// Maps awakening level n to its unit key ID, which is 100 + n for levels 1 to 9.
        /// </summary>
        static public Dictionary<int, int> s_AwakenKeys = new Dictionary<int, int>()
    {
        {1,101},
        {2,102},
        {3,103},
        {4,104},
        {5,105},
        {6,106},
        {7,107},
        {8,108},
        {9,109}
    };

        static public Color s_AwakenColor1 = Color.blue;
        static public Color s_AwakenColor2 = Color.cyan;
        static public Color s_AwakenColor3 = Color.red;


        static public void Reset()
        {
            s_AwakenData = null;
        }

        /// <summary>
        /// GetAwakenLevel passed by the player's unitkeys
        /// </summary>
        static public int GetAwakendLevel(Dictionary<int, int> unitKeys)
        {
            if (unitKeys == null)
                return 0;

            // Counts down from 9 so the highest held key wins; keys 102 and 105 give 5. The result
            // is 0 with no matching key or a null dictionary.
            for (int i = awakenLvlMax; i > 0; i--)
            {
                if (unitKeys.ContainsKey(s_AwakenKeys[i]))
                    return i;
            }

            return 0;
        }

        static public void initFromEditor()
        {
        }

        /// <summary>
        /// Replaces the list with a fresh deserialization of the "AwakenDB" asset.
        /// </summary>
        static public void init()
        {
            TextAsset text = DBFileHelper.TestLoadFromAB("AwakenDB");
            var serializer = new ObjectSerializer<List<AwakenObj>>();
            s_AwakenData = serializer.GetSerializedObjectFromTextAsset(text);
        }

        static private void initFromJSON()
        {
        }

        /// <summary>
        /// Linear scan that returns the first row matching both class and level; the result is 0
        /// when none matches.
        /// </summary>
        static public int GetAwakeningCraftingID(int classID, int newAwakeLvl)
        {
            if (s_AwakenData == null)
            {
                init();
            }
            foreach (AwakenObj obj in s_AwakenData)
            {
                if (obj.awakeLvl == newAwakeLvl && obj.classID == classID)
                {
                    return obj.craftingID;
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns false when no row matches the class and level.
        /// </summary>
        static public bool AwakenSkillIsNew(int classID, int newAwakeLvl)
        {
            if (s_AwakenData == null)
            {
                init();
            }

            foreach (AwakenObj obj in s_AwakenData)
            {
                if (obj.awakeLvl == newAwakeLvl && obj.classID == classID)
                {
                    return obj.isNewSkill;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns an empty string when no row matches the class and level.
        /// </summary>
        static public string GetAwakenSkillDesc(int classID, int newAwakeLvl)
        {
            if (s_AwakenData == null)
            {
                init();
            }

            foreach (AwakenObj obj in s_AwakenData)
            {
                if (obj.awakeLvl == newAwakeLvl && obj.classID == classID)
                {
                    return obj.skillDesc;
                }
            }

            return string.Empty;
        }
    }
}
