/*
 * Shows one battle character's details: portrait, affinity, name, race, stats, a strong/weak
 * damage indicator, a status bar, and a rebuilt list of skills. It also zooms the main panel and a
 * skill-info popup in and out. Select fills the panel and then zooms it in. ButtonShowMoreInfo
 * with a character remembers the character on display, swaps to the new one, and opens the popup.
 * ButtonHideMoreInfo closes the popup and swaps back to the remembered character. Sprite paths are
 * cached so sprites load again only when a path changes.
 */
using Core;
using Core.Events;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class TeamPanel : MonoBehaviour {
    
    public GameObject mainPanel;
    public SpriteSwapper heroImage;
    public SpriteSwapper affinityIcon;
    public Text nameText;
    public Text description;
    public Image raceIcon;
    public DMStrongWeakIndicators strongWeakIndicators;
    public Text hpText;
    public Text attackText;
    public Text powerText;
    
    public GameObject skillPrefab;
	public GameObject dividerPrefab;
    public Transform skillContainer;
    public GameObject skillInfoPopup;
	public GameObject closeSkillInfoPopup;
	public DMStatusBar m_StatusBar;
	public TooltipButton m_PropertyTooltip;
    
	[NonSerialized]
	public bool isBoss;
	[NonSerialized]
	public BattleCharacter battleCharacter;
	List<TeamPanelSkill> teamPanelSkills;

    enum AnimationState
    {
        Selected,
        MoreInfo,
        Small
    }
    /// <summary>
    /// Set back to Small each time SetupPanel shows a new character.
    /// </summary>
    AnimationState animationState = AnimationState.Small;

    static readonly float ANIMATION_DURATION;
    static readonly float FIRST_FADE_DURATION = 0.25f;
    static readonly float LAST_FADE_DURATION = 0.5f;
    static readonly float SWIPE_DELTA_MINIMUM = 5f;

    string currentHeroImagePath;
    string currentAffinityPath;

	/// <summary>
	/// Character on display before ButtonShowMoreInfo(BattleCharacter) swapped to another one, so
	/// ButtonHideMoreInfo can bring it back.
	/// </summary>
	BattleCharacter rememberedBattleCharacter;
	
	public void ClearPotentialCleanse() {
		m_StatusBar.ClearPotentialCleanse ();
	}
	
	public void DisplayPotentialCleanse(List<Effect> potentiallyRemovedEffects) {
		m_StatusBar.DisplayPotentialCleanse (potentiallyRemovedEffects);
	}
	
    public void Select(BattleCharacter battleCharacter) {
        SetupPanel (battleCharacter);
        ZoopAnimation.StartZoop(mainPanel, true);
    }

    public void Deselect() {
        ZoopAnimation.StartZoop(mainPanel, false);
    }

    public void ButtonShowMoreInfo() {
		// Works as a toggle: if the popup's close blocker is already active, the popup is closed
		// instead. Otherwise any remembered character is cleared, so closing will not swap
		// characters.
		if (closeSkillInfoPopup.activeSelf) {
			ButtonHideMoreInfo ();
		} else {
			rememberedBattleCharacter = null;
			closeSkillInfoPopup.SetActive (true);
			ZoopAnimation.StartZoop (skillInfoPopup, true);
		}
    }
	
	public void ButtonShowMoreInfo(BattleCharacter battleCharacterToSelect) {	
		if (this.battleCharacter != battleCharacterToSelect) {
			rememberedBattleCharacter = this.battleCharacter;
			// The panel zooms out first, and the callback fills it with the new character, zooms
			// it back in, and opens the popup.
			ZoopAnimation.StartZoop (mainPanel, false, delegate() {
				Select(battleCharacterToSelect);
				closeSkillInfoPopup.SetActive (true);
				ZoopAnimation.StartZoop (skillInfoPopup, true);
			}
			);
		} else {
			closeSkillInfoPopup.SetActive (true);
			ZoopAnimation.StartZoop (skillInfoPopup, true);
		}
	}

    public void ButtonHideMoreInfo() {
		// The else pairs with the inner test, so it runs only when the remembered character is
		// already on display. When nothing is remembered, neither branch runs and only the popup
		// is closed.
		if (rememberedBattleCharacter != null)
		if (rememberedBattleCharacter != this.battleCharacter) {
			BattleCharacter characterToSelect = rememberedBattleCharacter;
			// The panel zooms out, then the remembered character is selected again and forgotten
			// inside the callback.
			ZoopAnimation.StartZoop (mainPanel, false, delegate() {
				Select(characterToSelect);
				rememberedBattleCharacter = null;
			}
			);
		} else {
			rememberedBattleCharacter = null;
		}

		closeSkillInfoPopup.SetActive (false);
        ZoopAnimation.StartZoop (skillInfoPopup, false);
    }
	
    public void SetupPanel(BattleCharacter battleCharacter) {
		this.gameObject.SetActive(true);
		
		// Calling again with the character already shown returns after activating the panel, so no
		// displayed value, including hp, is refreshed.
		if (this.battleCharacter == battleCharacter) {
			return;
		}
		
        animationState = AnimationState.Small;
		
		this.battleCharacter = battleCharacter;
		
		if (!Str.Equals(currentHeroImagePath, battleCharacter.character.image)) { //only changes sprites when image filepath changes. This helps cut down on draw calls per frame and improves performance.
			heroImage.SetSprite(battleCharacter.character.image);			
			currentHeroImagePath = battleCharacter.character.image;
		}
        string characterName = string.IsNullOrEmpty (battleCharacter.character.localizedDisplayName) ? string.Empty : battleCharacter.character.localizedDisplayName;
        string characterTitle = string.IsNullOrEmpty (battleCharacter.character.localizedName) ? string.Empty : battleCharacter.character.localizedName;

        // A 6-letter name with a 12-letter title totals 18, so only the title is shown; a total of
        // 15 or less shows both, joined by a space.
        if ((characterName + characterTitle).Length < 16) {
            nameText.text = characterName.ToUpper() + " " + characterTitle.ToUpper();
        } else {
            nameText.text = characterTitle.ToUpper();
        }

        description.text = battleCharacter.character.localizedRace.ToUpper ();
		if (!Str.Equals(currentAffinityPath, battleCharacter.character.affinityImage)) {
			affinityIcon.SetSprite(battleCharacter.character.affinityImage);
			currentAffinityPath = battleCharacter.character.affinityImage;
		}
		
		// The affinity tooltip is keyed by the character's affinity.
		m_PropertyTooltip.m_TooltipID = battleCharacter.character.affinity;

        hpText.text = battleCharacter.character.hp.ToString();
		
		attackText.text = Mathf.RoundToInt(battleCharacter.character.attackDamageSimulation).ToString();


        powerText.text = Mathf.RoundToInt(battleCharacter.character.displayPower).ToString();
		
		BattleCharacter playersTurnBattleCharacter = BattleManager.Instance ().characterTurnManager.activeCharacter;
		// The bonus-damage indicator appears only when a hero is acting and the shown character is
		// on the other team.
		if (playersTurnBattleCharacter.isHeroTeam && battleCharacter != null && !battleCharacter.isHeroTeam) {
			float bonusDamage = playersTurnBattleCharacter.character.GetDamageModifier(battleCharacter.character);
			strongWeakIndicators.ShowBonusDamageEffect(bonusDamage);
		} else {
			strongWeakIndicators.ClearBonusDamageEffects ();
		}

		m_StatusBar.SetBattleCharacter (battleCharacter);

        // Destroy waits until the end of the frame, so childCount and the indices stay stable
        // during this loop.
        for(int i = 0; i < skillContainer.childCount; i++) {
			UnityEngine.Object.Destroy(skillContainer.GetChild(i).gameObject);
		}

		teamPanelSkills = new List<TeamPanelSkill>(battleCharacter.activeSkills.Count);

		foreach (Skill skill in battleCharacter.character.skills) {
            GameObject skillGameObject = UnityEngine.Object.Instantiate(skillPrefab);
            // SetParent keeps world scale by default, so the local scale is set back to one
            // afterwards.
            skillGameObject.transform.SetParent(skillContainer);
            skillGameObject.transform.localScale = Vector3.one;

            TeamPanelSkill teamPanelSkill = skillGameObject.GetComponent<TeamPanelSkill>();
			teamPanelSkill.Setup(skill);
			teamPanelSkills.Add(teamPanelSkill);
		}
	}

    void Awake() {
        // The popup starts hidden.
        skillInfoPopup.SetActive(false);
    }
}
