using System;
using System.IO;
using Host;
using Newtonsoft.Json.Linq;

// A fresh world for a test: its own PlayerPrefs folder and its own server stand-in folder.
public sealed class GameWorld : IDisposable {
	public readonly string UserDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
	public string ServerDir { get { return Path.Combine(UserDir, "server"); } }

	readonly bool m_Intro;

	// A new player goes through the intro tutorial; unless a test plays it, each start skips it the way
	// the dev launcher does (its "new user" and "do intro" off).
	public GameWorld(string scene = "real_start_scene", bool intro = false) {
		UnityEngine.Debug.Quiet = true;
		GooglePlayGames.PlayGamesPlatform.TestOnlySignIn(null, null);
		m_Intro = intro;
		Boot(scene);
	}

	// Starts the game again on the same folders, as a second start of the host would.
	public void Boot(string scene = "real_start_scene") {
		if (!m_Intro) {
			string prefs = Path.Combine(UserDir, "playerprefs.json");
			JObject values = File.Exists(prefs) ? JObject.Parse(File.ReadAllText(prefs)) : new JObject();
			values["devStart_doIntro"] = 0;
			values["devStart_newUser"] = 0;
			Directory.CreateDirectory(UserDir);
			File.WriteAllText(prefs, values.ToString());
		}
		GameHost.Boot(UserDir, scene, ServerDir);
	}

	public string Do(string command) { return GameHost.Execute(command); }

	// The player as the server stand-in stores it.
	public static GameServer.User Stored { get { return GameHost.Server.GetUser(BlitzHelper.currentUser.ID); } }

	// What the server stand-in holds for the player changes, then the game starts again and the player
	// closes the pack preview a returning player meets.
	public void Restart(Action<GameServer.User> change) {
		GameServer.User user = Stored;
		change(user);
		File.WriteAllText(Path.Combine(ServerDir, "user_" + user.userID + ".json"), Newtonsoft.Json.JsonConvert.SerializeObject(user));
		Boot();
		Do("press VillageManager/m_PopupParent/Menu_ShopPackPreview(Clone)/CloseMenu");
	}

	// The player has just reached this level (its AccountLevelDB exp; the level-ups before it claimed)
	// and played the conditional tutorials of side quests (level 3) and the arena (level 5).
	public static void Reach(GameServer.User user, int level) {
		user.exp = DB.AccountLevelDB.GetAccountLevelData(level).exp;
		for (int below = 2; below < level; below++) user.keys[DB.AccountLevelDB.GetAccountLevelData(below).keyID] = 1;
		foreach (int key in new[] { 7204, 7205, 7206, 7212, 7213, 7214, 7215, 7216, 7217, 7218, 7219 }) user.keys[key] = 1;
	}

	public void Dispose() {
		GameHost.Server?.Dispose();
		try { Directory.Delete(UserDir, true); } catch (IOException) { }
	}
}
