/*
 * Represents an owned pet instance built from a GSPet definition, adding its ids, level and up to
 * three stat slots. Upgrade cost and sell price come from rarity-specific curves in GSProperties
 * and are cached per level. equippedTo looks for the owning unit among the user's units and then
 * among battle enemies. passiveSkill builds a Skill for that unit and caches it per unitID. The
 * nested Stat class turns a level-and-rarity power curve and a per-slot fraction into a stat
 * amount through per-type weights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Represents a Pet which is equippable to an already owned Monster Unit.
/// </summary>
[System.Serializable]
public class Pet : GSPet {

	public static readonly int MAX_PET_LEVEL = 60;

	/// <summary>
	/// Returns the total amount of a pet's PET_UPGRADE_CURRENCY_ID required to reach this level by [level] given the pet's [rarity].
	/// </summary>
	/// <param name="level">A Pet's level, between 0 and 60 in most cases</param>
	/// <param name="rarity">The rarity of a pet, such as "Common" or "Legendary", case insensitive</param>
	public static float upgradeTotalForLevelAndRarity(int level, string rarity) {
		// Lower-casing makes the property keys independent of the rarity's casing.
		rarity = rarity.ToLower();

		float rarityExponent = GSProperties.ByIdAsFloat("pet upgrade " + rarity + " exponent");
		float rarityScale = GSProperties.ByIdAsFloat("pet upgrade " + rarity + " scale");
		float rarityOffset = GSProperties.ByIdAsFloat("pet upgrade " + rarity + " offset");
		// This is the cumulative cost curve. At level 1 the ratio is 0 and the linear term is 0,
		// so with a positive exponent the total is 0. At level 60 the ratio is 1 and the total is
		// scale - offset*59 + offset*59 = scale.
		return (Mathf.Pow((float)(level-1) / (float)(MAX_PET_LEVEL-1), rarityExponent) * (rarityScale - (rarityOffset * (MAX_PET_LEVEL-1))) + rarityOffset * (level-1));
	}

	[JsonIgnore]
	public List<Stat> stats = new List<Stat>();

	public int petID;
	public int unitID;
	public int level;
	public PetStatType primaryStat;
	public PetStatType secondaryStat;
	public PetStatType tertiaryStat;

	private int _upgradeCost = -1;
	private int _upgradeCostCachedForLevel = 0;

	[JsonIgnore]
	public int upgradeCost {
		get {
			if (level != _upgradeCostCachedForLevel) {
				// cleanup
				_upgradeCostCachedForLevel = level;

				// The cost of the next level is the difference of the cumulative totals. From
				// level 1 it equals total(2), because total(1) is 0.
				float nextTotal = upgradeTotalForLevelAndRarity(this.level+1, this.rarity);
				float currentTotal = upgradeTotalForLevelAndRarity(this.level, this.rarity);
				_upgradeCost = Mathf.RoundToInt(nextTotal - currentTotal);
			}
			return _upgradeCost;
		}
	}

	public bool canUpgrade {
		get {
			if (!BlitzHelper.currentUser.units.ContainsKey(this.unitID)) {
				return false;
			}
			// Upgrading needs four things: the pet is equipped to one of the user's units, it is
			// below 60, it is below that unit's level, and there are enough coins.
			return this.level < MAX_PET_LEVEL
				&& this.level < BlitzHelper.currentUser.units[this.unitID].level
				&& BlitzHelper.currentUser.UserHasResources( LocalUser.UserResoureType.coins, this.upgradeCost );
		}
	}

	private int _sellPriceCachedForLevel = 0;
	private int _sellPrice = -1;
	/// <summary>
	/// The value is stored as a rounded int but returned as a float.
	/// </summary>
	public float sellPrice {
		get {
			if (level != _sellPriceCachedForLevel) {
				// cleanup
				_sellPriceCachedForLevel = level;

				float totalCostForLevel = upgradeTotalForLevelAndRarity(this.level, this.rarity);
				float sellUpgradeTotalFraction = GSProperties.ByIdAsFloat("pet sell upgrade total fraction");
				float sellOffset = GSProperties.ByIdAsFloat("pet sell " + this.rarity.ToLower() + " offset");
				// The price is a fraction of the total spent plus an offset that shrinks linearly.
				// At level 1 it is just the offset, since the total is 0. At level 60 the offset
				// term is 0, leaving scale times the fraction.
				_sellPrice = Mathf.RoundToInt(totalCostForLevel * sellUpgradeTotalFraction + sellOffset - (float)(level-1) / (float)(MAX_PET_LEVEL - 1) * sellOffset);
			}
			return _sellPrice;
		}
	}

	public static Pet FromStatic(GSPet staticPet, int petID, int unitID, PetStatType primaryStat, PetStatType secondaryStat, PetStatType tertiaryStat, int level = 1) {
		// The JSON round trip copies the serialized GSPet fields into a new Pet. Fields marked
		// JsonIgnore are not carried over, so caches start empty.
		string staticPetString = Newtonsoft.Json.JsonConvert.SerializeObject(staticPet);
		Pet newPet = Newtonsoft.Json.JsonConvert.DeserializeObject<Pet>(staticPetString);
		newPet.petID = petID;
		newPet.unitID = unitID;
		newPet.level = level;
		newPet.primaryStat = primaryStat;
		newPet.secondaryStat = secondaryStat;
		newPet.tertiaryStat = tertiaryStat;
		// Slots set to None get no Stat, so stats holds zero to three entries.
		if (primaryStat != PetStatType.None) {
			newPet.stats.Add( new Pet.Stat( newPet, PetStatSlot.Primary, primaryStat) );
		}
		if (secondaryStat != PetStatType.None) {
			newPet.stats.Add( new Pet.Stat( newPet, PetStatSlot.Secondary, secondaryStat) );
		}
		if (tertiaryStat != PetStatType.None) {
			newPet.stats.Add( new Pet.Stat( newPet, PetStatSlot.Tertiary, tertiaryStat) );
		}
		return newPet;
	}

	public static Pet FromServer(Pet pet) {
		// Only the id, ids, stat types and level come from the server object. Everything else is
		// taken from the static definition.
		return Pet.FromStatic( GSPet.ByID( pet.id ), pet.petID, pet.unitID, pet.primaryStat, pet.secondaryStat, pet.tertiaryStat, pet.level );
	}

	[JsonIgnore]
	public Character equippedTo {
		get {
			// A unitID of 0 means the pet is not equipped.
			if (this.unitID == 0) {
				return null;
			}
			if (BlitzHelper.currentUser.units.ContainsKey(this.unitID)) {
				return BlitzHelper.currentUser.units[this.unitID];
			}
			if (BattleInitData.enemies != null) {
				// probably an enemy's unit
				Character charWithUnitID = BattleInitData.enemies.SelectMany( x => x ).FirstOrDefault( x => x.unitID == this.unitID );
				if (charWithUnitID != null) {
					return charWithUnitID;
				}
			}
			if (BattleInitData.potentialOpponentsData != null) {
				foreach (ServerObjects.pvpOppData opp in BattleInitData.potentialOpponentsData) {
					// A unit that belongs to a potential opponent gives null without logging.
					if (opp.units.Values.Any( x => x.unitID == this.unitID )) {
						return null;
					}
				}
			}
			Debug.LogError("Pet " + this.name + " is equipped to unit ID " + this.unitID + ", which you don't have and isn't in the battle.");
			return null;
		}
	}

	private int _skillCacheForUnitID = -1;
	private Skill _skill;
	public Skill passiveSkill {
		get {
			// The cache is keyed only by unitID. A null owner is cached too, and it is not retried
			// until unitID changes.
			if (_skillCacheForUnitID != this.unitID) {
				_skillCacheForUnitID = this.unitID;
				if (this.equippedTo == null) {
					_skill = null;
				} else {
					_skill = Skill.FromStaticSkill( this.staticSkill, this.equippedTo, -1 );
				}
			}
			return _skill;
		}
	}

	public float displayPower {
		get {
			// The slot fractions are summed and clamped, so 0.6 + 0.3 + 0.2 = 1.1 counts as 1.
			float percent = Mathf.Clamp01( stats.Sum( x => x.powerFractionForSlot ) );
			return Stat.powerForLevelAndRarity( this.level, this.rarity ) * percent;
		}
	}

	public class Stat {
		
		private Pet pet;
		public PetStatSlot slot;
		public PetStatType type;

		public Stat(Pet pet, PetStatSlot slot, PetStatType type) {
			this.pet = pet;
			this.slot = slot;
			this.type = type;
		}

		/// <summary>
		/// isPercent uses this list.
		/// </summary>
		private static readonly List<PetStatType> percentStats = new List<PetStatType> {
			PetStatType.Crit, PetStatType.CritDamage, PetStatType.Defense
		};

		public string icon {
			get {
				return GSPet.iconForStatType(type);
			}
		}

		public float amount {
			get {
				float power = Stat.powerForLevelAndRarity(pet.level, pet.rarity) * this.powerFractionForSlot;
				return amountForPower(power);
			}
		}

		public float maxAmount {
			get {
				float power = Stat.powerForLevelAndRarity(Pet.MAX_PET_LEVEL, pet.rarity) * this.powerFractionForSlot;
				return amountForPower(power);
			}
		}

		public float maxAmountForLegendaryPrimary {
			get {
				// Power comes from the legendary curve at level 60. The fraction uses the
				// primary-slot key for this pet's rarity.
				float power = Stat.powerForLevelAndRarity(Pet.MAX_PET_LEVEL, "legendary") * this.powerFractionForPrimary;
				return amountForPower(power);
			}
		}

		public float powerFractionForSlot {
			get {
				// For example, rarity "Epic" in the Secondary slot reads "pet power fraction epic
				// secondary".
				return GSProperties.ByIdAsFloat("pet power fraction " + pet.rarity.ToLower() + " " + slot.ToString().ToLower());
			}
		}

		public float powerFractionForPrimary {
			get {
				return GSProperties.ByIdAsFloat("pet power fraction " + pet.rarity.ToLower() + " primary");
			}
		}

		public float amountForPower(float power) {
			float amount = 0f;
			switch (type) {
			case PetStatType.Attack:
				// attack is the same as power
				amount = power;
				break;
			case PetStatType.Crit:
				amount = power * GSProperties.ByIdAsFloat("crit weight");
				break;
			case PetStatType.CritDamage:
				amount = power * GSProperties.ByIdAsFloat("crit damage weight");
				break;
			case PetStatType.Defense:
				amount = power * GSProperties.ByIdAsFloat("defense weight");
				break;
			case PetStatType.Health:
				amount = power * GSProperties.ByIdAsFloat("hp weight");
				break;
			case PetStatType.Skill:
				// skill is the same as power
				amount = power;
				break;
			case PetStatType.Speed:
				amount = power * GSProperties.ByIdAsFloat("speed weight");
				break;
			default:
				// Unhandled types log an error and yield 0.
				Debug.LogError("Unimplemented pet stat type: " + type.ToString());
				break;
			}
			return amount;
		}

		public static float powerForLevelAndRarity(int level, string rarity) {
			rarity = rarity.ToLower();

			float rarityExponent = GSProperties.ByIdAsFloat("power graph " + rarity + " exponent");
			float rarityScale = GSProperties.ByIdAsFloat("power graph " + rarity + " scale");
			float rarityOffset = GSProperties.ByIdAsFloat("power graph " + rarity + " offset");
			float petFraction = GSProperties.ByIdAsFloat("power distribution pet fraction");
			float percentComplete = (float)(level-1) / (float)(Pet.MAX_PET_LEVEL-1);
			float startPower = GSProperties.ByIdAsFloat("pet power start fraction");
			// The level is remapped into [start, 1]. With a start of 0.2, level 1 gives 0.2 and
			// level 60 gives 1.0, so level 60 returns scale + offset.
			percentComplete = startPower + percentComplete * (1f - startPower);
			return (Mathf.Pow(percentComplete, rarityExponent) * rarityScale + rarityOffset);
		}

		public StatType statTypeForPetStatType {
			get {
				switch (this.type) {
				case PetStatType.Attack:
					return StatType.attackPower;
				case PetStatType.Crit:
					return StatType.crit;
				case PetStatType.CritDamage:
					return StatType.critDamage;
				case PetStatType.Defense:
					return StatType.defense;
				case PetStatType.Health:
					return StatType.maxHp;
				case PetStatType.Skill:
					return StatType.skillPower;
				case PetStatType.Speed:
					return StatType.speed;
				default:
					// Unmapped types, including None, give StatType.none.
					return StatType.none;
				}
			}
		}

		public string tooltipIDForPetStatType {
			get {
				switch (this.type) {
				case PetStatType.Attack:
					return "StatAttack";
				case PetStatType.Crit:
					return "StatCrit";
				case PetStatType.CritDamage:
					return "StatCritDamage";
				case PetStatType.Defense:
					return "StatDefense";
				case PetStatType.Health:
					return "StatHP";
				case PetStatType.Skill:
					return "StatSkill";
				case PetStatType.Speed:
					return "StatSpeed";
				default:
					return null;
				}
			}
		}

		public bool isPercent {
			get {
				return percentStats.Contains(this.type);
			}
		}

		public string statBarName {
			get {
				switch (this.type) {
				case PetStatType.Attack:
					return I2.Loc.ScriptLocalization.TXT_SCRIPTS_PetStatName_Attack;
				case PetStatType.Crit:
					return I2.Loc.ScriptLocalization.TXT_SCRIPTS_PetStatName_Crit;
				case PetStatType.CritDamage:
					return I2.Loc.ScriptLocalization.TXT_SCRIPTS_PetStatName_CritDamage;
				case PetStatType.Defense:
					return I2.Loc.ScriptLocalization.TXT_SCRIPTS_PetStatName_Defense;
				case PetStatType.Health:
					return I2.Loc.ScriptLocalization.TXT_SCRIPTS_PetStatName_Health;
				case PetStatType.Skill:
					return I2.Loc.ScriptLocalization.TXT_SCRIPTS_PetStatName_Skill;
				case PetStatType.Speed:
					return I2.Loc.ScriptLocalization.TXT_SCRIPTS_PetStatName_Speed;
				default:
					return null;
				}
			}
		}
	}

}
