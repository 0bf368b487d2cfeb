/// <summary>A pet stat; the names feed the pet property keys and TXT_SCRIPTS_PetStatName_ terms.</summary>
public enum PetStatType
{
	None,
	Attack,
	Crit,
	CritDamage,
	Defense,
	Health,
	Skill,
	Speed,
}

/// <summary>A pet's stat slot; the names feed the "pet power fraction" property keys.</summary>
public enum PetStatSlot
{
	Primary,
	Secondary,
	Tertiary,
}
