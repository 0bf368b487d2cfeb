/*
 * Loads three item tables (items keyed by integer, item attributes and daily item rewards) from
 * separate text assets and keeps them in static fields until Reset clears them. Each accessor
 * calls init when the field it reads is null, and init reloads all three tables together. After
 * loading, each item's display name and description are localized, and escape sequences left in
 * descriptions are turned into real characters. Currency items get their amount, currency type and
 * sprite from the first attribute row that carries their ID.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Core;
using UnityEngine;

namespace DB {
  public class ItemDB {

    #region members
    private static Dictionary<int, Item> s_Items;
    private static List<ItemAttribute> s_ItemAttributes;
    private static List<DailyItemReward> s_DailyItemRewards;
    #endregion

    #region methods

    #region init

    public static void Reset() {
      s_Items = null;
      s_ItemAttributes = null;
      s_DailyItemRewards = null;
    }
    public static void initFromEditor() {
    }

    private class itemObj {
      public Item[] items;
      public ItemAttribute[] itemAttributes;
      public DailyItemReward[] dailyItemRewards;
    }

    /// <summary>
    /// Loads the three tables in order. The localization pass that follows needs s_Items to be
    /// filled, and it writes its results onto the loaded Item objects.
    /// </summary>
    public static void init() {
      TextAsset tempTextAsset = DBFileHelper.TestLoadFromAB("ItemDB_Items");

      ObjectSerializer<Dictionary<int, Item>> InItemData = new ObjectSerializer<Dictionary<int, Item>>();
      
      s_Items = InItemData.GetSerializedObjectFromTextAsset(tempTextAsset);

      tempTextAsset = DBFileHelper.TestLoadFromAB("ItemDB_ItemAttributes");

      ObjectSerializer<List<ItemAttribute>> InItemAttData = new ObjectSerializer<List<ItemAttribute>>();

      s_ItemAttributes = InItemAttData.GetSerializedObjectFromTextAsset(tempTextAsset);

      tempTextAsset = DBFileHelper.TestLoadFromAB("ItemDB_DailyItemRewards");

      ObjectSerializer<List<DailyItemReward>> InDailyItemRewardData = new ObjectSerializer<List<DailyItemReward>>();

      s_DailyItemRewards = InDailyItemRewardData.GetSerializedObjectFromTextAsset(tempTextAsset);

      // This sets fields on the existing Item objects and does not add or remove keys, so
      // enumerating Values while it runs is allowed.
      foreach (Item i in s_Items.Values) {
        if (!Str.IsEmpty(i.displayName)) {
          i.localizedDisplayName = LocUtil.Localize(i.displayName);
        }

        // if possible find localized displayDescription
        if (!Str.IsEmpty(i.displayDescription)) {
          i.localizedDisplayDescription = LocUtil.Localize(i.displayDescription);
        }

        // For some reason some descriptions are showing up with escape characters e.g. "\n" instead of actual newlines
        // - so handle that here
        if (!string.IsNullOrEmpty(i.localizedDisplayDescription) && i.localizedDisplayDescription.Contains("\\")) {
          // Regex.Unescape turns text holding a literal backslash followed by n, such as
          // "Line1\nLine2" as typed, into a string with a real line break between the two parts.
          s_Items[i.ID].localizedDisplayDescription = System.Text.RegularExpressions.Regex.Unescape(i.localizedDisplayDescription);
        }
      }
    }

    private static void initFromJSON() {

    }
    #endregion

    public static bool ItemExists(int id) {
      if (s_Items == null) {
        ItemDB.init();
      }

      return s_Items.ContainsKey(id);
    }

    /// <summary>
    /// Scans every item and compares i.ID rather than using the dictionary key. An unknown ID logs
    /// a warning and returns null, and an empty or unloaded table also returns null.
    /// </summary>
    public static Item GetItem(int id) {
      if (s_Items == null) {
        ItemDB.init();
      }

      if (s_Items == null || s_Items.Count <= 0) {
        return null;
      }

      foreach (var i in s_Items.Values) {
        if (i.ID == id) {
          return i;
        }
      }

      Debug.LogWarning("Could not find item id " + id);

      return null;
    }

    /// <summary>
    /// Collects every attribute row for the item in table order, so an item with no rows gives an
    /// empty list. CurrencyAmount, CurrencySpritePath and CurrencyType all read element 0, which
    /// makes that order matter.
    /// </summary>
    public static List<ItemAttribute> GetItemAttributes(int itemID) {
      List<ItemAttribute> listToReturn = new List<ItemAttribute>();
      if (s_ItemAttributes == null) {
        ItemDB.init();
      }

      foreach (ItemAttribute ia in s_ItemAttributes) {
        if (ia.itemID == itemID) {
          listToReturn.Add(ia);
        }
      }
      return listToReturn;
    }

    /// <summary>
    /// Returns a new list on each call, holding every reward row for that daily reward ID, across
    /// all days and bonus flags, in table order.
    /// </summary>
    public static List<DailyItemReward> GetDailyRewards(int dailyRewardID) {
      if (s_DailyItemRewards == null) {
        ItemDB.init();
      }

      List<DailyItemReward> listToReturn = new List<DailyItemReward>();
      foreach (DailyItemReward dir in s_DailyItemRewards) {
        if (dir.dailyRewardID == dailyRewardID) {
          listToReturn.Add(dir);
        }
      }

      return listToReturn;
    }

    /// <summary>
    /// Copies the values into a new list, so callers can change the list without touching the
    /// cache.
    /// </summary>
    public static List<Item> GetAllItems() {
      if (s_Items == null) {
        ItemDB.init();
      }

      List<Item> itemList = new List<Item>();
      foreach (Item i in s_Items.Values) {
        itemList.Add(i);
      }


      return itemList;
    }

    public static List<Item> GetAllItemsInCategory(ItemCategory itemCat) {
      if (s_Items == null) {
        ItemDB.init();
      }

      var list = new List<Item>();

      foreach (var i in s_Items.Values) {
        if (i.category == (int)itemCat) {
          list.Add(i);
        }
      }

      return list;
    }

    /// <summary>
    /// Creates a new dictionary of itemID's and ownedCounts and returns it.
    /// </summary>
    /// <returns>The counts.</returns>
    /// <param name="items">Items.</param>
    public static Dictionary<int, int> ItemCounts(List<Item> items) {
      Dictionary<int, int> itemCounts = new Dictionary<int, int>();

      foreach (Item i in items) {
        // The key starts at zero before either branch adds to it, because += and ++ on a missing
        // key would throw.
        if (!itemCounts.ContainsKey(i.ID)) {
          itemCounts[i.ID] = 0;
        }
        if (i.category == (int)ItemCategory.Currency) {
          itemCounts[i.ID] += ItemDB.CurrencyAmount(i.ID);
        }
        else {
          itemCounts[i.ID]++;
        }
      }

      return itemCounts;
    }

    /// <summary>
    /// Retrieves the amount of currency as defined in the itemattributes table.
    /// Parameter must be an ID of a currency, otherwise it will return 0.
    /// </summary>
    /// <returns>The amount.</returns>
    /// <param name="itemID">Item I.</param>
    public static int CurrencyAmount(int itemID) {
      Item item = ItemDB.GetItem(itemID);

      if (item != null) {
        if (item.category == (int)ItemCategory.Currency) {
          List<ItemAttribute> attributes = ItemDB.GetItemAttributes(itemID);
          if (attributes.Count > 0) {
            // val2 of the first attribute row is the amount; an item that is not currency, or a
            // currency with no attribute rows, gives 0.
            return attributes[0].val2;
          }
        }
      }

      return 0;
    }

    /// <summary>
    /// Returns null when the item is unknown and an empty string when its category is not handled
    /// below. Most branches join a folder path with the item's img field, but currency items take
    /// their path from the attribute table instead.
    /// </summary>
    public static string LoadSpriteImageName(int itemID, bool shopVersion = false) {
      Item i = ItemDB.GetItem(itemID);

      if (i == null) {
        return null;
      }

      string resourcesPath = string.Empty;

      switch (i.category) {
        case (int)ItemCategory.HeroAcquisition:
          resourcesPath = ResourcePaths.PATH_HERO_ICONS + i.img;
          break;
        case (int)ItemCategory.Key:
        case (int)ItemCategory.Misc:
        case (int)ItemCategory.GuildPermissions:
          resourcesPath = ResourcePaths.PATH_ITEM_ICONS + i.img;
          break;
        case (int)ItemCategory.Currency:
          resourcesPath = CurrencySpritePath(i.ID, shopVersion);
          break;
        case (int)ItemCategory.Pet:
          resourcesPath = ResourcePaths.PATH_PET_ICONS + i.img;
          break;
        case (int)ItemCategory.EnergyRefill:
          // Energy refills ignore img and always use the same fixed icon name.
          resourcesPath = ResourcePaths.PATH_STAMINA_ICONS + "Ico_Energy";
          break;
      }

      return resourcesPath;
    }

    public static string CurrencySpritePath(int itemID, bool shopVersion = false) {
      string spritePath = string.Empty;

      List<ItemAttribute> attributes = ItemDB.GetItemAttributes(itemID);

      if (attributes.Count > 0) {
        // val1 of the first attribute row is the currency type. shopVersion picks the "02" variant
        // of the coin or crown sprite.
        int currencyType = attributes[0].val1;
        switch (currencyType) {
          case (int)global::CurrencyType.Gold:
            spritePath = shopVersion ? "Sprites/Bundled/ItemAndCurrencyIcons/UI_Eco_Coin02" : "Sprites/Bundled/ItemAndCurrencyIcons/UI_Eco_Coin";
            break;
          case (int)global::CurrencyType.Gems:
            spritePath = shopVersion ? "Sprites/Bundled/ItemAndCurrencyIcons/UI_Eco_Crowns02" : "Sprites/Bundled/ItemAndCurrencyIcons/UI_Eco_Crowns";
            break;
          // An unknown currency type is logged and an empty path is returned; an item with no
          // attribute rows also gives an empty path, with nothing logged.
          default:
            Debug.LogError("[listItem_GenericItem.cs] trying to load an icon for an unknown currency: " + currencyType);
            break;
        }
      }

      return spritePath;
    }

    public static int CurrencyType(int itemID, bool shopVersion = false) {
      List<ItemAttribute> attributes = ItemDB.GetItemAttributes(itemID);

      if (attributes.Count > 0) {
        int currencyType = attributes[0].val1;
        return currencyType;
      }

      // Returns -1 when the item has no attribute rows, so callers can tell that case apart from a
      // real currency type.
      Debug.LogError("ItemDB.CurrencyType: No attributes for item with id " + itemID + ".");
      return -1;
    }

    #endregion

    [System.Serializable]
    public class DailyItemReward {
      public int dailyRewardID;
      public int day;
      public int itemID;
      public int isBonus;
    }
  }
}
