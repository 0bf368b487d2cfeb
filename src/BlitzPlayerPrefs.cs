using UnityEngine;

/// <summary>
/// The game's PlayerPrefs wrapper. The game mode is recorded but keys stay plain: DevStartManager
/// sets Stable before the endpoints decide the mode, and its userID field must match what
/// LoginManager later reads; PlayerPrefs.DeleteAll clears these keys too.
/// </summary>
public static class BlitzPlayerPrefs {
	public enum GameMode { Dev, Stable, RC, Release }

	public static GameMode gameMode { get; private set; } = GameMode.Dev;

	public static void setupGameMode(GameMode mode) {
		gameMode = mode;
	}

	public static bool HasKey(string key) { return PlayerPrefs.HasKey(key); }
	public static int GetInt(string key) { return PlayerPrefs.GetInt(key, 0); }
	public static int GetInt(string key, int defaultValue) { return PlayerPrefs.GetInt(key, defaultValue); }
	public static string GetString(string key) { return PlayerPrefs.GetString(key, string.Empty); }
	public static string GetString(string key, string defaultValue) { return PlayerPrefs.GetString(key, defaultValue); }

	public static void SetInt(string key, int value) {
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save();
	}

	public static void SetString(string key, string value) {
		PlayerPrefs.SetString(key, value);
		PlayerPrefs.Save();
	}

	public static void DeleteKey(string key) {
		PlayerPrefs.DeleteKey(key);
	}
}
