/*
 * Loads a prefab by name from an asset bundle file under the application's data folder, logging an
 * error and returning null if the file is absent.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class TestEnvironment
{
	public string m_MapBundlePath = string.Empty;
	public string m_MapPrefabName = string.Empty;

	public static GameObject LoadPrefab(string bundlePath, string prefabName)
	{
		string bundlePathFull = Application.dataPath + "/" + bundlePath;
		if (!File.Exists(bundlePathFull))
		{
			Debug.LogError("TestEnvironment.LoadPrefab: Could not find asset bundle at path " + bundlePathFull + ".");
			return null;
		}

		WWW www = new WWW("file://" + bundlePathFull);

		AssetBundle bundle = www.assetBundle;

		GameObject prefab = bundle.LoadAsset<GameObject>(prefabName);

		// Unloading with false frees the bundle but keeps the already loaded prefab usable.
		bundle.Unload(false);

		return prefab;
	}
}
