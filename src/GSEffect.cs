using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// A row of the Effect table: what it does (type) and the effect that follows it (sequenceID);
/// chance, duration (turns; -1 lasts the battle), stacksRequired, property (the stat a buff or
/// debuff changes) and chargeUpSkillID are optional columns.
/// </summary>
[Serializable]
public class GSEffect : GSStaticData<GSEffect>, IStaticData
{
	public EffectType type;
	public string sequenceID;
	public float chance = 1f;
	public int duration;
	public int stacksRequired = 1;
	public string property;
	public string chargeUpSkillID;

	[JsonIgnore]
	List<GSEffect> m_StaticSequence;

	/// <summary>This effect then the ones its sequenceID chain names, each once.</summary>
	[JsonIgnore]
	public List<GSEffect> staticSequence {
		get {
			if (m_StaticSequence == null) {
				m_StaticSequence = new List<GSEffect> { this };
				GSEffect cur = string.IsNullOrEmpty(sequenceID) ? null : GSStaticData<GSEffect>.ByID(sequenceID);
				while (cur != null && !m_StaticSequence.Contains(cur)) {
					m_StaticSequence.Add(cur);
					cur = string.IsNullOrEmpty(cur.sequenceID) ? null : GSStaticData<GSEffect>.ByID(cur.sequenceID);
				}
			}
			return m_StaticSequence;
		}
	}

	[JsonIgnore]
	public bool doesDamage { get { return type == EffectType.Damage; } }

	[JsonIgnore]
	public bool isHeal { get { return type == EffectType.Heal || type == EffectType.Regenerate; } }

	public override void ClearCache()
	{
		m_StaticSequence = null;
	}

	public void PostProcessData()
	{
		m_StaticSequence = null;
	}
}
