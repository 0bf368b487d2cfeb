/*
 * ShowSkill turns the banner on with the skill's localized name, or its display name when that is
 * empty. Update turns the banner off once m_Duration seconds have passed.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>Banner with the name of the skill being used.</summary>
public class SkillActivationPanelBehaviour : MonoBehaviour
{
	public Text m_SkillName;
	public float m_Duration = 1.5f;
	public Skill currentSkill;
	float m_HideAt;

	public void ShowSkill(Skill skill)
	{
		currentSkill = skill;
		// A null skill clears currentSkill but leaves the banner as it was.
		if (skill == null) return;
		if (m_SkillName != null) m_SkillName.text = string.IsNullOrEmpty(skill.localizedDisplayName) ? skill.displayName : skill.localizedDisplayName;
		gameObject.SetActive(true);
		m_HideAt = Time.time + m_Duration;
	}

	void Update()
	{
		if (Time.time >= m_HideAt) gameObject.SetActive(false);
	}
}
