using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Overhead panel of one battle character: health bar with previewed damage/heal, strong/weak
/// indicator. Follows its character's overhead point on screen.
/// </summary>
public class DMCharacterUIHandler : MonoBehaviour
{
	public Image m_HealthFill;
	public Image m_PotentialDamageFill;
	public Image m_PotentialHealFill;
	public Text m_NameText;
	public DMStrongWeakIndicators m_StrongWeakIndicators;
	public DMStatusBar m_StatusBar;
	public bool m_Hide;

	BattleCharacter m_BattleCharacter;
	float m_PotentialDamage;
	float m_PotentialHeal;

	public BattleCharacter GetBattleCharacter() { return m_BattleCharacter; }

	public bool IsInUse() { return m_BattleCharacter != null && !m_BattleCharacter.isDead; }

	public void SetBattleCharacter(BattleCharacter battleCharacter)
	{
		m_BattleCharacter = battleCharacter;
		gameObject.SetActive(battleCharacter != null);
		if (battleCharacter == null) return;
		if (m_NameText != null) m_NameText.text = battleCharacter.character.localizedDisplayName;
		if (m_StatusBar != null) m_StatusBar.SetBattleCharacter(battleCharacter);
		ClearPotentialHealthChanges();
		PositionUI();
	}

	public void ClearBattleCharacter()
	{
		m_BattleCharacter = null;
		ClearPotentialHealthChanges();
		ClearBonusDamageEffects();
		gameObject.SetActive(false);
	}

	/// <summary>Adds to the damage previewed on the bar, capped at the hp left; returns what was added.</summary>
	public float AddPotentialDamage(float damage)
	{
		if (m_BattleCharacter == null) return 0f;
		float left = Mathf.Max(0f, m_BattleCharacter.character.hp - m_PotentialDamage);
		float added = Mathf.Clamp(damage, 0f, left);
		m_PotentialDamage += added;
		Refresh();
		return added;
	}

	/// <summary>Adds to the heal previewed on the bar, capped at the missing hp; returns what was added.</summary>
	public float AddPotentialHeal(float heal)
	{
		if (m_BattleCharacter == null) return 0f;
		float missing = Mathf.Max(0f, m_BattleCharacter.character.maxHP - m_BattleCharacter.character.hp - m_PotentialHeal);
		float added = Mathf.Clamp(heal, 0f, missing);
		m_PotentialHeal += added;
		Refresh();
		return added;
	}

	public void ClearPotentialHealthChanges()
	{
		m_PotentialDamage = 0f;
		m_PotentialHeal = 0f;
		Refresh();
	}

	public void ShowBonusDamageEffect(float modifier)
	{
		if (m_StrongWeakIndicators != null) m_StrongWeakIndicators.ShowBonusDamageEffect(modifier);
	}

	public void ClearBonusDamageEffects()
	{
		if (m_StrongWeakIndicators != null) m_StrongWeakIndicators.ClearBonusDamageEffects();
	}

	public void SetAsFirstSibling() { transform.SetAsFirstSibling(); }

	/// <summary>Puts the panel over its character's head (screen point of the overhead offset).</summary>
	public void PositionUI()
	{
		if (m_BattleCharacter == null || m_BattleCharacter.battleChar == null || Camera.main == null) return;
		Vector3 world = m_BattleCharacter.battleChar.transform.position + Vector3.up * m_BattleCharacter.battleChar.overheadOffset;
		transform.position = Camera.main.WorldToScreenPoint(world);
	}

	void Refresh()
	{
		if (m_BattleCharacter == null) return;
		float max = Mathf.Max(1f, m_BattleCharacter.character.maxHP);
		float hp = m_BattleCharacter.character.hp;
		if (m_HealthFill != null) m_HealthFill.fillAmount = (hp - m_PotentialDamage) / max;
		if (m_PotentialDamageFill != null) m_PotentialDamageFill.fillAmount = hp / max;
		if (m_PotentialHealFill != null) m_PotentialHealFill.fillAmount = (hp + m_PotentialHeal) / max;
	}

	void LateUpdate()
	{
		if (m_BattleCharacter == null) return;
		Refresh();
		PositionUI();
	}
}
