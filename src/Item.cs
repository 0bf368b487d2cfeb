using System;

/// <summary>A row of the item table (ItemDB_Items); category is an ItemCategory number.</summary>
[Serializable]
public class Item
{
	public int ID;
	public int category;
	public int val0;
	public string img;
	public string name;
	public string displayName;
	public string displayDescription;
	public string localizedDisplayName;
	public string localizedDisplayDescription;
	public int property;
	public int rarity;

	public Item()
	{
	}
}
