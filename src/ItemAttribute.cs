using System;

/// <summary>A row of ItemDB_ItemAttributes: extra values of an item (e.g. val1 = hero class id).</summary>
[Serializable]
public class ItemAttribute
{
	public int itemID;
	public int val1;
	public int val2;
	public int val3;
	public string stringValA;
}
