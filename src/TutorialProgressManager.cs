using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Marks the intro tutorial as done: every checkpoint key and the end key are given to the user,
/// and the saved intro progress is set to the last checkpoint.
/// </summary>
public static class TutorialProgressManager {
	public static void tutorialCompleted() {
		List<int> keys = IntroTutorialManager.checkpointKeys.Values.ToList();
		keys.Add(IntroTutorialManager.KEY_TUTORIAL_END_1);
		int[] missing = keys.Distinct().Where(k => BlitzHelper.currentUser == null || !BlitzHelper.currentUser.keys.ContainsKey(k)).ToArray();
		if (missing.Length > 0) {
			ServerManager.Instance.SendMSG_addKeys(missing, true);
		}
		// Saved progress counts checkpoints from 1, as LoginManager reads it back.
		if (IntroTutorialManager.checkpointKeys.Count > 0) {
			PlayerPrefs.SetInt(IntroTutorialManager.TUTORIAL_PROGRESS_KEY, IntroTutorialManager.checkpointKeys.Keys.Max());
		}
	}
}
