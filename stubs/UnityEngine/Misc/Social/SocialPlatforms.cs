// Stand-in for the Unity engine: UnityEngine.SocialPlatforms (the interfaces the scripts use) and the local platform, which is never signed in.
using System;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine.SocialPlatforms {
	public interface IUserProfile {
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile {
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}

	public interface ISocialPlatform {
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}

	// The platform Social.Active starts as: no sign-in service, so every request fails at once.
	public class Local : ISocialPlatform {
		sealed class SignedOutUser : UserProfile, ILocalUser {
			public void Authenticate(Action<bool> callback) { callback?.Invoke(false); }
			public bool authenticated { get { return false; } }
		}

		readonly ILocalUser m_LocalUser = new SignedOutUser();
		public virtual ILocalUser localUser { get { return m_LocalUser; } }
		public void ReportScore(long score, string board, Action<bool> callback) { callback?.Invoke(false); }
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(false); }
		public void ShowAchievementsUI() { }
		public void ShowLeaderboardUI() { }
	}
}

namespace UnityEngine.SocialPlatforms.Impl {
	public class UserProfile : IUserProfile {
		public string userName { get; protected set; } = "";
		public string id { get; protected set; } = "";
	}
}
