/*
 * Each setup chooses between the plain icon and the hero portrait. Generic rewards show the
 * sprite, while heroes and hero pieces show the portrait and differ only in the piece mark.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>A row entry showing one reward: an icon, a hero or hero pieces, with a quantity.</summary>
public class listItem_HorizontalReward : MonoBehaviour
{
	public Item m_Item;
	public Text quantityText;
	public GameObject itemBG;
	public SpriteSwapper m_Icon;
	public SimpleCharacterPortrait m_HeroPortrait;
	public GameObject m_HeroPieceMark;
	public GSCharacter m_Character;

	public void SetupAsGeneric(string spritePath, int quantity)
	{
		m_Character = null;
		ShowHero(false);
		// An empty path keeps the previous sprite.
		if (m_Icon != null && !string.IsNullOrEmpty(spritePath))
			m_Icon.SetSprite(spritePath);
		SetQuantity(quantity);
	}

	public void SetupAsHero(GSCharacter c, int quantity)
	{
		// The hero must be stored before ShowHero, because the portrait is built from m_Character.
		m_Character = c;
		ShowHero(true);
		if (m_HeroPieceMark != null)
			m_HeroPieceMark.SetActive(false);
		SetQuantity(quantity);
	}

	public void SetupAsHeroPiece(GSCharacter c, int quantity)
	{
		m_Character = c;
		ShowHero(true);
		if (m_HeroPieceMark != null)
			m_HeroPieceMark.SetActive(true);
		SetQuantity(quantity);
	}

	void ShowHero(bool hero)
	{
		if (m_HeroPortrait != null)
		{
			m_HeroPortrait.gameObject.SetActive(hero);
			if (hero)
				m_HeroPortrait.Initialize(m_Character);
		}
		if (m_Icon != null)
			m_Icon.gameObject.SetActive(!hero);
	}

	void SetQuantity(int quantity)
	{
		// A quantity of zero or less leaves the label empty rather than showing "x0".
		if (quantityText != null)
			quantityText.text = quantity > 0 ? "x" + quantity : string.Empty;
	}
}
