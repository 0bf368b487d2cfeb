/*
 * A Unity asset that holds one float, the internal game version.
 */
using UnityEngine;

public class SettingsScriptableObject : ScriptableObject {
	public float internalGameVersion;
}
