/*
 * Shows one skill of a character in a skill list, with its level, its lock state and the cost of
 * the next awakening. Setup stores the character and skill, then FindAwakenedSkill counts unlocked
 * levels and picks the next one, FindRequiredSkill finds the skill at the previous awakening
 * level, and the SetSkill and SetUpgradeAvailable methods set the visuals. SetupAwakenRequirements
 * reads the recipe for the character's next awakening into a coin cost and a gem item and
 * quantity. The CanAfford checks compare those with the current user's resources. The protected
 * fields carry this state from step to step, so the call order inside Setup matters.
 */
using System;
using System.Collections.Generic;
using Core;
using DB;
using UnityEngine;
using UnityEngine.UI;

public class listItem_Skill : MonoBehaviour 
{
	
	/// <summary>
	/// Put on the skill icon while the skill is locked, and replaced by null once it is unlocked.
	/// </summary>
	public Material m_DesaturateMaterial;
	public Material m_OverlayMaterial;
	
	public Button m_Button;
	
	public Text m_NameText;
	public Text m_LevelLabel;
	public Text m_LevelText;
	public Text m_GemProgressText;
	
	public Image m_GemProgressMask;
	public Image m_GemProgressBar;
	public Image m_LockIcon;
	public Image m_ButtonImage;

	public SpriteSwapper m_GemIcon;
	public SpriteSwapper m_SkillIcon;

	public GameObject m_GemProgress;
	public GameObject m_UpgradeIcon;
	public GameObject m_UnlockLabel;
	public GameObject m_UpgradeLabel;
	public GameObject m_UpArrow;
	public GameObject m_UnlockIcon;
	
	
	/// <summary>
	/// NonSerialized keeps Unity from serializing these runtime references.
	/// </summary>
	[NonSerialized]
	public Skill m_Skill;
	
	[NonSerialized]
	public Character m_Character;
	
	/// <summary>
	/// Lowest level of this skill that is still above the character's awakening level, or the skill
	/// itself while locked. Null means every level is reached.
	/// </summary>
	protected Skill m_AwakenedSkill;
	
	/// <summary>
	/// Skill level found at one awakening level below m_AwakenedSkill. It is null when none exists.
	/// </summary>
	protected Skill m_RequiredSkill;
	
	protected int m_CoinQuantityRequirement;
	
	protected int m_GemQuantityRequirement;
	
	protected Item m_GemItemRequirement;
	
	protected bool m_SkillMaxed;
	
	protected bool m_SkillUnlocked;
	
	protected bool m_IsAvailable;
	
	/// <summary>
	/// -1 until Setup runs. After that it holds the number of this skill's levels at or below the
	/// character's awakening level.
	/// </summary>
	protected int m_SkillLevel = - 1;
	
	/// <summary>
	/// Total number of levels listed for this skill in the character's rawSkills.
	/// </summary>
	protected int m_SkillLevelCount = - 1;
	
	protected int m_RequiredSkillLevel = - 1;
	
	protected int m_RequiredSkillLevelCount = - 1;
	
	/// <summary>
	/// Crafting ID of the next awakening. It is used for the requirement lookup and in error logs.
	/// </summary>
	protected int m_AwakenedSkillCraftingID = - 1;
	
	public bool IsAvailable
	{
		get
		{
			return m_IsAvailable;
		}
	}
	
	/// <summary>
	/// Exposes the protected combined coin and gem check.
	/// </summary>
	public bool TutorialCanAffordUpgrade()
	{
		return CanAffordUpgrade();
	}
	
