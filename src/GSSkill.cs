/*
 * GSSkill is a static skill definition row from a GSStaticData table. Its effect lookups are
 * cached lazily, and a static index groups rows by skillID. Skill is a per-character runtime copy
 * made by a JSON round trip. It adds a cooldown, a slot index matched against the character's
 * skill IDs, and a level read from the character's unit keys. It also follows the chain of
 * sequence skills and spawns Effect instances for a caster and target. The table data must be
 * loaded before the index or effect lookups are built, and ClearCache discards the cached results
 * so they are rebuilt.
 */
using System;
using UnityEngine;
using System.Linq;

using System.Collections.Generic;
using Core;

[Serializable()]
public class GSSkill : GSStaticData<GSSkill>, IStaticData
{
	public string skillID;
	public string displayName;
	public string localizedDisplayName;
	public string upgradeDescription;
	public string localizedUpgradeDescription;
	public int awakenLevel;
	public int cooldown;
	public int numTargets;
	public SkillTargetType targetType;
	public bool isPassive;
	public int sameRaceRequired;
	public string effect1;
	public float fraction1;
	public string effect2;
	public float fraction2;
	public string effect3;
	public float fraction3;
	public string casterEffect1;
	public float casterFraction1;
	public string sequenceID;
	public string img;
	
	public string description;
	public string localizedDescription;
	public string controller;
	public bool aiUsable;
	[Newtonsoft.Json.JsonIgnore]
	private List<GSEffect> _staticEffects;
	[Newtonsoft.Json.JsonIgnore]
	private GSEffect _staticCasterEffect;
	[Newtonsoft.Json.JsonIgnore]
	private List<GSEffect> _staticEffectsWithSequences;

	/// <summary>
	/// Several rows can share one skillID, so each key holds a list; null until init() runs.
	/// </summary>
	private static Dictionary<string, List<GSSkill>> bySkillID = null;
	/// <summary>
	/// Rebuilds the index from data; rows with a null skillID are logged and left out.
	/// </summary>
	public static void init()
	{
		bySkillID = new Dictionary<string, List<GSSkill>>(data.Count);
		foreach (GSSkill each in data.Values)
		{
			if (each.skillID == null)
			{
				Debug.LogError("skillID for "+each.id+" is null.  Skipping.");
				continue;
			}
			if (!bySkillID.ContainsKey(each.skillID))
			{
				bySkillID[each.skillID] = new List<GSSkill>();
			}
			bySkillID[each.skillID].Add(each);
		}
	}

	/// <summary>
	/// Builds the index on first use and returns the rows for skillID, or null if there are none.
	/// </summary>
	public static List<GSSkill> BySkillID(string skillID, bool overriden)
	{
		if (bySkillID == null) init();

		if (bySkillID.ContainsKey(skillID))
		{
			return bySkillID[skillID];
		}
		return null;
	}
	
	/// <summary>
	/// Sizes the list by the number of non-null effect IDs, then resolves them in order 1, 2, 3
	/// through GSEffect.ByID.
	/// </summary>
	public void CacheStaticEffects()
	{
		_staticEffects = new List<GSEffect>(
			(effect1 == null ? 0 : 1) +
			(effect2 == null ? 0 : 1) +
			(effect3 == null ? 0 : 1)
		);
		
		if (effect1 != null) _staticEffects.Add(GSStaticData<GSEffect>.ByID(effect1));
		if (effect2 != null) _staticEffects.Add(GSStaticData<GSEffect>.ByID(effect2));
		if (effect3 != null) _staticEffects.Add(GSStaticData<GSEffect>.ByID(effect3));
	}
	
	[Newtonsoft.Json.JsonIgnore]
	public List<GSEffect> staticEffects
	{
		get
		{
			if (_staticEffects == null)
			{
				CacheStaticEffects();
			}
			return _staticEffects;
		}
	}
	
	[Newtonsoft.Json.JsonIgnore]
	public GSEffect staticCasterEffect
	{
		get
		{
			// Resolved once casterEffect1 is non-empty; an empty ID leaves the property null.
			if (_staticCasterEffect == null && !Str.IsEmpty(casterEffect1) )
			{
				_staticCasterEffect = GSStaticData<GSEffect>.ByID(casterEffect1);
			}
			return _staticCasterEffect;
		}
	}
	
