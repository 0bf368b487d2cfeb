/*
 * Store catalogue data is loaded on first use from the "StoreDB" asset into one static
 * StoreImport, which holds store items, rarity rates, per-platform in-app purchase records, hero
 * rarity day limits and IAP price references. Init deserializes the asset and fills the localized
 * text fields, and every lookup except GetStoreItemCost calls Init while the data is null. Reset
 * clears the data, so the next lookup reloads and re-localizes it. GetStoreItems is the filter for
 * a store tab: it checks the current user's keys, their A/B group and event items that hide other
 * items.
 */
using UnityEngine;
using Core;
using System.Collections.Generic;
using System.Linq;

namespace DB
{
    public class StoreDB
    {
        [System.Serializable]
        public class StoreImport
        {
            public List<StoreObj>                   storeObj;
            public List<StoreRarityRate>            rarityRates;
            public List<IAPIOS>                     IAPsIOS;
            public List<IAPAndroid>                 IAPsAndroid;
            public List<StoreHeroRarityDayLimit>    heroRarityDayLimit;
            public List<IAP>                        IAPs;
        }

        /// <summary>
        /// One store entry; reqKey and hideKey are user key IDs, with 0 meaning no requirement, and
        /// visible and isEventItem are used as 0/1 flags by GetStoreItems.
        /// </summary>
        [System.Serializable]
        public class StoreObj
        {
            public int ID;
            public int craftingID;
            public int tabID;
            public int order;
            public int reqKey;
            public int hideKey;
            public int limit;
            public int limitTime;
            public int descQuantity;
            public int visible;
            public int IAPID;
            public int isEventItem;    // if active then lower priority items will be hidden
            public int hideStoreItemID;

            public string name;
            public string displayName;
            public string image;
            public string frontImage;
            public string desc;
            public string bannerTxt;

            public string localizedName;
            public string localizedDisplayName;
            public string localizedDescription;
            public string localizedBannerText;
        }

        [System.Serializable]
        public class IAPIOS
        {
            public int IAPID;
            public int appleID;
            public int descQuantity;
            public string displayName;
            public string desc;
            public string productID;
            public string localizedDisplayName;
            public string localizedDesc;
        }

        [System.Serializable]
        public class IAPAndroid
        {
            public int IAPID;
            public int descQuantity;
            public string displayName;
            public string desc;
            public string productID;
            public string localizedDisplayName;
            public string localizedDesc;
        }

        [System.Serializable]
        public class StoreItemIAP
        {
            public int IAPID;
            public int tabID;
            public int expireTS;

            public string image;
        }

        [System.Serializable]
        public class StoreHeroRarityDayLimit
        {
            public int rarityID;
            public int userLvl;
            public int maxQ;
        }

        [System.Serializable]
        public class StoreRarityRate
        {
            public int rarity;
            public int cost;
            public int currencyID;
            public float rate;
        }

        [System.Serializable]
        public class IAP
        {
            public int ID;
            public int giveItemID;
            public string name;
            public float priceDevReference;
            public string localizedName;
        }

        /// <summary>
        /// Null until Init runs and again after Reset; the getters use null as the signal to load.
        /// </summary>
        static private StoreImport s_StoreData;
        /// <summary>
        /// Store item IDs that GetStoreItems shows to users in A/B group 'A' and 'B' respectively,
        /// even when the item's visible flag is 0.
        /// </summary>
        public static int s_CurrentNewBuyPackA = 90601;
        public static int s_CurrentNewBuyPackB = 90603;

        public static void Reset()
        {
            s_StoreData = null;
        }
        
        public static void InitFromEditor()
        {
        }

        /// <summary>
        /// Localization runs once per load, so the localized fields reflect the language active
        /// when Init was last called.
        /// </summary>
        public static void Init()
        {
            // local file
            TextAsset localResourcesFile = DBFileHelper.TestLoadFromAB("StoreDB");
            ObjectSerializer<StoreImport> serializer = new ObjectSerializer<StoreImport>();
            s_StoreData = serializer.GetSerializedObjectFromTextAsset(localResourcesFile);

            foreach (var key in s_StoreData.storeObj)
            {
                key.localizedName = LocUtil.Localize(key.name);
                key.localizedDisplayName = LocUtil.Localize(key.displayName);
                // Description and banner text are localized only when present; otherwise their
                // localized fields keep whatever the deserializer left there.
                if (!Str.IsEmpty (key.desc))
                {
                    key.localizedDescription = LocUtil.Localize(key.desc);
                }
                if (!Str.IsEmpty (key.bannerTxt))
                {
                    key.localizedBannerText = LocUtil.Localize(key.bannerTxt);
                }
            }

            foreach (var iap in s_StoreData.IAPs)
            {
                iap.localizedName = LocUtil.Localize(iap.name);
            }

            foreach (var iap in s_StoreData.IAPsAndroid)
            {
                iap.localizedDesc = LocUtil.Localize(iap.desc);
                iap.localizedDisplayName = LocUtil.Localize(iap.displayName);
            }

            foreach (var iap in s_StoreData.IAPsIOS)
            {
                iap.localizedDisplayName = LocUtil.Localize(iap.displayName);
                iap.localizedDesc = LocUtil.Localize(iap.desc);
            }
        }

