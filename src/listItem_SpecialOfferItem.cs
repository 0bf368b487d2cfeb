/*
 * Static factories that build special-offer reward entries from the listItem_SpecialOfferItem
 * prefab in Resources. InstantiateAsItem chooses a hero, hero-piece, energy or generic layout by
 * item category. Most paths clone the prefab and call a base-class setup method, while unknown
 * categories get an unconfigured clone.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class listItem_SpecialOfferItem : listItem_HorizontalReward
{
    /// <summary>
    /// Hero items take their class ID from the item's first attribute, and hero pieces map the item
    /// to a class through the rank-up table. Currency items use the currency's own sprite and
    /// amount instead of quantity.
    /// </summary>
    public static listItem_SpecialOfferItem InstantiateAsItem(Item item, int quantity = 1)
    {
		// Unknown item categories log an error and return a blank entry.
		switch(item.category)
		{
		case (int)global::ItemCategory.HeroAcquisition:
			return InstantiateAsHero(GSCharacter.ByClassID(DB.ItemDB.GetItemAttributes(item.ID).FirstOrDefault().val1), quantity, item);
		case (int)global::ItemCategory.HeroPiece:
			return InstantiateAsHeroPiece(GSCharacter.ByClassID(DB.ClassDB.GetRankupItemClass(item.ID)), quantity);
		case (int)global::ItemCategory.Currency:
			return InstantiateAsGeneric(DB.ItemDB.CurrencySpritePath(item.ID, false), DB.ItemDB.CurrencyAmount(item.ID), item);
		case (int)global::ItemCategory.Misc:
		case (int)global::ItemCategory.GuildPermissions:
		case (int)global::ItemCategory.Key:
			return InstantiateAsGeneric(ResourcePaths.PATH_ITEM_ICONS + (item.img != null ? item.img : string.Empty), quantity, item);
		case (int)global::ItemCategory.EnergyRefill:
			return InstantiateAsEnergy(item);
		default:
            Debug.LogError("SPECIAL OFFER ITEM: Couldn't handle item category: " + ((ItemCategory)(item.category)).ToString());
			return Instantiate();
		}
    }

    /// <summary>
    /// A quantity of zero or less leaves the quantity label empty; otherwise it reads e.g. x3.
    /// </summary>
    public static listItem_SpecialOfferItem InstantiateAsGeneric(string spriteName, int quantity, Item item)
    {
        listItem_SpecialOfferItem instance = Instantiate();
        instance.m_Item = item;
        instance.SetupAsGeneric(spriteName, quantity);
        instance.quantityText.text = "x" + quantity;
        if (quantity <= 0)
            instance.quantityText.text = string.Empty;
        return instance;
    }

    /// <summary>
    /// The energy amount comes from the item's first attribute and defaults to 1 when the item has
    /// none.
    /// </summary>
    public static listItem_SpecialOfferItem InstantiateAsEnergy(Item item)
    {
		int energyGiven = 1;
		var itemAtt = DB.ItemDB.GetItemAttributes(item.ID).FirstOrDefault();
		if(itemAtt != null)
		{
			energyGiven = itemAtt.val1;
		}
        return InstantiateAsGeneric("UI_Eco_Energy", energyGiven, item);
    }

    public static listItem_SpecialOfferItem InstantiateAsHeroPiece(GSCharacter staticCharacter, int quantity)
    {
        listItem_SpecialOfferItem instance = Instantiate();
        instance.SetupAsHeroPiece(staticCharacter, quantity);
        return instance;
    }

    /// <summary>
    /// If the user already owns the hero, the entry becomes hero pieces instead. The piece count is
    /// the minimum of the summon group named by the item's last non-empty string attribute, or 0
    /// without one. Otherwise the hero is shown with its quantity and the item background is
    /// hidden.
    /// </summary>
    public static listItem_SpecialOfferItem InstantiateAsHero(GSCharacter staticCharacter, int quantity, Item aItem = null)
    {
        if (BlitzHelper.currentUser.GetUnitByClassID(staticCharacter.classID) != null)
        {
            string summonKeyID = null;
            int pieces = 0;

            if (aItem != null)
            {
                var attributes = DB.ItemDB.GetItemAttributes(aItem.ID);
                foreach (var a in attributes)
                {
                    if (!string.IsNullOrEmpty(a.stringValA))
                    {
                        summonKeyID = a.stringValA;
                    }
                }
            }


            if (!string.IsNullOrEmpty(summonKeyID))
            {
                pieces = GSSummonGroup.BySummonGroupID(GSStaticData<GSSummonKey>.ByID(summonKeyID).summonGroupID).heroPiecesMin;
            }
            return InstantiateAsHeroPiece(staticCharacter, pieces);
        }
        listItem_SpecialOfferItem instance = Instantiate();
        instance.SetupAsHero(staticCharacter, quantity);
        instance.quantityText.text = "x" + quantity;
        if (quantity <= 0)
            instance.quantityText.text = string.Empty;
        instance.itemBG.SetActive(false);
        return instance;
    }

    /// <summary>
    /// Loads the prefab from Resources on every call and returns a new clone of it.
    /// </summary>
    private static listItem_SpecialOfferItem Instantiate()
    {
        return Instantiate<listItem_SpecialOfferItem>(Resources.Load<listItem_SpecialOfferItem>(ResourcePaths.LISTITEM_SPECIALOFFER_RESOURCES_PATH));
    }
}
