/*
 * Opens itself and lists what a store item can give. The item's crafting ID is expanded into items
 * with quantity ranges and chances. Each item becomes a row with its sprite, replacing any earlier
 * rows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>What a store item (a summon key) can give: its crafting outcomes with their chances.</summary>
public class submenu_ShopPotentialSummons : MonoBehaviour
{
	public Text txtTitle;
	public Transform m_ListParent;

	public List<DB.CraftingDB.QuantityChanceItem> outcomes { get; private set; }

	public void Setup(DB.StoreDB.StoreObj storeObj)
	{
		gameObject.SetActive(true);
		// A null store item gives an empty list, so old rows are cleared and none are added.
		outcomes = storeObj != null ? DB.CraftingDB.FlattenCraftQC(storeObj.craftingID) : new List<DB.CraftingDB.QuantityChanceItem>();
		if (txtTitle != null && storeObj != null)
			txtTitle.text = storeObj.displayName;
		if (m_ListParent == null)
			return;
		foreach (Transform child in m_ListParent)
			Destroy(child.gameObject);
		foreach (DB.CraftingDB.QuantityChanceItem qc in outcomes)
		{
			if (qc.item == null)
				continue;
			listItem_GenericItem row = listItem_GenericItem.InstantiateWithSprite(DB.ItemDB.LoadSpriteImageName(qc.item.ID));
			row.Setup(qc.item, qc.minQuantity, qc.maxQuantity, false, true);
			row.transform.SetParent(m_ListParent, false);
		}
	}

	public void ButtonClose()
	{
		gameObject.SetActive(false);
	}
}
