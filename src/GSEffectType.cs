/*
 * Holds one effect definition: its type, stat, flags, display keys, asset names and prefab
 * placement. AllByType groups every loaded record by its EffectType the first time it is called,
 * and later calls read from that table. FirstByType returns the head of one group. ClearCache
 * drops the table so the next lookup rebuilds it from the current data. PostProcessData fills only
 * the localized name and description, and only when their source keys are non-empty.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

[System.Serializable]
public class GSEffectType : GSStaticData<GSEffectType>, IStaticData {

	[System.Serializable]
	public enum PrefabPosition {
		Transform,
		Overhead,
		MidMarker,
		MidMarkerCameraFacing
	}


	public EffectType type;
	public StatType statAffected;
	public int maxStacks = -1;
	public bool isBeneficial;
	public bool isDetrimental;
	public bool isCleansable;
	public bool isStealable;
	public string displayName;
	public string applyFloatingText;
	public string description;
	public string iconImage;
	public string prefab;
	public string prefab2d;
	public string animationIn;
	public string animationTick;
	public string animationOut;
	public string animationFail;
	public string prefabTriggered;
	public string procEffect;
	public PrefabPosition prefabTriggeredPosition;
	public string material;
	public PrefabPosition prefabPosition;
	public bool canCallOutFailedChances;
	public bool useUnscaledBossHp;

	public string localizedDescription;
	public string localizedDisplayName;
	public string localizedApplyFloatingText;

	[JsonIgnore]
	private static Dictionary<EffectType, List<GSEffectType>> _byType = null;
	public static List<GSEffectType> AllByType(EffectType type) {
		if (_byType == null) {
			_byType = new Dictionary<EffectType, List<GSEffectType>>(GSStaticData<GSEffectType>.data.Count);
			foreach (GSEffectType effectType in GSStaticData<GSEffectType>.data.Values) {
				if (!_byType.ContainsKey(effectType.type)) {
					_byType[effectType.type] = new List<GSEffectType>();
				}
				_byType[effectType.type].Add(effectType);
			}
		}

		// A type with no records gives null, not an empty list, so callers must check for null.
		if (!_byType.ContainsKey(type)) {
			return null;
		}

		return _byType[type];
	}

	public static GSEffectType FirstByType(EffectType type) {
		List<GSEffectType> allOfType = AllByType(type);
		if (allOfType != null && allOfType.Count > 0) {
			// This is the first record in the order in which the grouping loop met them.
			return allOfType[0];
		}
		return null;
	}

	public override void ClearCache() {
		base.ClearCache();
		_byType = null;
	}


	public void PostProcessData() {
		if (!Core.Str.IsEmpty(displayName)) {
			localizedDisplayName = LocUtil.Localize(displayName);
		}
		if (!Core.Str.IsEmpty(description)) {
			localizedDescription = LocUtil.Localize(description);
		}
	}
}
