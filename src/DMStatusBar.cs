/*
 * Holds one battle character and a separate list of effects that a cleanse would remove. effects
 * reads the character's own status list. The cleanse preview is cleared whenever the character
 * changes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>Status effects of one battle character, and which of them a cleanse would remove.</summary>
public class DMStatusBar : MonoBehaviour
{
	BattleCharacter m_BattleCharacter;
	readonly List<Effect> m_PotentialCleanse = new List<Effect>();

	/// <summary>
	/// Returns the character's live list. Without a character it returns a new empty list each
	/// time, so adding to that list has no effect.
	/// </summary>
	public List<Effect> effects { get { return m_BattleCharacter != null ? m_BattleCharacter.statusEffects : new List<Effect>(); } }
	public List<Effect> potentialCleanse { get { return m_PotentialCleanse; } }

	public void SetBattleCharacter(BattleCharacter battleCharacter)
	{
		m_BattleCharacter = battleCharacter;
		m_PotentialCleanse.Clear();
	}

	public void DisplayPotentialCleanse(List<Effect> potentiallyRemovedEffects)
	{
		m_PotentialCleanse.Clear();
		// Copies the entries, so later changes to the caller's list don't alter the preview; null
		// simply leaves it cleared.
		if (potentiallyRemovedEffects != null) m_PotentialCleanse.AddRange(potentiallyRemovedEffects);
	}

	public void ClearPotentialCleanse() { m_PotentialCleanse.Clear(); }
}
