using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One effect of a skill in a battle: who casts it, on whom, how strong. Built from a static "Effect"
/// row (GSEffect) by FromStaticEffect; EffectProcessor applies it. The skill's fraction sets its
/// strength: damage and damage over time are that share of the caster's attack, heals, regeneration,
/// shields and revives that share of the target's max hp, buffs and debuffs change their stat by it,
/// marks and reflects by it.
/// </summary>
public class Effect
{
	public GSEffect staticEffect;
	public EffectType type;
	public GSEffectType effectType;
	public Skill sourceSkill;
	public BattleCharacter caster;
	public BattleCharacter applyTo;
	public float fraction;
	public float chance = 1f;
	public int duration;
	public bool isPermanent;
	public string property = string.Empty;
	public int stacksRequired = 1;
	public float amount;
	public float previousAmount;
	public Effect sequenceEffect;
	public List<Effect> sequence;
	public string breakdown = string.Empty;
	public bool isCrit;

	public bool doesDamage { get { return type == EffectType.Damage; } }
	public bool isHeal { get { return type == EffectType.Heal; } }
	public bool isBuffOrDebuff { get { return type == EffectType.Buff || type == EffectType.Debuff; } }

	/// <summary>The damage of this effect alone (no crit roll), for previews and AI.</summary>
	public float damagePreviewWithoutSequence { get { return doesDamage ? ComputeDamage() : 0f; } }
	public float healPreview { get { return isHeal ? ComputeHeal() : 0f; } }

	public virtual void InitializeBuffOrDebuff()
	{
		amount = fraction;
	}

	/// <summary>
	/// Attack (or the previous hit of the sequence) times fraction, times the affinity modifier and
	/// the target's marks, lowered by the target's defense (less the caster's penetration).
	/// </summary>
	public float ComputeDamage()
	{
		if (caster == null || applyTo == null) return 0f;
		Character c = caster.character, t = applyTo.character;
		float defense = Mathf.Max(0f, t.defenseRating * (1f - Mathf.Clamp01(c.penetration / 100f)));
		float modifier = c.GetDamageModifier(t);
		float marks = 1f + t.GetEffectsOfType(EffectType.Mark).Sum(m => m.amount);
		// A follow-up in a sequence scales from the previous hit when it has one.
		float baseAmount = previousAmount > 0f ? previousAmount : c.attackDamageBasic;
		float dmg = baseAmount * fraction * modifier * marks * 100f / (100f + defense);
		breakdown = string.Format("{0} dmg: base {1} x fraction {2} x modifier {3} x marks {4} x def {5} = {6}",
			sourceSkill != null ? sourceSkill.id : "?", baseAmount, fraction, modifier, marks, defense, dmg);
		return Mathf.Max(0f, dmg);
	}

	public float ComputeHeal()
	{
		if (caster == null || applyTo == null) return 0f;
		float heal = applyTo.character.maxHP * fraction;
		breakdown = string.Format("heal: maxHP {0} x fraction {1} = {2}", applyTo.character.maxHP, fraction, heal);
		return Mathf.Max(0f, heal);
	}

	/// <summary>The strength a status keeps while it lasts (see the class summary).</summary>
	float StatusAmount()
	{
		switch (type)
		{
			case EffectType.Poison:
			case EffectType.Burning:
			case EffectType.Corruption:
				return caster != null ? caster.character.attackDamageBasic * fraction : 0f;
			case EffectType.Shield:
			case EffectType.WyldShield:
			case EffectType.Regenerate:
				return applyTo != null ? applyTo.character.maxHP * fraction : 0f;
			default:
				return fraction;
		}
	}

	public static Effect FromStaticEffect(GSEffect staticEffect, Skill skill, BattleCharacter caster, BattleCharacter target, float fraction)
	{
		if (staticEffect == null) return null;
		var list = new List<Effect>();
		Effect prev = null;
		foreach (GSEffect gs in staticEffect.staticSequence)
		{
			Effect e = Create(gs, skill, caster, target, fraction);
			if (prev != null) prev.sequenceEffect = e;
			list.Add(e);
			prev = e;
		}
		foreach (Effect e in list) e.sequence = list;
		return list[0];
	}

	static Effect Create(GSEffect gs, Skill skill, BattleCharacter caster, BattleCharacter target, float fraction)
	{
		Effect e;
		if (gs.type == EffectType.ChargeUp) e = new ChargeUpEffect();
		else if (gs.type == EffectType.Buff || gs.type == EffectType.Debuff) e = new StatChangeEffect();
		else e = new Effect();
		e.staticEffect = gs;
		e.type = gs.type;
		e.property = gs.property ?? string.Empty;
		// The effect type row of this type; for a buff or debuff the one for the stat it names.
		List<GSEffectType> types = GSEffectType.AllByType(gs.type) ?? new List<GSEffectType>();
		e.effectType = types.FirstOrDefault(t => t.statAffected.ToString() == e.property) ?? types.FirstOrDefault();
		e.sourceSkill = skill;
		e.caster = caster;
		// A skill's caster effect lands on the caster; every other effect on the target.
		e.applyTo = skill != null && skill.staticCasterEffect == gs ? caster : target;
		e.fraction = fraction;
		e.chance = gs.chance;
		e.duration = gs.duration;
		e.isPermanent = e.duration < 0 || (skill != null && skill.isPassive);
		e.stacksRequired = Math.Max(1, gs.stacksRequired);
		e.amount = e.StatusAmount();
		if (e.isBuffOrDebuff) e.InitializeBuffOrDebuff();
		if (e is ChargeUpEffect)
		{
			GSSkill charged = string.IsNullOrEmpty(gs.chargeUpSkillID) ? null : GSSkill.ByID(gs.chargeUpSkillID);
			((ChargeUpEffect)e).chargeUpSkill = charged != null ? Skill.FromStaticSkill(charged, skill != null ? skill.character : null) : skill;
		}
		return e;
	}
}

/// <summary>
/// Charges a stronger skill: the caster spends its next turn casting chargeUpSkill on the target.
/// </summary>
public class ChargeUpEffect : Effect
{
	public Skill chargeUpSkill;
}

/// <summary>A buff or debuff: changes its effect type's stat by fraction (a debuff lowers it) while it lasts.</summary>
public class StatChangeEffect : Effect
{
	public override void InitializeBuffOrDebuff()
	{
		amount = type == EffectType.Debuff ? -Mathf.Abs(fraction) : Mathf.Abs(fraction);
	}
}
