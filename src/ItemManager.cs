/*
 * Keeps item counts in the current user's items dictionary and reports each batch of changes
 * through a single event. AddItem, RemoveItem and ApplyResponse all build a delta dictionary and
 * pass it to ApplyDeltas. ApplyDeltas clamps counts at zero, removes entries that reach zero and
 * fires OnItemsUpdate only with the changes that actually happened. Nothing changes while no user
 * is logged in.
 */
using System.Collections.Generic;
using ServerObjects;

/// <summary>
/// The player's items (BlitzHelper.currentUser.items: itemID → count). Every change fires
/// OnItemsUpdate with the deltas (itemID → change, negative for spent items).
/// </summary>
public static class ItemManager
{
	public delegate void ItemsUpdated(Dictionary<int, int> deltas, string source);
	public static event ItemsUpdated OnItemsUpdate;

	static Dictionary<int, int> Items
	{
		get
		{
			LocalUser user = BlitzHelper.currentUser;
			if (user == null)
				return null;
			return user.items;
		}
	}

	public static int GetItemCount(int itemID)
	{
		Dictionary<int, int> items = Items;
		int q;
		// A missing item and a missing user both read as 0.
		return items != null && items.TryGetValue(itemID, out q) ? q : 0;
	}

	public static void AddItem(int itemID, int quantity, string source)
	{
		ApplyDeltas(new Dictionary<int, int>() { { itemID, quantity } }, source);
	}

	public static void RemoveItem(int itemID, int quantity, string source)
	{
		// Removal is a negative delta, so removing more than is held just empties the entry.
		ApplyDeltas(new Dictionary<int, int>() { { itemID, -quantity } }, source);
	}

	/// <summary>Adds each delta (a count never goes below 0; empty entries are dropped) and fires once.</summary>
	public static void ApplyDeltas(Dictionary<int, int> deltas, string source)
	{
		Dictionary<int, int> items = Items;
		if (items == null || deltas == null || deltas.Count == 0)
			return;
		Dictionary<int, int> applied = new Dictionary<int, int>();
		foreach (KeyValuePair<int, int> kv in deltas)
		{
			if (kv.Value == 0)
				continue;
			int before = GetItemCount(kv.Key);
			// Example: holding 3 and applying -5 gives 0, so the entry is removed and the event
			// reports -3, the amount actually lost, not -5.
			int after = System.Math.Max(0, before + kv.Value);
			if (after > 0)
				items[kv.Key] = after;
			else
				items.Remove(kv.Key);
			// Counts that don't change, such as removing from an empty slot, are left out of the
			// event.
			if (after != before)
				applied[kv.Key] = after - before;
		}
		if (applied.Count > 0 && OnItemsUpdate != null)
			OnItemsUpdate(applied, source);
	}

	/// <summary>Applies a server reply's itemsAdded, removedItems and chestItemAdded.</summary>
	public static void ApplyResponse(ServerObj_Response resp, string source)
	{
		if (resp == null)
			return;
		// Deltas for the same item are summed first: adding 2 and removing 1 of item 7 reaches
		// ApplyDeltas as a single +1.
		Dictionary<int, int> deltas = new Dictionary<int, int>();
		if (resp.itemsAdded != null)
			foreach (itemsAddedObj a in resp.itemsAdded)
				if (a != null)
					deltas[a.itemID] = (deltas.ContainsKey(a.itemID) ? deltas[a.itemID] : 0) + a.quantity;
		if (resp.chestItemAdded != null)
			deltas[resp.chestItemAdded.itemID] = (deltas.ContainsKey(resp.chestItemAdded.itemID) ? deltas[resp.chestItemAdded.itemID] : 0) + resp.chestItemAdded.quantity;
		if (resp.removedItems != null)
			foreach (itemsRemovedObj r in resp.removedItems)
				if (r != null)
					deltas[r.itemID] = (deltas.ContainsKey(r.itemID) ? deltas[r.itemID] : 0) - r.quantity;
		ApplyDeltas(deltas, source);
	}
}
