/*
 * Loads all crafting tables from one asset into a single cached object and offers lookups over
 * them, plus recursive expansion of an item into the plain items it yields. Craft items expand
 * through their crafting's output list and Pack items through their item attributes; the QC
 * variants also carry each result's chance and quantity range down the tree. Every lookup reloads
 * through init when the cache is null, which Reset restores.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using Core;

namespace DB
{
	public class CraftingDB
	{
		[Serializable]
		public class cAll
		{
			public cInfo[] crafting;
			public cRequirement[] craftingRequirement;
			public cType[] craftingType;
			public cItem[] craftingItem;
		}
		
		[Serializable]
		public class cInfo
		{
			public int ID;
			public int craftingType;
			public string name;
		}
		
		[Serializable]
		public class cRequirement
		{
			public int craftingID;
			public int craftingReqType;
			public int reqKey;
			public int reqVal;
		}
		
		[Serializable]
		public class cType
		{
			public int ID;
			public string name;
		}
		
		[Serializable]
		public class cItem
		{
			public int craftingID;
			public int itemID;
			public int weight;
			public int min;
			public int max;
		}
		
		// const
		public static readonly int ITEM_CRAFTING_REQUIREMENT_TYPE = 1;
		public static readonly int KEY_CRAFTING_REQUIREMENT_TYPE = 2;
		public static readonly int CURRENCY_CRAFTING_REQUIREMENT_TYPE = 3;
		
		/// <summary>
		/// One expanded result with its chance and quantity range, each multiplied by the layers
		/// above it as the expansion unwinds.
		/// </summary>
		public class QuantityChanceItem
		{
			public QuantityChanceItem()
			{
			}

			public QuantityChanceItem(Item item, float chance, int min, int max)
			{
				this.item = item;
				this.chance = chance;
				this.minQuantity = min;
				this.maxQuantity = max;
			}

			public Item item;
			public float chance;
			public int minQuantity;
			public int maxQuantity;	
		}

		static cAll s_CraftingData;

		public static void Reset()
		{
			s_CraftingData = null;
		}

		public static void initFromEditor()
		{}

		public static void init()
		{
			TextAsset jsonText = DBFileHelper.TestLoadFromAB("CraftingDB");
			ObjectSerializer<cAll> serializer = new ObjectSerializer<cAll>();
			s_CraftingData = serializer.GetSerializedObjectFromTextAsset(jsonText);	
		} 
		
		private static void initFromJSON()
		{
			
		}	
		
		/// <summary>
		/// Returns every requirement row with this craftingID in file order; empty when there are
		/// none or the requirement table is absent.
		/// </summary>
		public static List<cRequirement> GetCraftingRequirement(int craftID)
		{
			if (s_CraftingData == null) { init(); }
			
			List<cRequirement> reqList = new List<cRequirement>();
			
			if (s_CraftingData.craftingRequirement != null)
			{
				for (int c = 0; c < s_CraftingData.craftingRequirement.Length; c++)
				{
					if (s_CraftingData.craftingRequirement[c].craftingID == craftID)
					{
						reqList.Add(s_CraftingData.craftingRequirement[c]);
					}
				}
			}
			
			return reqList;
		}
		
		/// <summary>
		/// Returns the first HeroEgg crafting that lists itemID as the reqKey of any of its
		/// requirements, whatever the requirement type, or 0 when none does.
		/// </summary>
		public static int GetCraftingIDFromEggItem(int itemID)
		{	
			
			if (s_CraftingData == null) { init(); }
			
			var egg = new List<int>();
			
			foreach (var c in s_CraftingData.crafting)
			{
				if (c.craftingType == (int)CraftingType.HeroEgg)
					egg.Add(c.ID);
			}
			
			if (egg.Count > 0)
			{
				foreach(var i in egg)
				{
					var itemreq = GetCraftingRequirement(i);
					if (itemreq.Count >= 1)
					{
						foreach (var j in itemreq)
						{
							if (j.reqKey == itemID)
								return j.craftingID;
						}
					}
				}
			}
			
			return 0;
		}
		
		/// <summary>
		/// The HeroEgg crafting whose output is the hero item of this class, or 0 if none.
		/// </summary>
		public static int GetHeroEggCraftingID(int classID)
		{
			if (s_CraftingData == null) { init(); }
			foreach (var c in s_CraftingData.crafting)
			{
				if (c.craftingType != (int)CraftingType.HeroEgg)
					continue;
				// The first matching crafting in table order wins, even if a later one would also
				// match.
				foreach (var item in GetCraftingItems(c.ID))
				{
					Item hero = ItemDB.GetItem(item.itemID);
					if (hero != null && hero.category == (int)global::ItemCategory.HeroAcquisition && ItemDB.GetItemAttributes(item.itemID).Exists(a => a.val1 == classID))
						return c.ID;
				}
			}
			return 0;
		}

		public static List<cItem> GetCraftingItems(int craftingID)
		{
			
			if (s_CraftingData == null) { init(); }
			
			List<cItem> itemList = new List<cItem>();
			
			foreach (var crafting in s_CraftingData.craftingItem)
			{
				if (crafting.craftingID == craftingID)
				{
					itemList.Add(crafting);
				}
			}
			
			return itemList;
		}
		
		public static List<int> GetCraftingItemItemIDs(int craftingID)
		{
			
			List<int> items = new List<int>();
			List<CraftingDB.cItem> craftitems = GetCraftingItems(craftingID);
			
			foreach (var craftitem in craftitems)
			{
				items.Add(craftitem.itemID);
			}
			
			return items;
		}

		public static List<Item> FlattenCraft(int craftingID)
		{
			var items = new List<Item>();
			
			foreach (int i in GetCraftingItemItemIDs(craftingID))
			{
				items.AddRange(FlattenItem(i));
			}
			
			return items;
		}
		
		public static List<Item> FlattenPack(int itemID)
		{
			var packedItems = new List<Item>();
			
			var itemAttributes = ItemDB.GetItemAttributes(itemID);
			
			// Each attribute contributes its val1 item once; the quantity columns are ignored
			// here, unlike FlattenPackQC.
			foreach (ItemAttribute att in itemAttributes)
			{
				// 1 explicit item of val1
				packedItems.AddRange(FlattenItem(att.val1));
			}
			return packedItems;
		}
		
		/// <summary>
		/// An ID unknown to ItemDB yields an empty list. Craft items recurse into the crafting
		/// named by val0, Pack items into their attribute items, and anything else is returned as
		/// itself.
		/// </summary>
		public static List<Item> FlattenItem(int itemID)
		{
			var flatItem = new List<Item>();
			
			if (!ItemDB.ItemExists(itemID))
				return flatItem;
			
			Item item = ItemDB.GetItem(itemID);
			
			switch ((ItemCategory)item.category)
			{
			case ItemCategory.Craft:
				flatItem.AddRange(FlattenCraft(item.val0));
				break;
				
			case ItemCategory.Pack:
				flatItem.AddRange(FlattenPack(item.ID));
				break;

			default:
				flatItem.Add(item);
				break;
			}
			return flatItem;
		}
		
		public static List<QuantityChanceItem> FlattenCraftQC(int craftingID)
		{
			var qc = new List<QuantityChanceItem>();
			var weight = 0;
			var cis = GetCraftingItems(craftingID);
			foreach (var ci in cis) { weight += ci.weight; }
			foreach (var ci in cis)
			{
				// Each option's chance is its share of the total weight: weights 3 and 1 give 0.75
				// and 0.25. When the total is 0, every option gets chance 1.
				var fromWeight = weight == 0 ? 1 : (float)ci.weight / weight;
				var subItems = FlattenItemQC(ci.itemID);
				foreach(var qq in subItems)
				{
					qq.chance *= fromWeight;
					// Quantities multiply along the path: an item with range 2..4 inside a pack,
					// crafted with min 1 and max 3, ends as 2..12. Mutating qq changes no shared
					// data because FlattenItemQC creates new QuantityChanceItem objects at each
					// leaf.
					qq.minQuantity *= ci.min;
					qq.maxQuantity *= ci.max;
					qc.Add(qq);
				}
			}
			return qc;
		}
		
		public static List<QuantityChanceItem> FlattenPackQC(int itemID)
		{
			var qc = new List<QuantityChanceItem>();

			foreach (ItemAttribute att in ItemDB.GetItemAttributes(itemID))
			{
				var subItems = FlattenItemQC(att.val1);
				foreach (var qq in subItems)
				{
					// Pack attributes scale the range by val2 and val3 but leave chance unchanged.
					qq.minQuantity *= att.val2;
					qq.maxQuantity *= att.val3;
					qc.Add(qq);
				}
			}
			return qc;
		}
		
		public static List<QuantityChanceItem> FlattenItemQC(int itemID)
		{
			var qc = new List<QuantityChanceItem>();

			Item item = ItemDB.GetItem(itemID);
			
			switch ((ItemCategory)item.category)
			{
			case ItemCategory.Craft:
				qc.AddRange(FlattenCraftQC(item.val0));
				break;
			case ItemCategory.Pack:
				qc.AddRange(FlattenPackQC(item.ID));
				break;
			default:
				// Leaves start at chance 1 and quantity 1..1, so the final values equal the
				// products of the multipliers above them.
				var single = new QuantityChanceItem(item, 1f, 1, 1);
				qc.Add(single);
				break;
			}
			return qc;
		}
	}
}
