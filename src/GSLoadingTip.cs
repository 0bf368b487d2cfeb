using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Represents a varying-frequency set of text strings.
/// </summary>
[System.Serializable]
public class GSLoadingTip : GSStaticData<GSLoadingTip>, IStaticData {
	
	public string text;
	public string localizedText;
	public float frequency;	// Positive float, higher value appears more frequently on loading screen
	public int requireKey = -1;

	/// <summary>
	/// Picks a tip at random, weighted by frequency, among tips the current user holds the key for.
	/// </summary>
	public static string PickLoadingTip() {
		if (data == null) {
			return null;
		}

		List<GSLoadingTip> list = data.Values.ToList();

		// Filter by requireKey if the player is known and logged in
		if (BlitzHelper.currentUser != null) {
			// A negative requireKey means no key is needed; with no user logged in, no filtering
			// happens.
			list = list.Where( x => x.requireKey < 0 || BlitzHelper.currentUser.keys.ContainsKey( x.requireKey ) ).ToList();
		}

		if (list.Count == 0) {
			return null;
		}

		float freqSum = list.Sum(x => x.frequency);
		float rand = UnityEngine.Random.Range(0f, freqSum);

		// Walks the cumulative weights: with frequencies 1, 3 and a roll of 2.5, the first leaves
		// 1.5 and the second reaches -1.5, so the second tip wins.
		float remainingRand = rand;
		foreach (var tip in list) {
			remainingRand -= tip.frequency;
			if (remainingRand <= 0f) {
				return tip.localizedText;
			}
		}
		// Fallback for float rounding leaving a tiny positive remainder after the last tip.
		return list.Last().localizedText;
	}

	public void PostProcessData() {
		localizedText = LocUtil.Localize(text);
	}
}