	[Newtonsoft.Json.JsonIgnore]
	public virtual GSSkill sequenceStaticSkill
	{
		get
		{
			// Looked up on every read, not cached.
			return sequenceID != null ? ByID(sequenceID) : null;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public bool doesDamage
	{
		get
		{
			// True when a direct effect is of type Damage or any effect in a direct effect's
			// sequence reports doesDamage, checked recursively.
			return staticEffects.Any ( x => x.type == EffectType.Damage || x.staticSequence.Any(y => y.doesDamage ));
		}
	}
	
	[Newtonsoft.Json.JsonIgnore]
	public bool isAOE
	{
		get
		{
			// Any target count other than 1, including 0, counts as area of effect.
			return numTargets != 1;
		}
	}
	
	[Newtonsoft.Json.JsonIgnore]
	public List<GSEffect> staticEffectsWithSequences
	{
		get
		{
			if (_staticEffectsWithSequences == null)
			{
				// Concatenates each direct effect's staticSequence in order into one cached list.
				_staticEffectsWithSequences = staticEffects.Aggregate(new List<GSEffect>(), (list, x) => list.Concat(x.staticSequence).ToList());
			}
			return _staticEffectsWithSequences;
		}
	}

	/// <summary>
	/// Also clears the static skillID index, so the next BySkillID call rebuilds it for all rows.
	/// </summary>
	public override void ClearCache()
	{
		base.ClearCache();
		bySkillID = null;
		_staticEffects = null;
		_staticEffectsWithSequences = null;
	}

	/// <summary>
	/// Fills a localized field only when its source string is non-empty; otherwise the field keeps
	/// its loaded value.
	/// </summary>
	public void PostProcessData()
	{
		if (!Str.IsEmpty(displayName))
		{
			localizedDisplayName = LocUtil.Localize(displayName);
		}
		if (!Str.IsEmpty(upgradeDescription))
		{
			localizedUpgradeDescription = LocUtil.Localize(upgradeDescription);
		}
		if (!Str.IsEmpty(description))
		{
			localizedDescription = LocUtil.Localize(description);
		}
	}
}

/// <summary>
/// Runtime skill owned by a Character, created by FromStaticSkill.
/// </summary>
public class Skill : GSSkill
{
	public bool isChargeUpHit = false;
	public List<Effect> spawnedEffects;
	public List<Effect> spawnedCasterEffects;
	private int _currentCooldown;
	public Character character;
	public bool isLocked = false;
	public bool isCounter;
	
	protected List<Skill> _sequence;
	protected Skill _sequenceSkill;

	private int _level = -1;
	private int levelCacheTotalKeys = -1;
	private int _skillIndex = -1;
	
	public int currentCooldown
	{
		get
		{
			return _currentCooldown;
		}
		set
		{
			_currentCooldown = value;
		}
	}
	
	/// <summary>
	/// Serializing and deserializing copies every JSON-visible field into a new Skill. The
	/// JsonIgnore caches are not copied and get rebuilt lazily on the copy. A null static skill
	/// gives null.
	/// </summary>
	public static Skill FromStaticSkill(GSSkill staticSkill, Character sourceCharacter, int skillIndex = -1)
	{
		if (staticSkill == null) return null;
		
		// We need to deep-copy it.
		string staticJSON = Newtonsoft.Json.JsonConvert.SerializeObject(staticSkill);
		Skill skill = Newtonsoft.Json.JsonConvert.DeserializeObject<Skill>(staticJSON);
		skill.character = sourceCharacter;
		skill._skillIndex = skillIndex;
		
		return skill;
	}

	public int upgradeCraftingID
	{
		get
		{
			// Key ID for the next level while below 60; at level 60 the result is -1.
			return level < 60 ? craftingIDForLevel(level+1) : -1;
		}
	}
	
	/// <summary>
	/// An index outside 0..5, such as the friendship slot 6, is logged and gives 0.
	/// </summary>
	protected int craftingIDForLevel(int skillLevel)
	{
		if (skillIndex < 0 || skillIndex > 5)
		{
			Debug.LogError("Skill: Invalid skill index ("+skillIndex+") when determining crafting id for skill: "+id);
			return 0;
		}
		return unitkeyIDForLevel(skillLevel);
	}

	protected int unitkeyIDForLevel(int skillLevel)
	{
		if (skillIndex < 0 || skillIndex > 5)
		{
			Debug.LogError("Skill: Invalid skill index ("+skillIndex+") when determining unit key id for skill: "+id);
		}
		// Each slot owns 60 consecutive key IDs; slot 2 at level 15 gives 1000 + 120 + 15 = 1135.
		// An out-of-range index is logged but still computed.
		return 1000 + (skillIndex * 60) + (skillLevel);
	}

	public int level	// This is the Skill level and NOT the character level.
	{
		get
		{
			// Check if the cached value should be reset.  It should be reset when a new key gets added.
			if (_level < 0 || levelCacheTotalKeys != character.unitKeys.Count)
			{
				// Recording the key count before the scan lets later reads skip the rescan until
				// the character gains or loses keys.
				levelCacheTotalKeys = character.unitKeys.Count;

				if (skillIndex < 0 || skillIndex > 5)
				{
					Debug.LogError("Skill: Invalid skill index ("+skillIndex+") when looking up level for skill: "+id);
				}

				// Ult skills are always level 60
				if (skillIndex == 5) return 60;

				// Find out which key exists
				// Find out what the skill level is.
				_level = 1;
				// Keeps the highest level whose key the character holds, up to the cap of 60. With
				// no keys found, the level stays 1.
				for (int i = 2; i <= 60; ++i)
				{
					if (character.HasKey(unitkeyIDForLevel(i)))
					{
						_level = i;
					}
				}
			}
			return _level;
		}
	}

	/// <summary>
	/// Matches skillID against the six slots and then the friendship skill. A later match
	/// overwrites an earlier one. The index stays -1 when nothing matches, and it is cached once
	/// non-negative.
	/// </summary>
	public int skillIndex
	{
		get
		{
			if (_skillIndex < 0)
			{
				if (skillID == character.skillID1) _skillIndex = 0;
				if (skillID == character.skillID2) _skillIndex = 1;
				if (skillID == character.skillID3) _skillIndex = 2;
				if (skillID == character.skillID4) _skillIndex = 3;
				if (skillID == character.skillID5) _skillIndex = 4;
				if (skillID == character.skillID6) _skillIndex = 5;
				if (skillID == character.friendshipSkillID) _skillIndex = 6;
			}
			return _skillIndex;
		}
	} 

	public bool isFriendshipSkill
	{
		get
		{
			return skillIndex == 6;
		}
	}
	
	public bool isEnabled
	{
		get
		{
			// A sameRaceRequired of 0 means no requirement; requiring 3 with a count of 2 disables
			// the skill.
			if (sameRaceRequired > 0 && character.battleCharacter.GetSameRaceCount() < sameRaceRequired)
			{
				return false;
			}
			return true;
		}
	}
	
	/// <summary>
	/// Starts with this skill and follows sequenceSkill links until a null. If an id repeats, it
	/// logs an error and stops. The resulting list is cached.
	/// </summary>
	public virtual List<Skill> sequence
	{
		get
		{
			if (_sequence == null)
			{
				_sequence = new List<Skill>() {this};
				
				Skill cur = sequenceSkill;
				while (cur != null)
				{
					if (_sequence.Any( x => x.id == cur.id))
					{
						Debug.LogError("infinite sequence loop detected.  while determining "+id+"'s sequence, found that "+cur.id+" is already part of the sequence.");
						break;
					}
					_sequence.Add(cur);
					cur = cur.sequenceSkill;
				}
			}
			return _sequence;
		}
	}
	
	public virtual Skill sequenceSkill
	{
		get
		{
			if (_sequenceSkill == null && sequenceStaticSkill != null)
			{
				// The linked copy gets this skill's character and slot index, so its level comes
				// from the same key range.
				_sequenceSkill = Skill.FromStaticSkill(sequenceStaticSkill, character, skillIndex);
			}
			return _sequenceSkill;
		}
	}
	
	/// <summary>
	/// With no caster effect, returns whatever list an earlier call stored, or null.
	/// </summary>
	public List<Effect> SpawnCasterEffects(BattleCharacter caster, BattleCharacter target)
	{
		if (staticCasterEffect != null)
		{
			// Keeps the whole sequence of the spawned effect, with casterFraction1 passed in.
			spawnedCasterEffects = new List<Effect>(Effect.FromStaticEffect(staticCasterEffect, this, caster, target, casterFraction1).sequence);
		}
		return spawnedCasterEffects;
	}

	public List<Effect> SpawnEffects(BattleCharacter caster, BattleCharacter target)
	{
		// Replaces spawnedEffects on each call. Effect IDs are resolved afresh through ByID, each
		// with its matching fraction.
		spawnedEffects = new List<Effect>(staticEffects.Count);

		if (effect1 != null)
		{
			//don't add the base effect, seeing as this could kill the skill
			spawnedEffects.AddRange(Effect.FromStaticEffect(GSStaticData<GSEffect>.ByID(effect1), this, caster, target, fraction1).sequence);
		}
		if (effect2 != null)
		{
			//don't add the base effect, seeing as this could kill the skill
			spawnedEffects.AddRange(Effect.FromStaticEffect(GSStaticData<GSEffect>.ByID(effect2), this, caster, target, fraction2).sequence);
		}
		if (effect3 != null)
		{
			//don't add the base effect, seeing as this could kill the skill
			spawnedEffects.AddRange(Effect.FromStaticEffect(GSStaticData<GSEffect>.ByID(effect3), this, caster, target, fraction3).sequence);
		}
		
		return spawnedEffects;
	}

	/// <summary>
	/// Resets level, slot index and spawned effects for recomputation; the sequence caches are
	/// kept.
	/// </summary>
	public override void ClearCache()
	{
		base.ClearCache();
		_level = -1;
		levelCacheTotalKeys = -1;
		_skillIndex = -1;
		spawnedEffects = null;
	}
}
