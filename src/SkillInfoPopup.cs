/*
 * Setup fills the popup from a hero's skill and reads the upgrade's currency cost from the skill's
 * upgrade crafting recipe. The button is enabled only when such a cost exists and the player holds
 * enough of that currency. ButtonUpgrade sends the craft for the hero. On success it raises the
 * level-up event once and refills the popup from the user's current copy of the hero and the skill
 * with the same ID.
 */
using System.Linq;
using DB;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A hero skill's info and upgrade popup: the upgrade crafts the skill's next-level recipe, the
/// server gives the hero that level's key; reports skill level-ups.
/// </summary>
public class SkillInfoPopup : MonoBehaviour
{
	public delegate void HeroSkillLeveled(int count);
	public static event HeroSkillLeveled onHeroSkillLeveled;

	public Button m_Button;
	public Text txtName;
	public Text txtLevel;
	public Text txtCost;
	public bool tutSkillIsUpgraded = false;
	public int m_UpgradeCost;
	public int m_UpgradeCurrencyType = CurrencyManager.SOFT_CURRENCY_TYPE;

	Character m_Character;
	Skill m_Skill;

	public void Setup(Character character, Skill skill)
	{
		m_Character = character;
		m_Skill = skill;
		gameObject.SetActive(true);
		txtName.text = skill.localizedDisplayName;
		txtLevel.text = skill.level.ToString();
		// Only the first currency requirement of the recipe counts, and every other requirement is
		// ignored here.
		CraftingDB.cRequirement cost = CraftingDB.GetCraftingRequirement(skill.upgradeCraftingID).FirstOrDefault(r => r.craftingReqType == CraftingDB.CURRENCY_CRAFTING_REQUIREMENT_TYPE);
		m_UpgradeCost = cost != null ? cost.reqVal : 0;
		m_UpgradeCurrencyType = cost != null ? cost.reqKey : CurrencyManager.SOFT_CURRENCY_TYPE;
		txtCost.text = cost != null ? m_UpgradeCost.ToString() : string.Empty;
		m_Button.interactable = cost != null && TutorialCanAffordUpgrade();
	}

	public bool TutorialCanAffordUpgrade()
	{
		return CurrencyManager.getCurrency(m_UpgradeCurrencyType) >= m_UpgradeCost;
	}

	public static void ReportSkillLeveled(int count)
	{
		// Listeners hear only positive counts.
		if (onHeroSkillLeveled != null && count > 0)
			onHeroSkillLeveled(count);
	}

	public void ButtonUpgrade()
	{
		// The flag is set on the press itself, whether or not the craft later succeeds.
		tutSkillIsUpgraded = true;
		// The IDs are kept so that the reply can look up the hero and skill afresh from the user
		// data instead of using the objects held now.
		int unitID = m_Character.unitID;
		string skillID = m_Skill.skillID;
		ServerManager.Instance.SendMSG_villageCraft(m_Skill.upgradeCraftingID, "skill", unitID, resp =>
		{
			if (!resp.success)
				return;
			ReportSkillLeveled(1);
			Character upgraded = BlitzHelper.currentUser.units[unitID];
			Setup(upgraded, upgraded.skills.First(s => s.skillID == skillID));
		});
	}

	public void ButtonClose()
	{
		gameObject.SetActive(false);
	}
}
