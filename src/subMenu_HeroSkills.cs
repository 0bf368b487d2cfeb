using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Skill list of a hero's page; the tutorial asks it for the skill entry to highlight.
/// </summary>
public class subMenu_HeroSkills : MonoBehaviour
{
	public List<listItem_Skill> m_SkillItems = new List<listItem_Skill>();

	private string m_TutorialSkillID;

	/// <summary>
	/// Marks the skill with this id as the one the tutorial levels up.
	/// </summary>
	public void TutorialUnlockSpecificSkill(string skillID)
	{
		m_TutorialSkillID = skillID;
	}

	/// <summary>
	/// The tutorial's skill if listed, else the first available entry, else the first active one.
	/// </summary>
	public listItem_Skill GetLevelableSkillListItem()
	{
		listItem_Skill firstActive = null;
		listItem_Skill firstAvailable = null;
		foreach (listItem_Skill item in m_SkillItems)
		{
			if (item == null || !item.gameObject.activeSelf)
				continue;
			if (m_TutorialSkillID != null && item.m_Skill != null && item.m_Skill.skillID == m_TutorialSkillID)
				return item;
			if (firstActive == null)
				firstActive = item;
			if (firstAvailable == null && item.IsAvailable)
				firstAvailable = item;
		}
		return firstAvailable != null ? firstAvailable : firstActive;
	}
}
