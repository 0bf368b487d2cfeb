using System;
using System.IO;
using Host;

// A fresh world for a test: its own PlayerPrefs folder and its own server stand-in folder.
public sealed class GameWorld : IDisposable {
	public readonly string UserDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
	public string ServerDir { get { return Path.Combine(UserDir, "server"); } }

	public GameWorld(string scene = "real_start_scene") {
		UnityEngine.Debug.Quiet = true;
		GooglePlayGames.PlayGamesPlatform.TestOnlySignIn(null, null);
		Boot(scene);
	}

	// Starts the game again on the same folders, as a second start of the host would.
	public void Boot(string scene = "real_start_scene") {
		GameHost.Boot(UserDir, scene, ServerDir);
	}

	public string Do(string command) { return GameHost.Execute(command); }

	public void Dispose() {
		GameHost.Server?.Dispose();
		try { Directory.Delete(UserDir, true); } catch (IOException) { }
	}
}