	/// <summary>
	/// A null skill hides the row and stops. The unlock state feeds FindAwakenedSkill, whose result
	/// decides the maxed flag and feeds FindRequiredSkill and the requirement setup, all before the
	/// visuals are set.
	/// </summary>
	public void Setup(Character character, Skill skill)
	{
		m_Character = character;
		m_Skill = skill;
		if (m_Skill == null)
		{
			gameObject.SetActive(false);
			return;
		}
		gameObject.SetActive(true);
		// Unlocked once the character's awakening level reaches the skill's own awaken level, e.g.
		// 3 >= 2.
		m_SkillUnlocked = m_Character.awakenedLevel >= m_Skill.awakenLevel;
		FindAwakenedSkill();
		m_SkillMaxed = m_AwakenedSkill == null;
		FindRequiredSkill();
		m_NameText.text = m_Skill.localizedDisplayName.ToUpper();
		m_LevelText.text = string.Format("{0}/{1}", m_SkillLevel, m_SkillLevelCount);
		m_SkillIcon.SetSprite(ResourcePaths.PATH_SKILL_ICONS + m_Skill.img, false);
		m_GemIcon.myImg.material = null;
		SetSkillMaxed(m_SkillMaxed);
		SetSkillUnlocked(m_SkillUnlocked);
		// An upgrade is offered only when the next level unlocks at exactly the next awakening
		// level, e.g. character at 2 and next level at 3. The maxed check comes first, so
		// m_AwakenedSkill is never read when null.
		SetUpgradeAvailable(!m_SkillMaxed && m_AwakenedSkill.awakenLevel == m_Character.awakenedLevel + 1);
	}
	
	/// <summary>
	/// Reads the user's count of the gem item, treating a missing entry as 0. For example, 15 owned
	/// of 30 required shows 15/30 with a mask fill of 0.5. Without a gem requirement it only logs
	/// the craft and skill IDs.
	/// </summary>
	protected void UpdateGemProgress()
	{
		if (m_GemItemRequirement != null)
		{
			m_GemProgress.SetActive(true);
			Color aColor = ColorConstants.GetAffinityColorForGems((ClassDB.Affinity)m_GemItemRequirement.property);
			int num = (!BlitzHelper.currentUser.items.ContainsKey(m_GemItemRequirement.ID)) ? 0 : BlitzHelper.currentUser.items[m_GemItemRequirement.ID];
			m_GemProgressText.text = string.Format("{0}/{1}", num, m_GemQuantityRequirement);
			m_GemProgressMask.fillAmount = (float)num / m_GemQuantityRequirement;
			m_GemIcon.SetSprite(m_GemItemRequirement.img, false);
			UITintable.SetBaseColor(m_GemIcon.myImg, Color.white);
		}
		else
		{
			Debug.LogError(string.Format("listItem_Skill.SetupAwakenRequirements: Craft with ID {0} has no item requirement.\nCurrent Skill ID {1}\nCurrent Level{2}\nNext Skill ID {3}", new object[]
			{
				m_AwakenedSkillCraftingID,
				m_Skill.id,
				m_SkillLevel,
				m_AwakenedSkill.id
			}));
		}
	}
	
	protected virtual void SetSkillUnlocked(bool unlocked)
	{
		if (unlocked)
		{
			m_SkillIcon.myImg.material = null;
			if (m_LockIcon != null)
			{
				m_LockIcon.gameObject.SetActive(false);
			}
		}
		else
		{
			m_SkillIcon.myImg.material = m_DesaturateMaterial;
		}
	}
	
