/*
 * Colors a banner image and writes an upper-cased rarity label for either of two character types.
 * The overloads differ only in which localized rarity property they read.
 */
using UnityEngine;
using UnityEngine.UI;

public class RarityBanner : MonoBehaviour
{
    [SerializeField]
    private Image m_BannerImage;

    [SerializeField]
    private Text m_RarityText;

    public void Initialize(GSCharacter character)
    {
        m_BannerImage.color = character.rarityColor;
        m_RarityText.text = character.localizedRarityName.ToUpper();
    }

    public void Initialize(Character character)
    {
        m_BannerImage.color = character.rarityColor;
        m_RarityText.text = character.localizedDisplayRarity.ToUpper();
    }
}
