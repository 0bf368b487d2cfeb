using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DB;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// A hero owned by a player (or an enemy unit): the class row plus unit id, exp, rank and unit
/// keys, with level, awakening, skills and stats computed from the tables (ClassDB,
/// GSLevelExperience, AwakenDB, GSSkill). Battle state lives on battleCharacter.
/// </summary>
[Serializable]
public class Character : GSCharacter
{
	public int unitID;
	public int exp;
	public int rank = 1;
	public Dictionary<int, int> unitKeys = new Dictionary<int, int>();
	/// <summary>Stat multiplier (battle units); 0 or less means 1.</summary>
	public float multiplier = 1f;
	/// <summary>When above 0, the power shown instead of the computed one.</summary>
	public float powerOverride;
	public bool useSkillsInSequence;
	public float aiOverride;
	public BattleInitChar.BossType bossType = BattleInitChar.BossType.NotBoss;
	/// <summary>Current hp in battle; starts at maxHP.</summary>
	public float hp;

	[JsonIgnore, NonSerialized]
	public BattleCharacter battleCharacter;

	[JsonIgnore]
	List<Skill> m_Skills;
	[JsonIgnore]
	int m_SkillsKeyCount = -1;

	static readonly FieldInfo[] s_StaticFields = typeof(GSCharacter).GetFields(BindingFlags.Public | BindingFlags.Instance);

	/// <summary>
	/// A unit of the class: the class row's fields are copied, then exp, unit id and keys set.
	/// </summary>
	public static Character FromCharacter(GSCharacter staticCharacter, int exp, int unitID, Dictionary<int, int> unitKeys = null, int rank = -1, BattleInitChar.BossType bossType = BattleInitChar.BossType.NotBoss)
	{
		if (staticCharacter == null)
			return null;
		Character c = new Character();
		foreach (FieldInfo f in s_StaticFields)
			f.SetValue(c, f.GetValue(staticCharacter));
		c.exp = exp;
		c.unitID = unitID;
		c.unitKeys = unitKeys != null ? new Dictionary<int, int>(unitKeys) : new Dictionary<int, int>();
		if (rank >= 0)
			c.rank = rank;
		c.bossType = bossType;
		c.hp = c.maxHP;
		return c;
	}

	[JsonIgnore]
	public bool isBoss { get { return bossType == BattleInitChar.BossType.Boss; } set { bossType = value ? BattleInitChar.BossType.Boss : BattleInitChar.BossType.NotBoss; } }

	// ---- keys, level, awakening ----

	public void AddUnitKey(int keyID, int quantity)
	{
		if (unitKeys == null)
			unitKeys = new Dictionary<int, int>();
		int have;
		unitKeys.TryGetValue(keyID, out have);
		unitKeys[keyID] = have + quantity;
	}

	/// <summary>A key counts only when held with a quantity above 0.</summary>
	public bool HasKey(int keyID)
	{
		int q;
		return unitKeys != null && unitKeys.TryGetValue(keyID, out q) && q > 0;
	}

	/// <summary>The highest level whose total exp for this rarity is reached (at least 1).</summary>
	[JsonIgnore]
	public int level {
		get {
			if (GSStaticData<GSLevelExperience>.data == null)
				return 1;
			int best = 0;
			foreach (GSLevelExperience row in GSStaticData<GSLevelExperience>.data.Values)
				if (exp >= row.total(rarity) && row.level > best)
					best = row.level;
			return Mathf.Max(1, best);
		}
	}

	/// <summary>Level cap of the current rank (ten levels a rank).</summary>
	[JsonIgnore]
	public int maxLevel { get { return Mathf.Max(1, Unit.GetMaxLevel(rank)); } }

	[JsonIgnore]
	public int awakenedLevel { get { return AwakenDB.GetAwakendLevel(unitKeys); } }

	[JsonIgnore]
	public int maxAwakeningLevel { get { return AwakenDB.s_AwakenKeys.Count; } }

	[JsonIgnore]
	public override string localizedDisplayRarity { get { return localizedRarityName; } }

	/// <summary>The current user's pet equipped on this unit, or null.</summary>
	[JsonIgnore]
	public Pet pet {
		get {
			LocalUser user = BlitzHelper.currentUser;
			if (user == null || user.pets == null || unitID == 0)
				return null;
			return user.pets.Values.FirstOrDefault(p => p != null && p.unitID == unitID);
		}
	}

	// ---- skills ----

	[JsonIgnore]
	public string friendshipSkillID {
		get {
			int id = FriendshipDB.GetClassFriendshipSkillID(classID);
			return id > 0 ? id.ToString() : null;
		}
	}

	[JsonIgnore]
	public string[] skillIDs { get { return new[] { skillID1, skillID2, skillID3, skillID4, skillID5, skillID6 }; } }

