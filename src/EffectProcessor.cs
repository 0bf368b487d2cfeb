using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Applies a skill's spawned effects at hit time: damage (with crit), heal, revive, cleanse, and
/// status effects kept on the target's BattleCharacter. Each effect is applied once.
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
				float crit = (float)e.caster.character.Crit;
				if (crit > 1f) crit /= 100f;
				if (!e.caster.tutorialCantCrit && Random.Range(0f, 1f) < crit)
				{
					e.isCrit = true;
					float critDamage = (float)e.caster.character.CritDamage;
					dmg *= critDamage > 1f ? (critDamage > 10f ? critDamage / 100f : critDamage) : 1.5f;
				}
				int hpLoss = Mathf.RoundToInt(dmg);
				if (target.HasStatus(EffectType.Shield))
				{
					target.RemoveStatus(EffectType.Shield);
					hpLoss = 0;
				}
				c.hp = c.hp - hpLoss;
				if (c.hp < 0) c.hp = 0;
				e.amount = hpLoss;
				return hpLoss;
			}
			case EffectType.Heal:
			{
				if (dead || target.HasStatus(EffectType.Wound)) return 0f;
				int heal = Mathf.RoundToInt(e.ComputeHeal());
				c.hp = c.hp + heal;
				if (c.hp > c.maxHP) c.hp = Mathf.RoundToInt((float)c.maxHP);
				e.amount = heal;
				return heal;
			}
			case EffectType.Revive:
			{
				if (!dead) return 0f;
				int hp = Mathf.Max(1, Mathf.RoundToInt((float)c.maxHP * (e.fraction > 0f ? e.fraction : 0.5f)));
				c.hp = hp;
				return hp;
			}
			case EffectType.Cleanse:
				target.statusEffects.RemoveAll(s => s.effectType != null && !s.effectType.isBeneficial && s.effectType.isCleansable);
				return 0f;
			case EffectType.ChargeUp:
				return 0f;
			default:
				if (dead) return 0f;
				target.AddStatus(e);
				return 0f;
		}
	}
}
