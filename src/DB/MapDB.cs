/*
 * Loads the map table from the "MapDB" text asset into a static dictionary keyed by integer ID,
 * loading it on the first lookup and again after Reset nulls it. Maps can be found by ID through
 * the dictionary or by name through a linear scan, and the whole cached dictionary can be
 * returned.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace DB {
  public class MapDB {

    #region members
    private static Dictionary<int, MapItem> s_Items;
    #endregion

    #region methods

    #region init

    public static void Reset() {
      s_Items = null;
    }

    public static void initFromEditor() {
    }

    public static void init() {
      TextAsset tempTextAsset = DBFileHelper.TestLoadFromAB("MapDB");

      ObjectSerializer<Dictionary<int, MapItem>> InItemData = new ObjectSerializer<Dictionary<int, MapItem>>();

      s_Items = InItemData.GetSerializedObjectFromTextAsset(tempTextAsset);
    }

    private static void initFromJSON() {
    }
    #endregion

    /// <summary>
    /// Gets the map data.
    /// </summary>
    /// <param name="ID">I.</param>
    public static MapItem getMap(int ID) {
      if (s_Items == null) {
        init();
      }

      // Unlike the name lookup, an unknown ID makes the dictionary indexer throw
      // KeyNotFoundException instead of returning null.
      return s_Items[ID];
    }

    /// <summary>
    /// Gets the map data.
    /// </summary>
    /// <param name="name">name.</param>
    public static MapItem getMap(string name) {
      if (s_Items == null) {
        init();
      }

      // Returns the first map whose name matches exactly, comparing case-sensitively, or null when
      // none does; the order of duplicate names follows the dictionary's enumeration.
      foreach (MapItem map in s_Items.Values) {
        if (map.name == name) {
          return map;
        }
      }

      return null;
    }

    /// <summary>
    /// Gets all maps.
    /// </summary>
    /// <returns>The all maps.</returns>
    public static Dictionary<int, MapItem> getAllMaps() {
      if (s_Items == null) {
        init();
      }
      // Returns the cache itself, so changes a caller makes are seen by getMap.
      return s_Items;
    }
    #endregion

    #region classes
    [System.Serializable]
    public class MapItem {

      public int ID;
      public string name;
      public string assetName;

      public MapItem(int ID, string name, string assetName) {
        this.ID = ID;
        this.name = name;
        this.assetName = assetName;
      }
    }
    #endregion

  }
}
