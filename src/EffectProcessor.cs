using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Applies a skill's spawned effects at hit time, and the status effects at the start of a turn.
/// Damage may crit, is absorbed by shields up to their amount and partly reflected; heals (and
/// regeneration) do nothing while wounded; revive raises a fallen ally; cleanse removes cleansable
/// detrimental statuses; every other effect stays on its target as a status for its duration:
/// poison and burning deal, regeneration heals their amount each turn, freeze and tangle skip the
/// turn, buffs and debuffs change their stat, marks raise the damage taken, corruption stacks until
/// stacksRequired and then deals its amount, a charge-up makes the caster cast its charged skill on
/// its next turn. Each processor applies its effects once.
/// </summary>
public class EffectProcessor
{
	public List<Effect> effects;
	public bool processed { get; private set; }
	public float totalDamage { get; private set; }
	public float totalHeal { get; private set; }

	public EffectProcessor(List<Effect> effects)
	{
		this.effects = effects ?? new List<Effect>();
	}

	public void Process()
	{
		if (processed) return;
		processed = true;
		foreach (Effect e in effects)
		{
			if (e == null || e.applyTo == null) continue;
			float amount = Apply(e);
			totalDamage += e.doesDamage ? amount : 0f;
			totalHeal += e.isHeal ? amount : 0f;
			// A follow-up in the sequence scales from this hit.
			if (e.sequenceEffect != null && amount > 0f) e.sequenceEffect.previousAmount = amount;
		}
	}

	/// <summary>Applies one effect and returns the amount of hp it changed.</summary>
	public static float Apply(Effect e)
	{
		BattleCharacter target = e.applyTo;
		Character c = target.character;
		if (e.chance < 1f && Random.Range(0f, 1f) > e.chance) return 0f;
		bool dead = c.hp <= 0;
		switch (e.type)
		{
			case EffectType.Damage:
			{
				if (dead) return 0f;
				float dmg = e.ComputeDamage();
				Character attacker = e.caster.character;
				if (!e.caster.tutorialCantCrit && Random.value < attacker.Crit)
				{
					e.isCrit = true;
					dmg *= attacker.CritDamage;
				}
				e.amount = Damage(target, dmg, e.caster);
				return e.amount;
			}
			case EffectType.Heal:
				if (dead) return 0f;
				e.amount = Heal(target, e.ComputeHeal());
				return e.amount;
			case EffectType.Revive:
				if (!dead) return 0f;
				c.hp = Mathf.Max(1f, Mathf.Round(c.maxHP * e.fraction));
				target.statusEffects.Clear();
				return c.hp;
			case EffectType.Cleanse:
				target.statusEffects.RemoveAll(s => s.effectType != null && s.effectType.isDetrimental && s.effectType.isCleansable);
				return 0f;
			case EffectType.ChargeUp:
				if (e.caster.isDead) return 0f;
				e.isPermanent = true;	// until the caster's next turn releases it
				e.caster.AddStatus(e);
				return 0f;
			case EffectType.Corruption:
			{
				if (dead) return 0f;
				target.AddStatus(e);
				if (target.statusEffects.Count(s => s.type == EffectType.Corruption) < e.stacksRequired) return 0f;
				target.RemoveStatus(EffectType.Corruption);
				return Damage(target, e.amount, e.caster);
			}
			default:
				if (dead) return 0f;
				target.AddStatus(e);
				return 0f;
		}
	}

	/// <summary>
	/// Deals damage: shields absorb what they can (a spent shield goes), the rest is lost from hp; a
	/// reflect sends its share of the hp lost back to the attacker. Returns the hp lost.
	/// </summary>
	public static float Damage(BattleCharacter target, float damage, BattleCharacter attacker)
	{
		Character c = target.character;
		float left = Mathf.Round(Mathf.Max(0f, damage));
		foreach (Effect shield in target.statusEffects.Where(s => s.type == EffectType.Shield || s.type == EffectType.WyldShield).ToList())
		{
			float absorbed = Mathf.Min(left, shield.amount);
			shield.amount -= absorbed;
			left -= absorbed;
			if (shield.amount <= 0f) target.statusEffects.Remove(shield);
		}
		float lost = Mathf.Min(left, c.hp);
		c.hp -= lost;
		if (attacker != null && attacker != target && !attacker.isDead)
		{
			float reflected = Mathf.Round(lost * target.statusEffects.Where(r => r.type == EffectType.Reflect).Sum(r => r.amount));
			if (reflected > 0f) attacker.character.hp = Mathf.Max(0f, attacker.character.hp - reflected);
		}
		return lost;
	}

	/// <summary>Heals up to max hp unless wounded; returns the hp gained.</summary>
	public static float Heal(BattleCharacter target, float heal)
	{
		Character c = target.character;
		if (target.HasStatus(EffectType.Wound)) return 0f;
		float gained = Mathf.Min(Mathf.Round(Mathf.Max(0f, heal)), c.maxHP - c.hp);
		c.hp += gained;
		return gained;
	}

	/// <summary>The start of a character's turn: poison and burning deal, regeneration heals their amount.</summary>
	public static void StartTurn(BattleCharacter actor)
	{
		foreach (Effect s in actor.statusEffects.ToList())
		{
			if (actor.isDead) return;
			if (s.type == EffectType.Poison || s.type == EffectType.Burning) Damage(actor, s.amount, null);
			else if (s.type == EffectType.Regenerate) Heal(actor, s.amount);
		}
	}

	/// <summary>Frozen or tangled characters lose their turn.</summary>
	public static bool SkipsTurn(BattleCharacter actor)
	{
		return actor.HasStatus(EffectType.Freeze) || actor.HasStatus(EffectType.Tangle);
	}
}
