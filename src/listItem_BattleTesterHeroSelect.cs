using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>A hero slot of the battle tester: shows its character and reports edits to the tester.</summary>
public class listItem_BattleTesterHeroSelect : MonoBehaviour
{
	public Text nameText;
	public Text powerText;
	public Character character;
	public event Action<listItem_BattleTesterHeroSelect> onCharacterUpdated;

	public void Setup(Character c)
	{
		character = c;
		CharacterUpdated();
	}

	public void CharacterUpdated()
	{
		if (nameText != null) nameText.text = character == null ? string.Empty : character.localizedDisplayName;
		if (powerText != null) powerText.text = character == null ? string.Empty : Mathf.RoundToInt(character.displayPower).ToString();
		if (onCharacterUpdated != null) onCharacterUpdated(this);
	}
}
