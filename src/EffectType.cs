/// <summary>What an effect does; the effect tables name these.</summary>
public enum EffectType
{
	Damage,
	Heal,
	Buff,
	Debuff,
	Shield,
	WyldShield,
	Poison,
	Burning,
	Freeze,
	Tangle,
	Mark,
	Reflect,
	Regenerate,
	Revive,
	Cleanse,
	ChargeUp,
	Corruption,
	Wound,
}

/// <summary>Who a skill may target.</summary>
public enum SkillTargetType
{
	Enemies,
	Allies,
	Any,
}

/// <summary>A character stat a buff, debuff or pet changes.</summary>
public enum StatType
{
	none,
	attackPower,
	crit,
	critDamage,
	defense,
	maxHp,
	skillPower,
	speed,
}
