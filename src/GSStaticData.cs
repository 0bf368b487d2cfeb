using System;
using System.Collections.Generic;
using Core;
using UnityEngine;

using Newtonsoft.Json;
using I2.Loc;

/// <summary>
/// Generic cache of one configuration table, keyed by string id; one static cache exists per row
/// type T.
/// </summary>
[Serializable]
public class GSStaticData<T> where T: IStaticData {

  /// <summary>
  /// Tables to upload to server, after updating from google sheets, for any mode.
  /// </summary>
  static List<string> uploadList = new List<string>() {
    "Character",
    "Properties",
    "LevelExperience",
    "Pet",
    "LevelUnlock",
    "SummonKey",
    "SummonGroup",
    "Schedule",
    "ChallengeEvent",
    "ChallengeEventBattle",
    "News",
    "StoreEvent",
    "ExpEvent"
  };
  /// <summary>
  /// Tables with no client-side data, will be pulled from server
  /// if missing.
  /// </summary>
  static List<string> serverOnly = new List<string>() {
    "Schedule",
    "ChallengeEvent",
    "ChallengeEventBattle",
    "News",
    "StoreEvent",
    "ExpEvent"
  };

  public string id;
  protected static string _tableName = null;
  /// <summary>
  /// Table name is the row type name with a leading "GS" dropped, so GSPet maps to "Pet"; computed
  /// once and reused.
  /// </summary>
  protected static string tableName {
    get {
      if (_tableName == null) {
        string name = typeof(T).Name;
        if (name.StartsWith("GS")) {
          name = name.Substring(2); // remove 'GS"
        }

        _tableName = name;
      }

      return _tableName;
    }
  }

  static string _dataLanguageCode = null;

  static Dictionary<string, T> _data = null;

  public static Dictionary<string, T> data {
    get {
      // Reloads whenever the current language differs from the one the cache was filled under, so
      // localized post-processing follows language switches.
      if (_data == null || !Str.Equals(_dataLanguageCode, LocalizationManager.CurrentLanguageCode)) {
        // Server-only tables have no packaged asset; until Fill runs, this returns null and logs
        // an error.
        if (!serverOnly.Contains(tableName)) {
          LoadFromBinary();
        }
        else {
          Debug.LogError("Trying to retrieve data from server-only " + tableName + " before it's been filled");
        }  
      }

      return _data;
    }
  }

  /// <summary>
  /// Returns default(T) for an empty id, an unloaded table or an unknown id, so callers must handle
  /// a null result for reference types.
  /// </summary>
  public static T ByID(string id) {
    if (string.IsNullOrEmpty(id)) {
      Debug.Log("Id is null / empty");
      return default(T);
    }
    
    if (data == null) {
      Debug.Log("Data is null");
      return default(T);
    }

    if (!data.ContainsKey(id)) {
      Debug.LogError(tableName + ": could not find id \"" + id + "\"");
      return default(T);
    }

    return data[id];
  }

  /// <summary>
  /// Fill the static data with a given dictionary, with optional processing after.
  /// </summary>
  public static void Fill(Dictionary<string, T> data) {
    _data = data;
    foreach(var d in _data.Values) {
      d.PostProcessData();
    }
    _dataLanguageCode = LocalizationManager.CurrentLanguageCode;
  }

  /// <summary>
  /// Fill the static data with some dynamically-loaded JSON.
  /// </summary>
  public static string Fill(Dictionary<string, Dictionary<string, object>> data) {
    // serialize dict<string, object> into JSON
    string json = JsonConvert.SerializeObject(data, Formatting.Indented);
    Debug.Log(tableName + ":\n" + json);
    
    // These settings are built but not passed to DeserializeObject.
    JsonSerializerSettings settings = new JsonSerializerSettings();
    settings.Converters.Add(new Newtonsoft.Json.Converters.StringEnumConverter() { CamelCaseText = true });

    // Goes through a JSON round trip so loosely typed sheet cells bind to T's fields; returns the
    // JSON so it can be uploaded.
    Fill(JsonConvert.DeserializeObject<Dictionary<string, T>>(json));
    return json;
  }

  /// <summary>
  /// Binary save is skipped for server-only tables because they are never loaded from packaged
  /// assets.
  /// </summary>
  public static void FillAndSave(Dictionary<string, Dictionary<string, object>> data) {
    string json = Fill(data);

    Upload(json);

    if (!serverOnly.Contains(tableName)) {
      SaveToBinary();
    }
  }

  public static void Upload(string json) {
  }

  static string editorPath {
    get { return "Assets/ExternalData/bindata/Google Sheets/" + tableName + ".bytes"; }
  }
  
  public static void SaveToBinary() {
    Debug.LogError("Can't save binary data outside Unity");
  }
  
  /// <summary>
  /// Makes sure data is loaded, in case we're switching languages.
  /// </summary>
  public static void EnsureLoadedFromBinary() {
    if(_data == null) {
      LoadFromBinary();
    }
  }
  
  /// <summary>
  /// Loads the table from its asset bundle and fills the static data with it.
  /// </summary>
  public static void LoadFromBinary() {
    TextAsset textAsset = Singleton<ABM>.Instance.loadAsset<TextAsset>(tableName);

    // A missing asset clears the cache, so the next read of data tries loading again.
    if (textAsset == null) {
      Debug.LogError("Trying to access " + tableName + " before its assetbundle is loaded.");
      _data = null;
      return;
    }
    
    // initialize statTemplates and units
    Fill(ObjectSerializer<Dictionary<string, T>>.Instance.GetSerializedObjectFromTextAsset(textAsset));
  }

  // Allows data to be cleared when necessary, e.g. professions
  public virtual void ClearCache() {

  }

  public override string ToString() {
     return "{" + base.ToString() + "} " + id;
  }
}
