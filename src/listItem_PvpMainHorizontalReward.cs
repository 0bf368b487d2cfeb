/*
 * Loads the reward icon prefab from its resource path and shows an item's image and quantity. It
 * keeps both so callers can read them back.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reward icon with a quantity, used in the arena's reward strip and in reward tooltips.
/// </summary>
public class listItem_PvpMainHorizontalReward : MonoBehaviour
{
	public SpriteSwapper icon;
	public Text quantityText;

	public Item item { get; private set; }
	public int quantity { get; private set; }

	public static listItem_PvpMainHorizontalReward InstantiateAsItem(Item item, int quantity)
	{
		listItem_PvpMainHorizontalReward listItem = Instantiate(Resources.Load<listItem_PvpMainHorizontalReward>(ResourcePaths.LISTITEM_PVPMAINHORIZONTALREWARD_RESOURCES_PATH));
		listItem.Setup(item, quantity);
		return listItem;
	}

	public void Setup(Item item, int quantity)
	{
		this.item = item;
		this.quantity = quantity;
		if (icon != null && item != null)
			icon.SetSprite(item.img);
		if (quantityText != null)
		{
			quantityText.text = "x" + quantity.ToString("N0");
			// The quantity shows only above 1. A quantity of 1 hides it, while 2500 reads "x2,500"
			// under a culture that groups digits with commas.
			quantityText.gameObject.SetActive(quantity > 1);
		}
	}
}
