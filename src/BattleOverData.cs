using System.Collections.Generic;
using ServerObjects;

/// <summary>
/// What the battle just finished gave the player, for the result screens.
/// </summary>
public static class BattleOverData
{
	/// <summary>classID → other classID → friendship exp gained.</summary>
	public static Dictionary<int, Dictionary<int, int>> classFriendshipGained = new Dictionary<int, Dictionary<int, int>>();
	public static currAddedObj[] currencyGained;
	public static List<itemsAddedObj> itemsGained = new List<itemsAddedObj>();
	public static List<keyObj> keysGained = new List<keyObj>();

	public static void Clear()
	{
		classFriendshipGained = new Dictionary<int, Dictionary<int, int>>();
		currencyGained = null;
		itemsGained = new List<itemsAddedObj>();
		keysGained = new List<keyObj>();
	}

	public static void AddItemsFromResponse(ServerObj_Response resp)
	{
		if (resp == null) return;
		if (resp.itemsAdded != null) itemsGained.AddRange(resp.itemsAdded);
		if (resp.keysAdded != null) keysGained.AddRange(resp.keysAdded);
	}
}
