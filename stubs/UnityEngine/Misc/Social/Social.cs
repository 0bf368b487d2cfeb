// Stand-in for the Unity engine: Social (the active sign-in platform; the local one never signs in).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine {
	public static class Social {
		static ISocialPlatform s_Active;
		static Social() { Engine.WorldReset += () => s_Active = null; }

		/// <summary>
		/// Unity picks Game Center on iOS; this stub always falls back to Local.
		/// </summary>
		public static ISocialPlatform Active { get { return s_Active ?? (s_Active = new Local()); } set { s_Active = value; } }
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
	}
}