	/// <summary>Every table row of each of this character's skills (one a row per awaken level).</summary>
	[JsonIgnore]
	public Dictionary<string, List<GSSkill>> rawSkills {
		get {
			var result = new Dictionary<string, List<GSSkill>>();
			foreach (string s in skillIDs) {
				if (string.IsNullOrEmpty(s) || result.ContainsKey(s))
					continue;
				List<GSSkill> rows = GSSkill.BySkillID(s, skillsOverridden);
				if (rows != null)
					result[s] = rows.OrderBy(r => r.awakenLevel).ToList();
			}
			return result;
		}
	}

	/// <summary>The skill of each slot 1..6 at the current awaken level (null for an empty slot).</summary>
	[JsonIgnore]
	public List<Skill> skills {
		get {
			int keyCount = unitKeys != null ? unitKeys.Count : 0;
			if (m_Skills == null || m_SkillsKeyCount != keyCount) {
				m_SkillsKeyCount = keyCount;
				m_Skills = new List<Skill>();
				string[] ids = skillIDs;
				int awake = awakenedLevel;
				for (int i = 0; i < ids.Length; i++) {
					if (string.IsNullOrEmpty(ids[i]))
						continue;
					List<GSSkill> rows = GSSkill.BySkillID(ids[i], skillsOverridden);
					if (rows == null || rows.Count == 0)
						continue;
					GSSkill row = rows.Where(r => r.awakenLevel <= awake).OrderByDescending(r => r.awakenLevel).FirstOrDefault()
						?? rows.OrderBy(r => r.awakenLevel).First();
					m_Skills.Add(Skill.FromStaticSkill(row, this, i));
				}
			}
			return m_Skills;
		}
	}

	[JsonIgnore]
	Skill m_FriendshipSkill;

	/// <summary>The class's friendship (combo) skill, or null when the class has none.</summary>
	[JsonIgnore]
	public Skill friendshipSkill {
		get {
			string id = friendshipSkillID;
			if (string.IsNullOrEmpty(id))
				return null;
			if (m_FriendshipSkill == null || m_FriendshipSkill.skillID != id) {
				List<GSSkill> rows = GSSkill.BySkillID(id, false);
				if (rows == null || rows.Count == 0)
					return null;
				m_FriendshipSkill = Skill.FromStaticSkill(rows[0], this, 6);
			}
			return m_FriendshipSkill;
		}
	}

	// ---- battle view ----

	[JsonIgnore]
	public bool isDead { get { return hp <= 0; } }

	/// <summary>True when the character has no active body in the battle scene.</summary>
	public bool IsRenderedInactive()
	{
		return battleCharacter == null || !battleCharacter.gameObject.activeInHierarchy;
	}

	[JsonIgnore]
	public float attackDamageSimulation { get { return attackDamageBasic; } }

	[JsonIgnore, NonSerialized]
	List<Effect> m_PreviewEffects = new List<Effect>();

	/// <summary>Starts a skill preview: effects added until EndPreview count as on the character.</summary>
	public void StartPreview() { m_PreviewEffects.Clear(); }

	public void AddPreviewEffect(Effect effect) { if (effect != null) m_PreviewEffects.Add(effect); }

	public void EndPreview() { m_PreviewEffects.Clear(); }

	/// <summary>Status effects of the type on the character in battle, plus previewed ones.</summary>
	public List<Effect> GetEffectsOfType(EffectType type)
	{
		List<Effect> result = new List<Effect>();
		if (battleCharacter != null && battleCharacter.statusEffects != null)
			result.AddRange(battleCharacter.statusEffects.Where(e => e != null && e.type == type));
		result.AddRange(m_PreviewEffects.Where(e => e != null && e.type == type));
		return result;
	}

	public bool HasEffect(EffectType type) { return GetEffectsOfType(type).Count > 0; }

	// ---- stats ----

	struct Stats { public float hp, att, def, spd, crit, critDmg, special, pen; }

