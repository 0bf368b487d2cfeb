using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// One effect of a skill in a battle: who casts it, on whom, how strong. Built from a static "Effect"
/// row (GSEffect) by FromStaticEffect; EffectProcessor applies it.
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

	public float ComputeDamage()
	{
		if (caster == null || applyTo == null) return 0f;
		Character c = caster.character, t = applyTo.character;
		float attack = (float)c.attackDamageBasic;
		float defense = Mathf.Max(0f, (float)t.defenseRating);
		float modifier = c.GetDamageModifier(t);
		// A follow-up in a sequence scales from the previous hit when it has one.
		float baseAmount = previousAmount > 0f ? previousAmount : attack;
		float dmg = baseAmount * fraction * modifier * 100f / (100f + defense);
		breakdown = string.Format("{0} dmg: base {1} x fraction {2} x modifier {3} x def {4} = {5}",
			sourceSkill != null ? sourceSkill.id : "?", baseAmount, fraction, modifier, defense, dmg);
		return Mathf.Max(0f, dmg);
	}

	public float ComputeHeal()
	{
		if (caster == null || applyTo == null) return 0f;
		float heal = (float)applyTo.character.maxHP * fraction;
		breakdown = string.Format("heal: maxHP {0} x fraction {1} = {2}", applyTo.character.maxHP, fraction, heal);
		return Mathf.Max(0f, heal);
	}

	public static Effect FromStaticEffect(GSEffect staticEffect, Skill skill, BattleCharacter caster, BattleCharacter target, float fraction)
	{
		if (staticEffect == null) return null;
		var list = new List<Effect>();
		Effect first = null, prev = null;
		List<GSEffect> statics = staticEffect.staticSequence;
		if (statics == null || statics.Count == 0) statics = new List<GSEffect> { staticEffect };
		foreach (GSEffect gs in statics)
		{
			Effect e = Create(gs, skill, caster, target, fraction);
			if (first == null) first = e;
			if (prev != null) prev.sequenceEffect = e;
			list.Add(e);
			prev = e;
		}
		foreach (Effect e in list) e.sequence = list;
		return first;
	}

	static Effect Create(GSEffect gs, Skill skill, BattleCharacter caster, BattleCharacter target, float fraction)
	{
		Effect e;
		if (gs.type == EffectType.ChargeUp) e = new ChargeUpEffect();
		else if (gs.type == EffectType.Buff || gs.type == EffectType.Debuff) e = new StatChangeEffect();
		else e = new Effect();
		e.staticEffect = gs;
		e.type = gs.type;
		List<GSEffectType> types = GSEffectType.AllByType(gs.type);
		e.effectType = types != null && types.Count > 0 ? types[0] : null;
		e.sourceSkill = skill;
		e.caster = caster;
		// A skill's caster effect lands on the caster; every other effect on the target.
		e.applyTo = skill != null && skill.staticCasterEffect == gs ? caster : target;
		e.fraction = fraction;
		e.chance = Optional(gs, "chance", 1f);
		e.duration = (int)Optional(gs, "duration", 0f);
		e.isPermanent = e.duration < 0 || (skill != null && skill.isPassive);
		e.stacksRequired = Math.Max(1, (int)Optional(gs, "stacksRequired", 1f));
		e.amount = Optional(gs, "amount", fraction);
		e.property = OptionalString(gs, "property");
		if (e is ChargeUpEffect)
		{
			string chargeSkillID = OptionalString(gs, "chargeUpSkillID");
			GSSkill chargeSkill = string.IsNullOrEmpty(chargeSkillID) ? null : GSSkill.ByID(chargeSkillID);
			((ChargeUpEffect)e).chargeUpSkill = chargeSkill != null ? Skill.FromStaticSkill(chargeSkill, skill != null ? skill.character : null) : skill;
		}
		return e;
	}

	// The static effect table's optional columns, read by name so rows without them keep the defaults.
	static float Optional(object row, string name, float fallback)
	{
		object v = Member(row, name);
		if (v == null) return fallback;
		try { return Convert.ToSingle(v); } catch { return fallback; }
	}

	static string OptionalString(object row, string name)
	{
		object v = Member(row, name);
		return v == null ? string.Empty : v.ToString();
	}

	static object Member(object row, string name)
	{
		Type t = row.GetType();
		FieldInfo f = t.GetField(name, BindingFlags.Public | BindingFlags.Instance);
		if (f != null) return f.GetValue(row);
		PropertyInfo p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
		return p != null && p.CanRead && p.GetIndexParameters().Length == 0 ? p.GetValue(row) : null;
	}
}

/// <summary>An effect that casts another skill (chargeUpSkill) when it fires.</summary>
public class ChargeUpEffect : Effect
{
	public Skill chargeUpSkill;
}

/// <summary>A buff or debuff: changes a stat by fraction while it lasts.</summary>
public class StatChangeEffect : Effect
{
	public override void InitializeBuffOrDebuff()
	{
		amount = fraction;
	}
}
