/*
 * Holds one unit's id, class, progression numbers and a map of key id to quantity. The static
 * helpers compute experience and level caps from class rarity and rank. GetPets finds the current
 * user's pets linked by unitID.
 */
using System.Collections.Generic;
using UnityEngine;
using ServerObjects;

public class Unit
{
    public int unitID	= 0;
    public int classID	= 0;
    public int level	= 0;
    public int rank		= 0;
    public int exp      = 0;

    public string name;
    public Dictionary<int, int> unitKeys = new Dictionary<int, int>(); //kID, q

    public Unit(int unitID, int classID, int exp, int level, int rank, string name, Dictionary<int, int> unitKeys)
    {
        this.unitID = unitID;
        this.classID = classID;
        this.level = level;
        this.exp = exp;
        this.rank = rank;
        this.name = name;
        // A null map is replaced with an empty one so the key methods can index it.
        this.unitKeys = unitKeys;
        if (unitKeys == null)
        {
            this.unitKeys = new Dictionary<int, int>();
        }
    }

    public static int GetExpTillNextLevel(int curentLevel, int classID)
    {
        string property = "experience rarity " + GSCharacter.ByClassID(classID).rarity + " fraction";
        // Scales the level by 1/59 times a rarity fraction, raises that to the exponent, then
        // multiplies by scale: level 59, fraction 1, exponent 2 and scale 1000 give 1000. The
        // clamp keeps the result non-negative.
        float aValue =(curentLevel/59.0f )*GSProperties.ByIdAsFloat(property);
        float xp = Mathf.Pow(aValue, GSProperties.ByIdAsFloat("experience exponent")) * GSProperties.ByIdAsFloat("experience scale");
        return Mathf.Clamp(Mathf.RoundToInt(xp), 0, int.MaxValue);
    }
    public static int GetMaxLevel(int rank)
    {
        // Rank 3 allows level 30.
        return rank * 10;
    }
    public void AddUnitKey(int kID, int q)
    {
        if (unitKeys == null)
        {
            unitKeys = new Dictionary<int, int>();
        }

        // Adds to an existing count, so a negative q lowers it. A new key starts at q.
        if (unitKeys.ContainsKey(kID))
            unitKeys[kID] += q;
        else
            unitKeys.Add(kID, q);
    }

    public bool HasKey(int i)
    {
        if (unitKeys == null)
            return false;

        if (!unitKeys.ContainsKey(i))
            return false;

        // A key whose count has fallen to zero or below stays in the map but counts as absent.
        if (unitKeys[i] <= 0)
            return false;

        return true;
    }

    public List<Pet> GetPets()
    {
        List<Pet> pets = new List<Pet>();        

        // BlitzHelper.currentUser must be set. Only its pets dictionary may be null, which yields
        // an empty list.
        if (BlitzHelper.currentUser.pets != null)
        {
            foreach (int petID in BlitzHelper.currentUser.pets.Keys)
            {
                if (unitID == BlitzHelper.currentUser.pets[petID].unitID)
                    pets.Add(BlitzHelper.currentUser.pets[petID]);
            }
        }
        return pets;
    }

    public void DebugPrint()
    {
        Debug.Log("--- unit info: " + unitID + ", classID: " + classID + ", rank: " + rank + ", level: " + level + ", exp: " + exp);
        if(unitKeys != null)
        {
            foreach (int k in unitKeys.Keys)
            {
                Debug.Log("k: " + k + " q: " + unitKeys[k]);
            }
        }
    }
}
