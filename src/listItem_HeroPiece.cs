/*
 * Instantiate loads the prefab, or falls back to a bare object, and shows the hero's icon with an
 * "xN" quantity. Setup instead finds the hero from a rank-up item ID through its class. While a
 * reset countdown is still running, it greys the icon, shows the reset panel and formats the
 * remaining seconds.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>A hero piece (token) icon with a quantity and an optional loot-reset countdown.</summary>
public class listItem_HeroPiece : MonoBehaviour
{
	public SpriteSwapper m_Icon;
	public Text txtQuantity;
	public Text m_ResetTimer;
	public float m_ResetTime = -1f;
	public GameObject m_LootResetPanel;
	public UIDesaturater m_Desaturater;
	public GSCharacter m_Character;
	public Item m_Item;

	public static listItem_HeroPiece Instantiate(GSCharacter c, int quantity)
	{
		listItem_HeroPiece prefab = Resources.Load<listItem_HeroPiece>(ResourcePaths.LISTITEM_HERO_PIECE_RESOURCES_PATH);
		listItem_HeroPiece piece = prefab != null ? Instantiate<listItem_HeroPiece>(prefab) : new GameObject("listItem_HeroPiece", typeof(RectTransform)).AddComponent<listItem_HeroPiece>();
		piece.SetCharacter(c);
		piece.SetQuantity("x" + quantity);
		return piece;
	}

	/// <summary>Quick-loot reward: the piece item, its quantity text, and the reset countdown when one runs.</summary>
	public void Setup(Item item, string quantity, bool hasResetTime, float secondsToReset, bool showQuantity, bool showIcon)
	{
		m_Item = item;
		if (item != null)
			SetCharacter(GSCharacter.ByClassID(DB.ClassDB.GetRankupItemClass(item.ID)));
		SetQuantity(showQuantity ? quantity : string.Empty);
		if (m_Icon != null)
			m_Icon.gameObject.SetActive(showIcon);
		// -1 marks that there is no countdown. A countdown of 0 or less is stored but counts as
		// finished, so the item stays unlocked.
		m_ResetTime = hasResetTime ? secondsToReset : -1f;
		bool locked = hasResetTime && secondsToReset > 0;
		if (m_LootResetPanel != null)
			m_LootResetPanel.SetActive(locked);
		if (m_Desaturater != null)
			m_Desaturater.SetGreyscaled(locked);
		if (m_ResetTimer != null)
			m_ResetTimer.text = locked ? TimeStringConverter.SecToString((int)secondsToReset, TimeStringConverter.timeFormat.dayHourMinSec_Letters) : string.Empty;
	}

	void SetCharacter(GSCharacter c)
	{
		m_Character = c;
		// A null hero is still stored but leaves the old sprite in place.
		if (c != null && m_Icon != null)
			m_Icon.SetSprite(ResourcePaths.PATH_HERO_ICONS + c.image);
	}

	void SetQuantity(string s)
	{
		if (txtQuantity != null)
			txtQuantity.text = s;
	}
}
