/*
 * Shows a hero's icon with a rarity-tinted frame and hides the plus icon. With no hero but an
 * affinity name, it shows that affinity's icon in the hero image slot and hides the frame.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>A hero's portrait: avatar, rarity frame and a "+" for an empty slot; an affinity icon when no hero is given.</summary>
public class SimpleCharacterPortrait : MonoBehaviour
{
	public SpriteSwapper m_CharacterImage;
	public Image m_RarityImage;
	public Image m_iconPlus;
	public SpriteSwapper m_AffinityImage;
	public UIDesaturater m_Desaturater;
	public GSCharacter m_Character;

	public void Initialize(GSCharacter character, string affinity = "")
	{
		m_Character = character;
		if (character != null)
		{
			if (m_CharacterImage != null)
				m_CharacterImage.SetSprite(ResourcePaths.PATH_HERO_ICONS + character.image);
			if (m_RarityImage != null)
			{
				m_RarityImage.gameObject.SetActive(true);
				m_RarityImage.color = character.rarityColor;
			}
			if (m_iconPlus != null)
				m_iconPlus.gameObject.SetActive(false);
			if (m_AffinityImage != null && !string.IsNullOrEmpty(character.affinityImage))
				m_AffinityImage.SetSprite(character.affinityImage);
		}
		else if (!string.IsNullOrEmpty(affinity))
		{
			// The icon comes from the property-type folder. With neither a hero nor an affinity
			// nothing is changed, so the earlier sprites remain.
			if (m_CharacterImage != null)
				m_CharacterImage.SetSprite(ResourcePaths.PATH_PROPERTY_TYPE_ICONS + affinity);
			if (m_RarityImage != null)
				m_RarityImage.gameObject.SetActive(false);
		}
	}

	public void Desaturate(bool b)
	{
		// The desaturater is looked up on this object once when none is assigned, and without one
		// Desaturate does nothing.
		if (m_Desaturater == null)
			m_Desaturater = GetComponent<UIDesaturater>();
		if (m_Desaturater != null)
			m_Desaturater.SetGreyscaled(b);
	}

	public RectTransform GetRectTransform()
	{
		return GetComponent<RectTransform>();
	}
}
