/*
 * Shows a hero in the portrait with its localized name and keeps the hero. A null hero leaves the
 * name text as it was.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>A hero shown as a reward.</summary>
public class listItem_RewardUnit : MonoBehaviour
{
	public SimpleCharacterPortrait m_Portrait;
	public Text txtName;
	public GSCharacter m_Character;

	public void Setup(GSCharacter c)
	{
		m_Character = c;
		if (m_Portrait != null)
			m_Portrait.Initialize(c);
		if (txtName != null && c != null)
			txtName.text = c.localizedName;
	}
}
