/*
 * Setup stores the skill and, when it isn't null, fills the name, the description and the icon
 * from the skill-icon folder. A null skill leaves the earlier texts shown.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>One skill row on the summon result card.</summary>
public class SummonerSkillBox : MonoBehaviour
{
	public Text txtName;
	public Text txtDescription;
	public SpriteSwapper m_Icon;
	public Skill m_Skill { get; private set; }

	public void Setup(Skill skill)
	{
		m_Skill = skill;
		if (skill == null)
			return;
		if (txtName != null)
			txtName.text = skill.localizedDisplayName;
		if (txtDescription != null)
			txtDescription.text = skill.localizedDescription;
		if (m_Icon != null && !string.IsNullOrEmpty(skill.img))
			m_Icon.SetSprite(ResourcePaths.PATH_SKILL_ICONS + skill.img);
	}
}