	/// <summary>
	/// Picks one of three layouts. When all levels are owned, the plain level count is shown. When
	/// an upgrade is available and needs a gem, the tinted bar is shown, plus an upgrade or unlock
	/// label if the gems are owned. Otherwise the row shows the level, or a locked label at level
	/// 0.
	/// </summary>
	protected virtual void SetUpgradeAvailable(bool available)
	{
		m_IsAvailable = available;
		m_GemProgress.SetActive(m_IsAvailable);
		m_UnlockIcon.SetActive(false);
		if (m_SkillLevel == m_SkillLevelCount)
		{
			m_UpgradeLabel.SetActive(false);
			m_UnlockLabel.SetActive(false);
			m_UpArrow.SetActive(false);
			m_GemProgressBar.gameObject.SetActive(false);
			LocUtil.AssignText(m_LevelText, string.Format("{0}/{1}", m_SkillLevel, m_SkillLevelCount));
			LocUtil.AssignText(m_LevelLabel, I2.Loc.ScriptLocalization.TXT_UI_Generic_Level);
		}
		else if (m_GemItemRequirement != null && m_IsAvailable)
		{
			m_GemProgressBar.gameObject.SetActive(true);
			m_UnlockLabel.SetActive(false);
			LocUtil.AssignText(m_LevelText, string.Format("{0}/{1}", m_SkillLevel, m_SkillLevelCount));
			LocUtil.AssignText(m_LevelLabel, I2.Loc.ScriptLocalization.TXT_UI_Generic_Level);
			Color aColor = ColorConstants.GetAffinityColorForGems((ClassDB.Affinity)m_GemItemRequirement.property);
			UITintable.SetBaseColor(m_GemProgressBar, aColor);

			if (CanAffordGems())
			{
				// Level 0 means no level is unlocked yet, so the label reads Unlock with the
				// unlock icon instead of the upgrade arrow.
				if (m_SkillLevel > 0)
				{
					m_UpgradeLabel.SetActive(true);

					m_UpArrow.SetActive(true);
				}
				else
				{
					m_UnlockIcon.SetActive(true);
					m_UpArrow.SetActive(false);
					m_UpgradeLabel.SetActive(true);
					LocUtil.AssignText(m_LevelLabel, I2.Loc.ScriptLocalization.TXT_SCRIPTS_Rewards_Unlock);
					LocUtil.AssignText(m_LevelText, Str.EMPTY);
				}
			}
			else
			{
				m_UpgradeLabel.SetActive(false);
				m_UpArrow.SetActive(false);
			}
		}
		else
		{
			if (m_SkillLevel > 0)
			{
				LocUtil.AssignText(m_LevelText, string.Format("{0}/{1}", m_SkillLevel, m_SkillLevelCount));
				LocUtil.AssignText(m_LevelLabel, I2.Loc.ScriptLocalization.TXT_UI_Generic_Level);
				m_UpgradeLabel.SetActive(false);
				m_UnlockLabel.SetActive(false);
			}
			else
			{
				LocUtil.AssignText(m_LevelLabel, I2.Loc.ScriptLocalization.TXT_SCRIPTS_HeroCollection_SkillLocked);
				LocUtil.AssignText(m_LevelText, Str.EMPTY);
				m_UpgradeLabel.SetActive(true);
				m_UnlockLabel.SetActive(true);
			}
			m_UpArrow.SetActive(false);
		}
	}
	
	/// <summary>
	/// Checks coins only and passes false for the popup flag.
	/// </summary>
	protected bool CanAffordCoins()
	{
		return BlitzHelper.currentUser.UserHasResources(LocalUser.UserResoureType.coins, m_CoinQuantityRequirement, false);
	}
	
	/// <summary>
	/// False when there is no gem requirement or the user has none of the item. Otherwise it
	/// compares the owned count with the required quantity.
	/// </summary>
	protected bool CanAffordGems()
	{
		return m_GemItemRequirement != null && (BlitzHelper.currentUser.items.ContainsKey(m_GemItemRequirement.ID) && BlitzHelper.currentUser.items[m_GemItemRequirement.ID] >= m_GemQuantityRequirement);
	}
	
	protected bool CanAffordUpgrade()
	{
		return CanAffordCoins() && CanAffordGems();
	}
	
	/// <summary>
	/// Walks every level of this skill. Levels at or below the character's awakening level add to
	/// m_SkillLevel, and among the rest the lowest awaken level becomes m_AwakenedSkill. For
	/// example, levels at awaken 0, 2 and 4 with the character at 2 give level 2 of 3, with the
	/// awaken-4 level as the next step. A locked skill keeps level 0 and is its own next step.
	/// </summary>
	private void FindAwakenedSkill()
	{
		m_AwakenedSkill = null;
		m_SkillLevel = 0;
		m_SkillLevelCount = m_Character.rawSkills[m_Skill.skillID].Count;
		if (!m_SkillUnlocked)
		{
			m_AwakenedSkill = m_Skill;
			return;
		}
		for (int i = 0; i < m_SkillLevelCount; i++)
		{
			if (m_Character.rawSkills[m_Skill.skillID][i].awakenLevel > m_Character.awakenedLevel)
			{
				if (m_AwakenedSkill == null || m_Character.rawSkills[m_Skill.skillID][i].awakenLevel < m_AwakenedSkill.awakenLevel)
				{
					m_AwakenedSkill = Skill.FromStaticSkill(m_Character.rawSkills[m_Skill.skillID][i], m_Character, -1);
				}
			}
			else
			{
				m_SkillLevel++;
			}
		}
	}
	