	Stats ComputeStats()
	{
		Stats s = new Stats();
		ClassDB.UnitClass uc = ClassDB.getUnitClass(classID);
		if (uc != null) {
			int lv = level - 1;
			s.hp = uc.b_hp + uc.l_hp * lv;
			s.att = uc.b_att + uc.l_att * lv;
			s.def = uc.b_def + uc.l_def * lv;
			s.spd = uc.b_spd + uc.l_spd * lv;
			s.crit = uc.b_crit + uc.l_crit * lv;
			s.critDmg = uc.b_critDmg + uc.l_critDmg * lv;
			s.special = uc.b_spec + uc.l_spec * lv;
			s.pen = uc.b_pen + uc.l_pen * lv;
			ClassDB.rankBonus rb = uc.rankB == null ? null : uc.rankB.Where(r => r.rank <= rank).OrderByDescending(r => r.rank).FirstOrDefault();
			if (rb != null) {
				s.hp += rb.hp; s.att += rb.att; s.def += rb.def; s.spd += rb.spd;
				s.crit += rb.crit; s.critDmg += rb.critDmg; s.special += rb.special; s.pen += rb.penetration;
			}
			int awake = awakenedLevel;
			ClassDB.awakenBonus ab = uc.awakeB == null ? null : uc.awakeB.Where(a => a.awakeLvl <= awake).OrderByDescending(a => a.awakeLvl).FirstOrDefault();
			if (ab != null) {
				s.hp += ab.hp; s.att += ab.att; s.def += ab.def; s.spd += ab.spd;
				s.crit += ab.crit; s.critDmg += ab.critDmg; s.special += ab.special; s.pen += ab.penetration;
			}
		}
		Pet p = pet;
		if (p != null && p.stats != null) {
			foreach (Pet.Stat st in p.stats) {
				switch (st.type) {
					case PetStatType.Attack: s.att += st.amount; break;
					case PetStatType.Crit: s.crit += st.amount; break;
					case PetStatType.CritDamage: s.critDmg += st.amount; break;
					case PetStatType.Defense: s.def += st.amount; break;
					case PetStatType.Health: s.hp += st.amount; break;
					case PetStatType.Skill: s.special += st.amount; break;
					case PetStatType.Speed: s.spd += st.amount; break;
				}
			}
		}
		float m = multiplier > 0f ? multiplier : 1f;
		s.hp *= m; s.att *= m; s.def *= m; s.spd *= m;
		return s;
	}

	/// <summary>A stat as buffs and debuffs on the character (previewed ones too) change it: each adds its amount as a fraction.</summary>
	float Buffed(float value, StatType stat)
	{
		float f = 1f;
		foreach (Effect e in GetEffectsOfType(EffectType.Buff).Concat(GetEffectsOfType(EffectType.Debuff)))
			if (e.effectType != null && e.effectType.statAffected == stat)
				f += e.amount;
		return value * Mathf.Max(0f, f);
	}

	[JsonIgnore]
	public float maxHP { get { return Mathf.Max(1f, Mathf.Round(Buffed(ComputeStats().hp, StatType.maxHp))); } }

	[JsonIgnore]
	public float attackDamageBasic { get { return Buffed(ComputeStats().att, StatType.attackPower); } }

	[JsonIgnore]
	public float defenseRating { get { return Buffed(ComputeStats().def, StatType.defense); } }

	[JsonIgnore]
	public float speed { get { return Buffed(ComputeStats().spd, StatType.speed); } }

	[JsonIgnore]
	public float Crit { get { return Buffed(ComputeStats().crit, StatType.crit); } }

	[JsonIgnore]
	public float CritDamage { get { return Buffed(ComputeStats().critDmg, StatType.critDamage); } }

	[JsonIgnore]
	public float skillPower { get { return Buffed(ComputeStats().special, StatType.skillPower); } }

	[JsonIgnore]
	public float penetration { get { return ComputeStats().pen; } }

	/// <summary>
	/// Damage factor against a target from the affinities (ClassDB.Affinity): each is strong against
	/// the next in order (the last against the first) and weak against the one before it.
	/// </summary>
	public float GetDamageModifier(Character target)
	{
		ClassDB.Affinity a, b;
		if (target == null || !Enum.TryParse(affinity, true, out a) || !Enum.TryParse(target.affinity, true, out b))
			return 1f;
		int count = Enum.GetValues(typeof(ClassDB.Affinity)).Length;
		if ((int)b == (int)a % count + 1)
			return GSProperties.ByIdAsFloat("affinity strong damage modifier");
		if ((int)a == (int)b % count + 1)
			return GSProperties.ByIdAsFloat("affinity weak damage modifier");
		return 1f;
	}

	/// <summary>
	/// Power: attack plus every other stat divided by its weight property ("hp weight", "defense
	/// weight", "speed weight", "crit weight", "crit damage weight"), the weights pets use to turn
	/// power into stats.
	/// </summary>
	[JsonIgnore]
	public float power {
		get {
			Stats s = ComputeStats();
			return s.att
				+ Weighted(s.hp, "hp weight")
				+ Weighted(s.def, "defense weight")
				+ Weighted(s.spd, "speed weight")
				+ Weighted(s.crit, "crit weight")
				+ Weighted(s.critDmg, "crit damage weight");
		}
	}

	static float Weighted(float stat, string weightKey)
	{
		if (GSStaticData<GSProperties>.data == null || !GSStaticData<GSProperties>.data.ContainsKey(weightKey))
			return 0f;
		float w = GSProperties.ByIdAsFloat(weightKey);
		return w > 0f ? stat / w : 0f;
	}

	[JsonIgnore]
	public float displayPower { get { return powerOverride > 0f ? powerOverride : power; } }
}
