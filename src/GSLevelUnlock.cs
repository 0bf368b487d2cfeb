using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Represents a unified data type for HUD UI unlocks.
/// </summary>
[System.Serializable]
public class GSLevelUnlock : GSStaticData<GSLevelUnlock>, IStaticData {

	public int level;
	public string feature;

	private static Dictionary<string, int> byFeature = null;
	/// <summary>
	/// Reads the cache by feature to determine the level at which a certain feature unlocks.
	/// </summary>
	/// <returns>The level required for the feature, or 0 if the feature is not listed.</returns>
	/// <param name="featureRequested">Feature requested.</param>
	public static int ByFeature(string featureRequested) {
		if (byFeature == null) {
			byFeature = new Dictionary<string, int>( data.Count );
			foreach (GSLevelUnlock unlock in data.Values) {
				byFeature[unlock.feature] = unlock.level;
			}
		}
		// Unlisted features return 0, which callers treat as unlocked from the start.
		if (byFeature.ContainsKey(featureRequested)) {
			return byFeature[featureRequested];
		} else {
			return 0;
		}
	}

	public void PostProcessData() {
	}
}