	/// <summary>
	/// Searches the character's skill lists for a level whose awaken level is one below the next
	/// step, stopping at the first list that has one. For that list, m_RequiredSkillLevel counts
	/// its levels at or below that awaken level and m_RequiredSkillLevelCount its total. Returns at
	/// once when maxed, and logs when no match is found.
	/// </summary>
	private void FindRequiredSkill()
	{
		m_RequiredSkill = null;
		m_RequiredSkillLevel = -1;
		m_RequiredSkillLevelCount = -1;
		if (m_AwakenedSkill == null)
		{
			return;
		}
		foreach (List<GSSkill> current in m_Character.rawSkills.Values)
		{
			m_RequiredSkillLevelCount = current.Count;
			m_RequiredSkillLevel = m_RequiredSkillLevelCount;
			for (int i = 0; i < m_RequiredSkillLevelCount; i++)
			{
				if (current[i].awakenLevel > m_AwakenedSkill.awakenLevel - 1)
				{
					m_RequiredSkillLevel--;
				}
				if (current[i].awakenLevel == m_AwakenedSkill.awakenLevel - 1)
				{
					m_RequiredSkill = Skill.FromStaticSkill(current[i], m_Character, -1);
				}
			}
			if (m_RequiredSkill != null)
			{
				break;
			}
		}
		if (m_RequiredSkill == null)
		{
			Debug.LogError("listItem_Skill.FindRequiredSkill: Cannot find a skill at awakening level " + (m_AwakenedSkill.awakenLevel - 1) + " on character " + m_Character.id + ".");
		}
	}
	
	/// <summary>
	/// Maxed rows hide the gem progress. Otherwise the awakening requirements are loaded first,
	/// because the progress display depends on them.
	/// </summary>
	private void SetSkillMaxed(bool maxed)
	{
		if (maxed)
		{
			m_GemProgress.SetActive(false);
		}
		else
		{
			SetupAwakenRequirements();
			UpdateGemProgress();
		}
	}
	
	/// <summary>
	/// Soft-currency requirements add up into the coin cost, and an item requirement sets the gem
	/// item and quantity, a later item replacing an earlier one. Other requirement types are
	/// logged. Unlike the coin cost, the gem fields are not cleared first.
	/// </summary>
	private void SetupAwakenRequirements()
	{
		m_AwakenedSkillCraftingID = AwakenDB.GetAwakeningCraftingID(m_Character.classID, m_Character.awakenedLevel + 1);
		m_CoinQuantityRequirement = 0;
		foreach (CraftingDB.cRequirement current in CraftingDB.GetCraftingRequirement(m_AwakenedSkillCraftingID))
		{
			if (current.craftingReqType == CraftingDB.CURRENCY_CRAFTING_REQUIREMENT_TYPE)
			{
				if (current.reqKey == CurrencyManager.SOFT_CURRENCY_TYPE)
				{
					m_CoinQuantityRequirement += current.reqVal;
				}
				else
				{
					Debug.LogError(string.Format("listItem_Skill.Setup: Craft with ID {0} has a currency requirement with the unexpected reqKey {1}.", m_AwakenedSkillCraftingID, current.reqKey));
				}
			}
			else if (current.craftingReqType == CraftingDB.ITEM_CRAFTING_REQUIREMENT_TYPE)
			{
				Item item = ItemDB.GetItem(current.reqKey);
				if (item == null)
				{
					Debug.LogError(string.Format("listItem_Skill.Setup: Craft with ID {0} has an item requirement with the invalid reqKey {1}.", m_AwakenedSkillCraftingID, current.reqKey));
				}
				else
				{
					m_GemQuantityRequirement = current.reqVal;
					m_GemItemRequirement = item;
				}
			}
			else
			{
				Debug.LogError(string.Format("listItem_Skill.Setup: Craft with ID {0} has a requirement with the unexpected type {1}.", m_AwakenedSkillCraftingID, current.craftingReqType));
			}
		}
	}
}
