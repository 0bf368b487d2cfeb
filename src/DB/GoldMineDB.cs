/*
 * Loads a table of gold mine levels from the "GoldMineDB" text asset through DBFileHelper and
 * ObjectSerializer, and caches it in a static dictionary keyed by integer. Both lookup methods
 * call init on first use while the cache is null, and Reset clears the cache so the next lookup
 * loads it again.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace DB {
  public class GoldMineDB {

    #region members
    /// <summary>
    /// Null until init runs or after Reset; the lookups use null as the cue to load.
    /// </summary>
    private static Dictionary<int, GoldMineItem> s_Items;
    #endregion

    #region methods

    #region init

    public static void Reset() {
      s_Items = null;
    }

    public static void initFromEditor() {
    }

    public static void init() {
      TextAsset tempTextAsset = DBFileHelper.TestLoadFromAB("GoldMineDB");

      ObjectSerializer<Dictionary<int, GoldMineItem>> InItemData = new ObjectSerializer<Dictionary<int, GoldMineItem>>();

      s_Items = InItemData.GetSerializedObjectFromTextAsset(tempTextAsset);
    }

    private static void initFromJSON() {
    }
    #endregion

    /// <summary>
    /// Gets the gold mine data.
    /// </summary>
    /// <param name="ID">I.</param>
    public static GoldMineItem getGoldMineData(int ID) {

      if (s_Items == null) {
        init();
      }

      // An ID that is not in the table gives null rather than an exception, so callers must check
      // the result.
      if (s_Items.ContainsKey(ID)) {
        return s_Items[ID];
      }

      return null;
    }

    /// <summary>
    /// Gets all gold mine items.
    /// </summary>
    /// <returns>All gold mine items.</returns>
    public static Dictionary<int, GoldMineItem> getAllGoldMineItems() {
      if (s_Items == null) {
        init();
      }
      // Hands back the cached dictionary itself, so any change a caller makes shows up in later
      // lookups.
      return s_Items;
    }
    #endregion

    #region classes
    [System.Serializable]
    public class GoldMineItem {

      public int level;
      public int silverPerSecond;
      public int maxSilver;

      public GoldMineItem(int level, int silverPerSecond, int maxSilver) {
        this.level = level;
        this.silverPerSecond = silverPerSecond;
        this.maxSilver = maxSilver;
      }
    }
    #endregion

  }
}
