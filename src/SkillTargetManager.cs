using System.Collections.Generic;
using System.Linq;

/// <summary>Which characters a skill may target.</summary>
public static class SkillTargetManager
{
	public class SkillTarget
	{
		public BattleCharacter character;

		public SkillTarget(BattleCharacter character) { this.character = character; }

		public static List<BattleCharacter> ToCharacterList(IEnumerable<SkillTarget> targets)
		{
			return targets.Select(t => t.character).ToList();
		}
	}

	/// <summary>Enemies-targeting skills pick living opponents; Allies the caster's living side
	/// (or dead ones for a revive); Any picks every living character.</summary>
	public static List<SkillTarget> GetAllPossibleTargets(BattleCharacter caster, Skill skill)
	{
		var result = new List<SkillTarget>();
		BattleManager bm = BattleManager.Instance();
		if (bm == null || caster == null || skill == null) return result;
		bool revive = skill.staticEffects.Any(e => e != null && e.type == EffectType.Revive);
		IEnumerable<BattleCharacter> pool;
		switch (skill.targetType)
		{
			case SkillTargetType.Allies:
				pool = bm.characterManager.GetTeam(caster.isHeroTeam).Where(x => revive ? x.isDead : !x.isDead);
				break;
			case SkillTargetType.Enemies:
				pool = bm.characterManager.GetTeam(!caster.isHeroTeam).Where(x => !x.isDead);
				break;
			default:
				pool = bm.characterManager.GetAll().Where(x => !x.isDead);
				break;
		}
		foreach (BattleCharacter bc in pool) result.Add(new SkillTarget(bc));
		return result;
	}
}
