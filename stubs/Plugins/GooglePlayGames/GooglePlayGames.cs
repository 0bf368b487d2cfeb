// Stand-in for the Google Play Games plug-in (GooglePlayGames, GooglePlayGames.BasicApi): the platform
// can be configured and activated (Social.Active becomes it), and what it was given is kept; nobody is
// signed in unless a test's own call to TestOnlySignIn names a player (Play services then answer present).
namespace GooglePlayGames.BasicApi {
	public class PlayGamesClientConfiguration {
		public bool IsRequestingIdToken { get; private set; }

		public class Builder {
			bool idToken;
			public Builder RequestIdToken() { idToken = true; return this; }
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration { IsRequestingIdToken = idToken }; }
		}
	}
}

namespace GooglePlayGames {
	using System;
	using System.Collections.Generic;
	using GooglePlayGames.BasicApi;
	using UnityEngine;
	using UnityEngine.SocialPlatforms;

	// The platform Activate makes Social.Active: scores and achievements fail as on the local one.
	public class PlayGamesPlatform : Local {
		public static readonly List<string> Recorded = new List<string>();
		public static bool DebugLogEnabled { get; set; }

		static PlayGamesPlatform() {
			UnityEngine.Engine.WorldReset += () => { Recorded.Clear(); DebugLogEnabled = false; };
		}

		public static void InitializeInstance(PlayGamesClientConfiguration configuration) {
			Recorded.Add("InitializeInstance" + (configuration != null && configuration.IsRequestingIdToken ? " idToken" : ""));
		}

		public static void Activate() { Recorded.Add("Activate"); Social.Active = new PlayGamesPlatform(); }

		// The player a test signs in (null: nobody); it lasts across starts until a test clears it.
		static string s_PlayerID, s_PlayerName;
		public static void TestOnlySignIn(string playerID, string playerName) {
			s_PlayerID = playerID;
			s_PlayerName = playerName;
			AndroidJavaObject.TestOnlyPlayServices = playerID != null;
		}

		sealed class PlayGamesLocalUser : UnityEngine.SocialPlatforms.Impl.UserProfile, ILocalUser {
			public bool authenticated { get; private set; }
			public void Authenticate(Action<bool> callback) {
				authenticated = s_PlayerID != null;
				if (authenticated) { id = s_PlayerID; userName = s_PlayerName; }
				callback?.Invoke(authenticated);
			}
		}

		readonly ILocalUser m_LocalUser = new PlayGamesLocalUser();
		public override ILocalUser localUser { get { return m_LocalUser; } }
	}
}
