using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Skill list of a hero's page; the tutorial asks it for the skill entry to highlight.
/// </summary>
public class subMenu_HeroSkills : MonoBehaviour
{
	const string LISTITEM_SKILL_RESOURCES_PATH = "UI/ListItems/listItem_Skill";

	public List<listItem_Skill> m_SkillItems = new List<listItem_Skill>();
	public SkillInfoPopup m_SkillInfo;

	private string m_TutorialSkillID;

	/// <summary>The hero's skills, one entry each; a tap on one opens its info and upgrade popup.</summary>
	public void Setup(Character character)
	{
		foreach (listItem_Skill old in m_SkillItems)
			if (old != null)
				Destroy(old.gameObject);
		m_SkillItems.Clear();
		foreach (Skill skill in character.skills)
		{
			listItem_Skill item = Instantiate(Resources.Load<listItem_Skill>(LISTITEM_SKILL_RESOURCES_PATH));
			item.transform.SetParent(transform, false);
			item.Setup(character, skill);
			item.m_Button.onClick.AddListener(() => m_SkillInfo.Setup(character, skill));
			m_SkillItems.Add(item);
		}
	}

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
