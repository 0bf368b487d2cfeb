/*
 * Rows that place characters into summon groups, each with a chance weight and a hero piece range.
 * Lookups scan every row linearly, and CharactersForItemID goes from an item through its
 * GSSummonKey to that key's group.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Core;

[Serializable()]
public class GSSummonGroup : GSStaticData<GSSummonGroup>, IStaticData
{
	public string summonGroupID;
	public string characterID;
	public float chanceWeight;
	public int heroPiecesMin;
	public int heroPiecesMax;
	
	/// <summary>
	/// Returns the first row in the group; if none is found, it logs an error and returns null, and
	/// it also returns null when the table is not loaded.
	/// </summary>
	public static GSSummonGroup BySummonGroupID(string summonGroupID)
	{
		if (data == null) return null;
		
		foreach (GSSummonGroup each in data.Values)
		{
			if (each.summonGroupID == summonGroupID)
			{
				return each;
			}
		}
		Debug.LogError(tableName+": could not find summonGroupID \""+summonGroupID+"\"");
		return null;
	}
	
	/// <summary>
	/// Returns null with a log when the item is not a summon key. Otherwise it collects every
	/// character in the key's group, logging and skipping unknown IDs, and gives an empty list if
	/// the group has no rows.
	/// </summary>
	public static List<GSCharacter> CharactersForItemID(int itemID)
	{		
		GSSummonKey key = GSSummonKey.ByItemID(itemID);
		
		if (key == null)
		{
			Debug.LogError("itemID "+itemID+" is not a SummonKey");
			return null;
		}
		
		string summonGroupID = key.summonGroupID;
		
		List<GSCharacter> characters = new List<GSCharacter>();
		
		foreach (GSSummonGroup each in data.Values)
		{
			if (each.summonGroupID == summonGroupID)
			{
				GSCharacter character = GSCharacter.ByID(each.characterID);
				if (character != null)
				{
					characters.Add(character);
				} else {
					Debug.LogError("GSSummonGroup lists an invalid characterID: "+each.characterID);
				}
			}
		}
		return characters;
	}
	
	public void PostProcessData()
	{	
	}
}
