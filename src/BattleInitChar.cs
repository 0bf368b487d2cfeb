/// <summary>
/// How a unit enters a battle; BattleDB reads the boss flag of each unit into BossType.
/// </summary>
public class BattleInitChar
{
	public enum BossType
	{
		NotBoss = 0,
		Boss = 1
	}

	public Character character;
	public BossType bossType = BossType.NotBoss;
}
