/*
 * Loads a map prefab from an asset bundle file under the project's data folder and places a copy
 * of it when the scene starts.
 */
using UnityEngine;
using System.IO;

public class LoadMapFromBundle : MonoBehaviour
{
    public string m_MapBundlePath = string.Empty;
    public string m_MapPrefabName = string.Empty;

    private GameObject LoadPrefab(string bundlePath, string prefabName)
    {
        string fullPath = Application.dataPath + "/" + bundlePath;
        if (!File.Exists(fullPath))
        {
            Debug.LogError(GetType().Name + ".Start: Could not find asset bundle at path " + fullPath + ".");
            return null;
        }

        // Loads synchronously from the file; a missing file returns null instead.
        AssetBundle ab = AssetBundle.LoadFromFile(fullPath);
        return ab.LoadAsset<GameObject>(prefabName);
    }

	void Start ()
	{
		GameObject map = LoadPrefab(m_MapBundlePath, m_MapPrefabName);
		// The RailManager is switched off on the prefab asset itself, so the copy starts with it
		// disabled.
		map.gameObject.GetComponent<RailManager>().enabled = false;
        // The spawn position is this object's position rotated by its own rotation, not the plain
        // position.
        Instantiate(map, transform.rotation * transform.position, transform.rotation);
    }
}
