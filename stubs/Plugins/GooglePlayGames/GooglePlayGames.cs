// Stand-in for the Google Play Games plug-in (GooglePlayGames, GooglePlayGames.BasicApi): the platform
// can be configured and activated, and what it was given is kept; nobody is ever signed in (sign-in
// itself goes through the engine stand-in's Social.localUser, which answers false).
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
	using System.Collections.Generic;
	using GooglePlayGames.BasicApi;

	public class PlayGamesPlatform {
		public static readonly List<string> Recorded = new List<string>();
		public static bool DebugLogEnabled { get; set; }

		static PlayGamesPlatform() {
			UnityEngine.Engine.WorldReset += () => { Recorded.Clear(); DebugLogEnabled = false; };
		}

		public static void InitializeInstance(PlayGamesClientConfiguration configuration) {
			Recorded.Add("InitializeInstance" + (configuration != null && configuration.IsRequestingIdToken ? " idToken" : ""));
		}

		public static void Activate() { Recorded.Add("Activate"); }
	}
}
