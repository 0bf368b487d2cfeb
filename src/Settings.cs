/*
 * Holds static settings shared across the program: language, and server, JSON and asset bundle
 * addresses that default to empty.
 */
using UnityEngine;

public class Settings : System.Object {
	public static bool loadCustomSettingsScene = false;
	static public string language = "EN";
	static public string serverAddress = string.Empty;
	static public string jsonAddress = string.Empty;
	static public string assetBundleAddress = string.Empty;
	static public string enviroment = string.Empty;
}
