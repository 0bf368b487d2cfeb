using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A character taking part in a battle: its profile (character), side, slot, skills for this battle
/// and the status effects on it. A tap on its object picks it as the target.
/// </summary>
public class BattleCharacter : MonoBehaviour
{
	public Character character;
	public bool isHeroTeam;
	public int teamIndex;
	public List<Skill> activeSkills = new List<Skill>();
	public Skill selectedSkill;
	public BattleChar battleChar;
	public bool tutorialCantCrit;
	public List<Effect> statusEffects = new List<Effect>();

	public bool isDead { get { return character == null || character.hp <= 0; } }

	public void Setup(Character character, bool isHeroTeam, int teamIndex)
	{
		this.character = character;
		this.isHeroTeam = isHeroTeam;
		this.teamIndex = teamIndex;
		character.battleCharacter = this;
		if (battleChar == null) battleChar = GetComponent<BattleChar>() ?? gameObject.AddComponent<BattleChar>();
		activeSkills = new List<Skill>();
		if (character.skills != null)
		{
			foreach (Skill s in character.skills)
			{
				if (s != null && !s.isPassive) activeSkills.Add(s);
			}
		}
	}

	/// <summary>A tap on the character (unless the tutorial holds selection back).</summary>
	void OnMouseUpAsButton()
	{
		BattleManager bm = BattleManager.Instance();
		if (bm != null && !IntroTutorialManager.blockCharacterSelection) bm.charClicked(this);
	}

	/// <summary>How many living allies (self included) share this character's race.</summary>
	public int GetSameRaceCount()
	{
		BattleManager bm = BattleManager.Instance();
		if (bm == null) return 1;
		string race = character.localizedRace;
		return bm.characterManager.GetTeam(isHeroTeam).Count(x => !x.isDead && x.character.localizedRace == race);
	}

	public bool HasStatus(EffectType type) { return statusEffects.Any(e => e.type == type); }

	public void RemoveStatus(EffectType type) { statusEffects.RemoveAll(e => e.type == type); }

	/// <summary>Adds a status; past its type's maxStacks the oldest of that type goes.</summary>
	public void AddStatus(Effect effect)
	{
		if (effect.effectType != null && effect.effectType.maxStacks > 0)
		{
			List<Effect> same = statusEffects.Where(e => e.effectType == effect.effectType).ToList();
			if (same.Count >= effect.effectType.maxStacks) statusEffects.Remove(same[0]);
		}
		statusEffects.Add(effect);
	}

	/// <summary>The start of this character's turn: skill cooldowns count down.</summary>
	public void TickCooldowns()
	{
		foreach (Skill s in activeSkills)
		{
			if (s.currentCooldown > 0) s.currentCooldown = s.currentCooldown - 1;
		}
	}

	/// <summary>The end of this character's turn: durations count down; expired effects go.</summary>
	public void TickStatusEffects()
	{
		foreach (Effect e in statusEffects)
		{
			if (!e.isPermanent) e.duration--;
		}
		statusEffects.RemoveAll(e => !e.isPermanent && e.duration <= 0);
	}
}
