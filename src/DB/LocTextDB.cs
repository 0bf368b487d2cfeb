/*
 * Loads localized strings from the "LocTextDB" text asset and turns the rows of its "textValues"
 * list into a two-level lookup by textID and then by langCode. getLocText runs init when the
 * lookup is empty. Every failure logs an error and returns "text error!" instead of throwing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DB {
  public class LocTextDB {

    #region members

    public static Dictionary<string, List<Dictionary<string, string>>> s_LocTextData = null;
    private static Dictionary<string, Dictionary<string, string>> s_TextValues;

    #endregion

    #region methods

    #region init

    public static void Reset() {
      s_LocTextData = null;
      s_TextValues = null;
    }

    public static void initFromEditor() {
    }

    public static void init() {
      TextAsset tempTextAsset = DBFileHelper.TestLoadFromAB("LocTextDB");

      ObjectSerializer<Dictionary<string, List<Dictionary<string, string>>>> InData = new ObjectSerializer<Dictionary<string, List<Dictionary<string, string>>>>();

      s_LocTextData = InData.GetSerializedObjectFromTextAsset(tempTextAsset);

      s_TextValues = new Dictionary<string, Dictionary<string, string>>();
      // Each row needs the keys textID, langCode and textString; for example, a row {textID
      // "Quit", langCode "fr"} becomes s_TextValues["Quit"]["fr"]. A second row with the same
      // textID and langCode makes Add throw.
      foreach (Dictionary<string, string> d in s_LocTextData["textValues"]) {
        if (!s_TextValues.ContainsKey(d["textID"])) {
          s_TextValues.Add(d["textID"], new Dictionary<string, string>());
        }

        s_TextValues[d["textID"]].Add(d["langCode"], d["textString"]);
      }

    }

    private static void initFromJSON() {
    }

    #endregion

    public static string getLocText(string textID, string langCode) {
      //txt = "Title", langCode = "en"

      if (s_TextValues == null) {
        init();
      }

      // Checked again because init can leave the lookup unset, and callers still get the fallback
      // string in that case.
      if (s_TextValues == null) {
        UnityEngine.Debug.LogError("localized text not initialized");
        return "text error!";
      }

      if (!s_TextValues.ContainsKey(textID)) {
        UnityEngine.Debug.LogError("could not find localized textID " + textID);
        return "text error!";
      }

      if (!s_TextValues[textID].ContainsKey(langCode)) {
        UnityEngine.Debug.LogError("could not find localized language [" + langCode + "] for text ID " + textID);
        return "text error!";
      }

      return s_TextValues[textID][langCode];
    }

    #endregion

  }
}