        private static void InitFromJSON()
        {
        }

        /// <summary>
        /// Returns the first limit whose rarityID matches, or null when none does.
        /// </summary>
        public static StoreHeroRarityDayLimit GetHeroRarityDayLimit(int rarityID)
        {
            if (s_StoreData == null) Init ();

            foreach (var key in s_StoreData.heroRarityDayLimit) 
            {
                if (key.rarityID == rarityID) {
                    return key;
                }
            }

            return null;
        }

        /// <summary>
        /// The result keeps the asset's list order and is a new list on each call, so callers may
        /// change the list but not the shared StoreObj entries inside it.
        /// </summary>
        public static List<StoreObj> GetStoreItems(int tabID)
        {
            if (s_StoreData == null) Init ();

            List<StoreObj> ret = new List<StoreObj>();
            List<int> hiddenItems = new List<int>();

            // Getting IDs of storeitems to ignore - done so we can hide lower priority items
            foreach (var key in s_StoreData.storeObj) 
            {
                // Only a visible event item can hide another item, and a hideStoreItemID of 0 or
                // less hides nothing. Example: an event item with visible 1 and hideStoreItemID
                // 500 keeps item 500 out of every tab.
                if (key.isEventItem == 1 && key.visible == 1)
                {
                    if (key.hideStoreItemID > 0)
                    {
                        hiddenItems.Add(key.hideStoreItemID);
                    }
                }
            }

            bool found = false;

            foreach (var key in s_StoreData.storeObj) 
            {
                found = false;
                // An item with a reqKey is skipped until the user owns that key, and an item with
                // a hideKey is skipped once the user owns it.
                if (key.reqKey != 0 && !BlitzHelper.currentUser.keys.ContainsKey (key.reqKey)) {
                    continue;
                }

                if (key.hideKey != 0 && BlitzHelper.currentUser.keys.ContainsKey (key.hideKey)) {
                    continue;
                }

                // The A/B pack item is marked found only for the user group that matches its ID,
                // which lets it through the visible check below even when visible is 0.
                if (((BlitzHelper.currentUser.GetABGeneralGroup() == 'A' && key.ID == s_CurrentNewBuyPackA)
                    || (BlitzHelper.currentUser.GetABGeneralGroup() == 'B' && key.ID == s_CurrentNewBuyPackB)))
                {
                    if (key.hideKey <= 0) {
                        found = true;
                    } else
                    {
                        if (key.hideKey != 0 && !BlitzHelper.currentUser.keys.ContainsKey (key.hideKey)) {
                            found=true;
                        }
                    }
                }

                // An item is returned when it is on the requested tab, is visible or was marked
                // found, and is not in the hidden list from the first pass.
                if (key.tabID == tabID && (key.visible != 0 || found)) {
                    if (!hiddenItems.Contains(key.ID))
                    {
                        ret.Add (key);
                    }
                }
            }

            return ret;
        }

        public static StoreObj GetStoreItem(int storeItemID)
        {
            if (s_StoreData == null) Init ();

            foreach (var key in s_StoreData.storeObj) {
                if (key.ID == storeItemID) {
                    return key;
                }
            }

            return null;
        }

        public static IAPAndroid GetAndroidIAP(int IAPID)
        {
            if (s_StoreData == null) Init ();

            foreach (var key in s_StoreData.IAPsAndroid) {
                if (key.IAPID == IAPID) {
                    return key;
                }
            }

            return null;
        }

        public static IAPIOS GetIOSIAP(int IAPID)
        {
            if (s_StoreData == null) Init ();

            foreach (var key in s_StoreData.IAPsIOS) {
                if (key.IAPID == IAPID) {
                    return key;
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the crafting requirements for craftID and returns the first currency-type
        /// requirement as (currency key, amount). This does not use the store data, so it does not
        /// trigger Init.
        /// </summary>
        public static KeyValuePair<int, int> GetStoreItemCost(int craftID)
        {
            var cost = CraftingDB.GetCraftingRequirement(craftID);
            if (cost != null) {
                foreach (var key in cost) {
                    // only 1 for now, we wont exit if we find more type 3 reqs just yet
                    if (key.craftingReqType == CraftingDB.CURRENCY_CRAFTING_REQUIREMENT_TYPE) {
                        return new KeyValuePair<int, int> (key.reqKey, key.reqVal);
                    }
                }
            }

            // (0, 0) means the craft has no requirements or none of currency type.
            return new KeyValuePair<int, int> (0, 0);
        }

        /// <summary>
        /// Returns the first rate entry for the rarity, or null.
        /// </summary>
        public static StoreRarityRate GetRarityData(int rarityID)
        {
            if (s_StoreData == null) Init ();

            foreach (var key in s_StoreData.rarityRates) {
                if (key.rarity == rarityID) {
                    return key;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the reference price of the IAP with this ID; 0 means no IAP has that ID.
        /// </summary>
        public static float getDevReferencePrice(int iapID)
        {
            if (s_StoreData == null) Init ();

            foreach (var key in s_StoreData.IAPs) {
                if (key.ID == iapID) {
                    return key.priceDevReference;
                }
            }

            return 0f;
        }
    }
}
