using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Picks and builds the friendship combo a friendly hero may add to an attack.
/// </summary>
public class SpecialMoveStarter
{
	/// <summary>
	/// Forced proc chance for the tutorial; negative means no forced value
	/// </summary>
	public static float tutorialFriendComboForceVal = float.MinValue;

	/// <summary>
	/// Get the friendship combo that could be triggered by a particular battle attack action
	/// </summary>
	/// <param name="attacker">attacker</param>
	/// <param name="target">victim</param>
	/// <param name="ac">action controller</param>
	/// <returns>the friendship combo that can be triggered by the action</returns>
	public static ACOverride GetFriendshipCombo(BattleCharacter attacker, BattleCharacter target, ActionController ac)
	{
		// Actions with no hit trigger can never start a combo.
		if (ac.actionSetup.getHitTrigger == getHitTriggerType.none)
		{
			return null;
		}
		BattleManager battleMgr = UnityEngine.Object.FindObjectOfType<BattleManager>();
		if (battleMgr == null)
		{
			return null;
		}
		BattleCharacter friend = GetFriendForCombo(attacker, target);
		if (friend == null)
		{
			return null;
		}
		Skill friendshipSkill = friend.character.friendshipSkill;
		
		if (friendshipSkill != null)
		{
			// Loads the combo controller prefab by the skill's controller name; a missing asset
			// yields no combo.
			GameObject controllerRef = Singleton<ABM>.Instance.loadAsset<GameObject>(friendshipSkill.controller);
			if (controllerRef == null)
			{
				return null;
			}

			GameObject newController = GameObject.Instantiate(controllerRef);
			AdditionalAttackOverride AAO = newController.GetComponent<AdditionalAttackOverride>();
			if (AAO == null)
			{
				Debug.LogError("SpecialMoveStarter.GetFriendshipCombo: " + friendshipSkill.controller + " is not a valid combo controller.");
				return null;
			}
			AAO.character = friend.gameObject;
			AAO.setAC(ac);
			AAO.processor = new EffectProcessor(friendshipSkill.SpawnEffects(friend, target));
			// Caster effects get a processor only when SpawnCasterEffects returns a non-null list.
			if (friendshipSkill.SpawnCasterEffects(friend, target) != null)
			{
				AAO.casterProcessor = new EffectProcessor(new List<Effect>(friendshipSkill.spawnedCasterEffects));
			}
			return AAO;
		}
		
		return null;
	}

	public class AvailableCombo
	{
		public float m_ProcChance;
		public BattleCharacter m_Character;
	}

	/// <summary>
	/// Get the friend chance to trigger a friendship combo
	/// Friendship will not trigger if its the same hero that triggers it 
	/// </summary>
	/// <param name="triggeringCharacter">The character that is triggering the move</param>
	/// <param name="comboCharacter">The character that has the potential to trigger a friendship combo</param>
	/// <returns>The chance the combo from comboCharacter triggers will triggeringCharacter triggers</returns>
	private static float GetFriendshipChance(BattleCharacter triggeringCharacter, BattleCharacter comboCharacter)
	{
		// Battle tests use a fixed 5% chance, skipping the user friendship data.
		if (BattleInitData.isBattleTest)
		{
			return 0.05f;
		}
		
		int friendshipLevel = BlitzHelper.currentUser.GetFriendshipLevel(triggeringCharacter.character.classID, comboCharacter.character.classID);
		float chance = DB.FriendshipDB.GetComboChance(friendshipLevel);
		
		// The dev cheat forces every combo to fire.
		return DevCheats.devFriendlyHeroes ? 1.0f : chance;
	}

	/// <summary>
	/// Gets the friend that could potentially trigger a friendship combo, null if no friend found
	/// </summary>
	/// <param name="attacker">Attacker.</param>
	/// <param name="target">Target.</param>
	private static BattleCharacter GetFriendForCombo(BattleCharacter attacker, BattleCharacter target)
	{
		BattleManager battleMgr = UnityEngine.Object.FindObjectOfType<BattleManager>();
		if (battleMgr == null)
		{
			return null;
		}

		// Only attacks on the other team qualify.
		if (attacker.isHeroTeam == target.isHeroTeam)
		{
			return null;
		}

		List<AvailableCombo> availableFriendCombos = new List<AvailableCombo>();
			
		Dictionary<int, BattleCharacter> heroesInTeam = battleMgr.characterManager.heroes;

		foreach (BattleCharacter ally in heroesInTeam.Values)
		{
			// The attacker and the target can never be the combo partner.
			if (ally.GetInstanceID() == attacker.GetInstanceID() || ally.GetInstanceID() == target.GetInstanceID())
			{
				continue;
			}

			if (ally.character.friendshipSkill == null || ally.character.IsRenderedInactive() || ally.character.isDead)
			{
				continue;
			}

			Skill friendshipSkill = ally.character.friendshipSkill;
			// Enemy-targeting skills count only when a hero attacks; Any-targeting skills count
			// for either side.
			if ((attacker.isHeroTeam && friendshipSkill.targetType == SkillTargetType.Enemies) ||
			    (friendshipSkill.targetType == SkillTargetType.Any))
			{
				if (friendshipSkill.staticEffects.Exists(x => x.isHeal))
				{
					Debug.LogError("SpecialMoveStarter.GetFriendForCombo: Skill " + friendshipSkill.id + " heals and will be cast on an enemy. This seems weird?");
				}
				float chance = GetFriendshipChance(attacker, ally);
				
				// Chances at or below epsilon never enter the pool.
				if (chance > Core.Util.EPSILON)
				{
					AvailableCombo combo = new AvailableCombo();
					combo.m_ProcChance = chance;
					combo.m_Character = ally;
					// A non-negative tutorial value replaces the computed chance; the default
					// float.MinValue leaves it alone.
					if (tutorialFriendComboForceVal >= 0)
					{
						//crazy-bypass
						combo.m_ProcChance = tutorialFriendComboForceVal;
					}
					availableFriendCombos.Add(combo);
				}
			}
	}

		if (availableFriendCombos.Count > 0)
		{
			// One candidate is chosen uniformly, then rolled once; a failed roll gives no combo
			// even if others could fire.
			int index = UnityEngine.Random.Range(0, availableFriendCombos.Count);
			if (UnityEngine.Random.Range(0.0f, 1.0f) < availableFriendCombos[index].m_ProcChance)
			{
				return availableFriendCombos[index].m_Character;
			}
		}
		return null;
	}
}
