using UnityEngine;
using System.Collections.Generic;

namespace DB {
  /// <summary>
  /// Pet definitions and pet attribute rows, loaded lazily.
  /// </summary>
  public class PetDB {
    #region members

    private static petImportObj s_PetData = null;

    #endregion

    #region methods

    #region init

    public static void Reset() {
      s_PetData = null;
    }

    public static void InitFromEditor() {
    }

    public static void Init() {
      TextAsset tempTextAsset = DBFileHelper.TestLoadFromAB("PetDB");

      ObjectSerializer<petImportObj> inExpData = new ObjectSerializer<petImportObj>();

      s_PetData = inExpData.GetSerializedObjectFromTextAsset(tempTextAsset);

      // This second load overwrites the asset bundle result with data from Resources.
      ObjectSerializer<petImportObj> inPetData = new ObjectSerializer<petImportObj>();

      s_PetData = inPetData.GetSerializedObjectFromResources("bindata/PetDB");
    }

    private static void InitFromJSON() {
    }

    #endregion

    /// <summary>
    /// Results follow the order of attributeIDs; an id matching no row is skipped.
    /// </summary>
    public static List<petAttributeObj> GetPetAttributes(int[] attributeIDs) {
      if (s_PetData == null) {
        Init();
      }

      List<petAttributeObj> listToReturn = new List<petAttributeObj>();

      for(int i = 0; i < attributeIDs.Length; ++i) {
        for(int o = 0; o < s_PetData.petAttributes.Length; ++o) {
          if(s_PetData.petAttributes[o].ID == attributeIDs[i]) {
            listToReturn.Add(s_PetData.petAttributes[o]);
          }
        }
      }

      return listToReturn;
    }

    public static petObj GetPetInfo(int id) {
      if (s_PetData == null) {
        Init();
      }

      for (int i = 0; i < s_PetData.pets.Length; ++i) {
        if (s_PetData.pets[i].ID == id) {
          return s_PetData.pets[i];
        }
      }

      return null;
    }

    /// <summary>
    /// Unequip cost = .2 * (pet->costModifier + (pet->petMod * (stars – 1)))
    /// </summary>
    /// <returns>The pet unequip cost.</returns>
    /// <param name="pID">P I.</param>
    public static int GetPetUnequipCost(int pID, int stars) {
      petObj p = GetPetInfo(pID);

      return Mathf.RoundToInt(0.2f * (p.costModifier + (p.petMod * (stars - 1))));
    }

    /// <summary>
    /// Upgrade Cost = .5 * (pet->costModifier + (pet->petMod * (stars – 1))) 
    /// </summary>
    /// <returns>The pet upgrade cost.</returns>
    /// <param name="pID">P I.</param>
    public static int GetPetUpgradeCost(int pID, int stars) {
      petObj p = GetPetInfo(pID);

      return Mathf.RoundToInt(0.5f * (p.costModifier + (p.petMod * (stars - 1))));
    }

    /// <summary>
    /// Just a class for the intial pet JSON fetch.
    /// </summary>
    [System.Serializable]
    public class petImportObj {
      public petObj[] pets;
      public petAttributeObj[] petAttributes;
    }

    /// <summary>
    /// The Pet object that contains all the attribute id's and the costs.
    /// </summary>
    [System.Serializable]
    public class petObj {
      public int ID;
      public int maxStars;
      public int costModifier;
      public int petMod;
      public int property;
      public string name;
      public string img;
    }

    /// <summary>
    /// These values are all added to the hero. This object is filled by each attribute ID.
    /// So a Pet can have 4 object instanes instantiates and each set to a random attribute.
    /// We do it this way to keep code clean and so we can determine values and colors dynamically.
    /// </summary>
    [System.Serializable]
    public class petAttributeObj {
      public int ID;
      public int petID;
      public int stars;
      public int hp;
      public int att;
      public int def;
      public int spd;
      public float crit;
      public float critDmg;
      public float special;
      public float penetration;

      public static string ConvertAttributeToString(int intAttribute) {
        // Values of zero or below produce an empty string.
        if (intAttribute <= 0) {
          return string.Empty;
        }
        return string.Format("+ {0}", intAttribute);
      }

      /// <summary>
      /// Fractions are shown as whole hundredths, so 0.15 becomes "+ 15".
      /// </summary>
      public static string ConvertAttributeToString(float floatAttribute) {
        return ConvertAttributeToString(Mathf.RoundToInt(floatAttribute * 100f));
      }

      /// <summary>
      /// Gets the string representation attribute value. Does not include AttribText because colors!
      /// </summary>
      /// <returns>The string representation attribute value.</returns>
      public override string ToString() {
        if (hp > 0) {
          return string.Format("+ {0} HP", hp);
        }
        if (att > 0) {
          return string.Format("+ {0} ATK", att);
        }
        if (def > 0) {
          return string.Format("+ {0} DEF", def);
        }
        if (spd > 0) {
          return string.Format("+ {0} SPD", spd);
        }
        if (crit > 0f + Core.Util.EPSILON) {
          return string.Format("+ {0}% CC", Mathf.RoundToInt(crit * 100f));
        }
        if (critDmg > 0f + Core.Util.EPSILON) {
          return string.Format("+ {0}% CD", Mathf.RoundToInt(critDmg * 100f));
        }
        if (special > 0f + Core.Util.EPSILON) {
          return string.Format("+ {0} SPC", Mathf.RoundToInt(special * 100f));
        }
        if (penetration > 0f + Core.Util.EPSILON) {
          return string.Format("+ {0}% PEN", Mathf.RoundToInt(penetration * 100f));
        }
        return string.Empty;
      }
    }

    #endregion
  }
}
