/*
 * Each factory loads the prefab from Resources, or builds a bare object with only this component
 * when the prefab can't be loaded, and then sets the icon, the quantity text and the background.
 * Currency icons use fixed sprites for the hard and soft currency types, and any other type is
 * treated as an item ID. An empty quantity string hides its label, and an empty sprite path leaves
 * the icon as it was.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A reward/item icon with a quantity (a fixed amount "x3" or a range "2-5").
/// </summary>
public class listItem_GenericItem : MonoBehaviour
{
	public SpriteSwapper m_Icon;
	public Text txtQuantity;
	public GameObject m_Background;
	public Item m_Item;
	public int m_CurrencyType;

	static listItem_GenericItem Create()
	{
		listItem_GenericItem prefab = Resources.Load<listItem_GenericItem>(ResourcePaths.LISTITEM_GENERIC_RESOURCES_PATH);
		if (prefab != null)
			return Instantiate(prefab);
		// The fallback object has no icon or text references, so the setters skip those parts.
		GameObject go = new GameObject("listItem_GenericItem", typeof(RectTransform));
		return go.AddComponent<listItem_GenericItem>();
	}

	/// <summary>Currency icon: 1 crowns, 2 coins; any other id is read as an item's icon.</summary>
	public static listItem_GenericItem InstantiateAsCurrency(int currencyType, int quantity)
	{
		listItem_GenericItem item = Create();
		// Equal minimum and maximum give a fixed "xN" label, and the background stays off.
		item.SetupCurrency(currencyType, quantity, quantity, false, true);
		return item;
	}

	public static listItem_GenericItem InstantiateWithSprite(string spritePath, bool showQuantity = false, bool showBackground = false, bool nativeSize = false)
	{
		listItem_GenericItem item = Create();
		item.SetSprite(spritePath, nativeSize);
		item.ShowQuantity(showQuantity ? "x1" : string.Empty);
		if (item.m_Background != null)
			item.m_Background.SetActive(showBackground);
		return item;
	}

	public static string CurrencySpritePath(int currencyType)
	{
		if (currencyType == CurrencyManager.HARD_CURRENCY_TYPE)
			return ResourcePaths.PATH_ITEM_ICONS + "UI_Eco_Crowns";
		if (currencyType == CurrencyManager.SOFT_CURRENCY_TYPE)
			return ResourcePaths.PATH_ITEM_ICONS + "UI_Eco_Coin";
		return DB.ItemDB.LoadSpriteImageName(currencyType);
	}

	public void SetupCurrency(int currencyType, int minQuantity, int maxQuantity, bool showBackground, bool showQuantity)
	{
		// Clears any item left from an earlier Setup so that this entry stands for a currency.
		m_Item = null;
		m_CurrencyType = currencyType;
		SetSprite(CurrencySpritePath(currencyType), false);
		ShowQuantity(showQuantity ? QuantityString(minQuantity, maxQuantity) : string.Empty);
		if (m_Background != null)
			m_Background.SetActive(showBackground);
	}

	public void Setup(Item item, int minQuantity, int maxQuantity, bool showBackground, bool showQuantity)
	{
		m_Item = item;
		// A null item passes a null path, which SetSprite ignores, so the old icon stays.
		SetSprite(item != null ? DB.ItemDB.LoadSpriteImageName(item.ID) : null, false);
		ShowQuantity(showQuantity ? QuantityString(minQuantity, maxQuantity) : string.Empty);
		if (m_Background != null)
			m_Background.SetActive(showBackground);
	}

	public static string QuantityString(int min, int max)
	{
		// (3, 3) gives "x3" and (2, 5) gives "2-5".
		return min == max ? "x" + min : min + "-" + max;
	}

	void SetSprite(string path, bool nativeSize)
	{
		if (m_Icon != null && !string.IsNullOrEmpty(path))
			m_Icon.SetSprite(path, nativeSize);
	}

	void ShowQuantity(string s)
	{
		if (txtQuantity != null)
		{
			txtQuantity.text = s;
			// An empty string hides the label as well as clearing it.
			txtQuantity.gameObject.SetActive(!string.IsNullOrEmpty(s));
		}
	}
}
