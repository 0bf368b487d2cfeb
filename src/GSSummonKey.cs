/*
 * Summon key rows tied to an item ID, holding per-rarity chances, a group ID and display fields,
 * with a lazily built index by item ID.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Core;

[Serializable()]
public class GSSummonKey : GSStaticData<GSSummonKey>, IStaticData
{
	public int itemID;
	public int storeItem;
	public string summonGroupID;
	public float commonChance;
	public float rareChance;
	public float veryRareChance;
	public float epicChance;
	public float legendaryChance;
	public string prefabName;
	public int hidden;
	public int sortOrder;
	
	private static Dictionary<int, GSSummonKey> byItemID = null;
	/// <summary>
	/// The index is built on the first call after data loads; before that the call returns null and
	/// builds nothing. With duplicate itemIDs the later row wins. A missing item is logged and
	/// gives null.
	/// </summary>
	public static GSSummonKey ByItemID(int itemID)
	{
		if (byItemID == null)
		{
			if (data == null) return null;
			byItemID = new Dictionary<int, GSSummonKey>(data.Count);
			foreach (GSSummonKey each in data.Values)
			{
				byItemID[each.itemID] = each;
			}
		}
		
		if (byItemID.ContainsKey(itemID))
		{
			return byItemID[itemID];
		}
		Debug.LogError("itemID "+itemID+" was not found!");
		return null;
	}
	
	public void PostProcessData()
	{	
	}
}
