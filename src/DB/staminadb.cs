/*
 * Loads stamina refill prices from the StaminaDB asset on first use and prices a refill by stamina
 * type and currency. Stamina names come from a fixed two-entry table that needs no loading, so
 * Reset clears only the loaded prices.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace DB
{
    public class StaminaDB
    {
        [System.Serializable]
        public class StaminaCostObj
        {
            public int StaminaType;
            public int cost;
            public int currencyType;
        }

        private static List<StaminaCostObj> s_StamCosts = null;
        private static Dictionary<int, string> s_StamNames = new Dictionary<int, string>() { { 1, "PvE Stamina" }, { 2, "PvP Stamina" } };

        public static void Reset()
        {
            s_StamCosts = null;
        }

        public static void InitFromEditor()
        {

        }

        public static void Init()
        {
            TextAsset _textAsset = DBFileHelper.TestLoadFromAB("StaminaDB");
            ObjectSerializer<List<StaminaCostObj>> _serializer = new ObjectSerializer<List<StaminaCostObj>>();
            s_StamCosts = _serializer.GetSerializedObjectFromTextAsset(_textAsset);
        }

        private static void InitFromJSON()
        {
        }

        /// <summary>
        /// Uses the first entry that matches both currency and stamina type and multiplies its
        /// per-unit cost by amountToFill: a cost of 3 and an amount of 4 give 12. Returns 0 when no
        /// entry matches.
        /// </summary>
        public static int GetStaminaFillCost(int staminaType, int amountToFill, int currType)
        {
            if(s_StamCosts == null){
                Init();
            }
            foreach(StaminaCostObj _stamCost in s_StamCosts)
            {
                if(_stamCost.currencyType == currType && _stamCost.StaminaType == staminaType)
                {
                    return _stamCost.cost * amountToFill;
                }
            }
            return 0;
        }

        /// <summary>
        /// Types other than 1 and 2 give an empty string.
        /// </summary>
        public static string GetStaminaName(int stamType)
        {
            if(s_StamNames.ContainsKey(stamType))
            {
                return s_StamNames[stamType];
            }
            return string.Empty;
        }
        
    }

}
