using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AssetBundles;
using UnityEngine;

/// <summary>
/// Asset bundle front: tables (TextAssets) come from the bundle folders under data/AssetBundles,
/// loading a folder on first use; prefabs, sprites and other art come through Resources (the
/// engine builds prefabs from the host's table, art as blank placeholders). Loads finish at once
/// and callbacks run before the call returns.
/// </summary>
public class ABM : Singleton<ABM>
{
	/// <summary>Reads an asset by name: a TextAsset from the bundle folders, anything else via Resources.</summary>
	public T loadAsset<T>(string name) where T : UnityEngine.Object
	{
		if (string.IsNullOrEmpty(name))
			return null;
		if (typeof(T) == typeof(TextAsset))
			return LoadTextAsset(name) as T;
		return Resources.Load<T>(name);
	}

	TextAsset LoadTextAsset(string name)
	{
		foreach (AssetBundleManager m in AssetBundleManager.instances.Values) {
			AssetBundle b = m.FindBundleFor(name);
			if (b != null)
				return b.LoadAsset<TextAsset>(name);
		}
		// Not in a loaded bundle: load the folder that holds it into the "menus" group.
		string root = AssetBundleManager.BundleRoot;
		if (!Directory.Exists(root))
			return null;
		foreach (string folder in Directory.GetDirectories(root).OrderBy(f => f, StringComparer.Ordinal)) {
			AssetBundle b = AssetBundleManager.getInstance("menus").LoadBundle(Path.GetFileName(folder));
			if (b != null && b.Contains(name))
				return b.LoadAsset<TextAsset>(name);
		}
		return null;
	}

	AssetBundleLoadAssetOperation Deliver<T>(string name, Action<T> onLoaded) where T : UnityEngine.Object
	{
		T asset = loadAsset<T>(name);
		var op = new AssetBundleLoadAssetOperationFull(null, name, asset);
		if (onLoaded != null)
			onLoaded(asset);
		return op;
	}

	public AssetBundleLoadAssetOperation GetPrefabAsync(string name, Action<GameObject> onLoaded, Action<string> onError = null, Action<float> onProgress = null)
	{
		return Deliver(name, onLoaded);
	}

	public AssetBundleLoadAssetOperation GetSpriteAsync(string name, Action<Sprite> onLoaded)
	{
		return Deliver(name, onLoaded);
	}

	public AssetBundleLoadAssetOperation GetAssetAsync<T>(string name, Action<T> onLoaded) where T : UnityEngine.Object
	{
		return Deliver(name, onLoaded);
	}

	public int getNumDownloadsInProgress()
	{
		return AssetBundleManager.instances.Values.Sum(m => m.GetNumDownloadsInProgress());
	}

	public bool areDownloadsInProgress()
	{
		return getNumDownloadsInProgress() > 0;
	}

	/// <summary>Unloads every loaded bundle whose "group;bundle" key is not kept.</summary>
	public void unloadAllAssetBundlesExcept(List<string> keep, bool unloadAllObjects)
	{
		foreach (AssetBundleManager m in AssetBundleManager.instances.Values.ToList())
			m.UnloadAllExcept(keep, unloadAllObjects);
	}

	/// <summary>Prefabs are not held in bundles here; drops a bundle named after the prefab if one is loaded.</summary>
	public void unloadPrefabsAssetBundle(string prefabName, bool unloadAllObjects = false, bool a = false, bool b = false)
	{
		foreach (AssetBundleManager m in AssetBundleManager.instances.Values.ToList())
			m.UnloadAssetBundle(prefabName, unloadAllObjects);
	}

	/// <summary>Prefabs come from the prefab table, so no bundle has to be downloaded for them.</summary>
	public List<string> GetAssetBundleNamesForPrefabNames(List<string> prefabNames, bool includeDependencies = false)
	{
		return new List<string>();
	}

	/// <summary>Loads the named bundle folders (those that exist) and reports full progress.</summary>
	public IEnumerator batchDownloadAssetBundlesCoroutine(List<string> bundleNames, Action<float> onProgress = null, Action onComplete = null, Action<string> onError = null, Action<long, long> onBytes = null)
	{
		if (bundleNames != null)
			foreach (string name in bundleNames)
				AssetBundleManager.GetAssetBundle(name);
		if (onBytes != null) onBytes(0, 0);
		if (onProgress != null) onProgress(1f);
		if (onComplete != null) onComplete();
		yield break;
	}

	public override void Reset()
	{
	}
}
