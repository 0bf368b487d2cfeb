using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace AssetBundles
{
	/// <summary>
	/// One manager per bundle group ("environments", "menus", "characters"). Bundles are the
	/// folders of data/AssetBundles/&lt;bundle&gt;; the loaded ones are keyed "group;bundle".
	/// </summary>
	public class AssetBundleManager
	{
		public static Dictionary<string, AssetBundleManager> instances = new Dictionary<string, AssetBundleManager>();

		public Dictionary<string, AssetBundle> m_LoadedAssetBundles = new Dictionary<string, AssetBundle>();

		string m_Name;
		string m_BaseDownloadingURL = "";
		UnityEngine.Object m_Manifest;
		bool m_AllowSimulation;

		AssetBundleManager(string name)
		{
			m_Name = name;
		}

		public static AssetBundleManager getInstance(string name)
		{
			AssetBundleManager m;
			if (!instances.TryGetValue(name, out m)) {
				m = new AssetBundleManager(name);
				instances[name] = m;
			}
			return m;
		}

		public string name { get { return m_Name; } }

		public bool allowSimulation { get { return m_AllowSimulation; } set { m_AllowSimulation = value; } }

		public UnityEngine.Object AssetBundleManifestObject { get { return m_Manifest; } }

		public string BaseDownloadingURL { get { return m_BaseDownloadingURL; } }

		/// <summary>The bundle folders live under the data folder, whatever the address given.</summary>
		public static string BundleRoot { get { return Path.Combine(Engine.DataPath, "AssetBundles"); } }

		public void SetSourceAssetBundleDirectory(string relativePath)
		{
			m_BaseDownloadingURL = relativePath;
		}

		public void SetSourceAssetBundleURL(string url)
		{
			m_BaseDownloadingURL = url;
		}

		/// <summary>Bundle sizes are known locally; the callback runs at once.</summary>
		public void GetSizes(Action onDone)
		{
			if (onDone != null) onDone();
		}

		/// <summary>The prefab index is local; the callback runs at once.</summary>
		public void GetPrefabs(Action onDone)
		{
			if (onDone != null) onDone();
		}

		/// <summary>
		/// Loads the manifest: the list of bundle folders. Without a bundle folder the error
		/// callback runs and null is returned.
		/// </summary>
		public AssetBundleLoadManifestOperation Initialize(Action<string> onError = null)
		{
			if (!Directory.Exists(BundleRoot)) {
				if (onError != null) onError("no asset bundle folder at " + BundleRoot);
				return null;
			}
			m_Manifest = new TextAsset(string.Join("\n", Directory.GetDirectories(BundleRoot).Select(Path.GetFileName))) { name = "AssetBundleManifest" };
			return new AssetBundleLoadManifestOperation(m_Name, m_Manifest);
		}

		static string BundleName(string key)
		{
			int i = key.IndexOf(';');
			return (i >= 0 ? key.Substring(i + 1) : key).TrimEnd(';');
		}

		/// <summary>Loads a bundle folder into this manager (no-op when already loaded or missing).</summary>
		public AssetBundle LoadBundle(string bundleName)
		{
			string key = m_Name + ";" + bundleName;
			AssetBundle bundle;
			if (m_LoadedAssetBundles.TryGetValue(key, out bundle) && bundle != null)
				return bundle;
			string folder = Path.Combine(BundleRoot, bundleName);
			if (!Directory.Exists(folder))
				return null;
			bundle = AssetBundle.LoadFromFile(folder);
			if (bundle != null)
				m_LoadedAssetBundles[key] = bundle;
			return bundle;
		}

		public bool IsLoaded(string bundleName)
		{
			AssetBundle b;
			return m_LoadedAssetBundles.TryGetValue(m_Name + ";" + bundleName, out b) && b != null;
		}

		/// <summary>Unloads this manager's bundles whose "group;bundle" key is not in the list.</summary>
		public void UnloadAllExcept(List<string> keep, bool unloadAllObjects)
		{
			HashSet<string> kept = new HashSet<string>(keep);
			foreach (string key in m_LoadedAssetBundles.Keys.ToList()) {
				if (kept.Contains(key))
					continue;
				AssetBundle b = m_LoadedAssetBundles[key];
				if (b != null) b.Unload(unloadAllObjects);
				m_LoadedAssetBundles.Remove(key);
			}
		}

		public void UnloadAssetBundle(string bundleName, bool unloadAllObjects = false)
		{
			string key = m_Name + ";" + BundleName(bundleName);
			AssetBundle b;
			if (m_LoadedAssetBundles.TryGetValue(key, out b)) {
				if (b != null) b.Unload(unloadAllObjects);
				m_LoadedAssetBundles.Remove(key);
			}
		}

		/// <summary>Loads finish at once, so nothing is ever in progress.</summary>
		public List<AssetBundleLoadAssetOperationFull> GetAssetsInProgress(string assetName)
		{
			return new List<AssetBundleLoadAssetOperationFull>();
		}

		public int GetNumDownloadsInProgress() { return 0; }

		/// <summary>Finds the loaded bundle that holds an asset of that name, loading folders as needed.</summary>
		public AssetBundle FindBundleFor(string assetName)
		{
			foreach (AssetBundle b in m_LoadedAssetBundles.Values)
				if (b != null && b.Contains(assetName))
					return b;
			return null;
		}

		/// <summary>
		/// Loads a bundle by name ("bindata" or "group;bundle") into the group that owns it ("menus"
		/// when unnamed); the callback gets the finished operation.
		/// </summary>
		public static AssetBundleLoadOperation GetAssetBundle(string bundleName, Action<AssetBundleLoadOperation> onDone = null)
		{
			int i = bundleName.IndexOf(';');
			AssetBundleManager m = getInstance(i >= 0 ? bundleName.Substring(0, i) : "menus");
			AssetBundle b = m.LoadBundle(BundleName(bundleName));
			var op = new AssetBundleLoadDoneOperation { error = b == null ? "no bundle " + bundleName : null };
			if (onDone != null) onDone(op);
			return op;
		}

		/// <summary>Forgets every manager and unloads their bundles (restart).</summary>
		public static void Reset()
		{
			foreach (AssetBundleManager m in instances.Values)
				foreach (AssetBundle b in m.m_LoadedAssetBundles.Values)
					if (b != null) b.Unload(false);
			instances.Clear();
		}
	}
}
