// Stand-in for the Unity engine: Resources, TextAsset, AssetBundle and blank art placeholders, read from data/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine {
	public class TextAsset : Object {
		readonly byte[] m_Bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(string name, byte[] bytes) { this.name = name; m_Bytes = bytes; }
		public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
		public byte[] bytes { get { return m_Bytes; } }
		public override string ToString() { return text; }
	}

	public class ScriptableObject : Object {
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type) {
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Placeholders.FillPlain(so);
			return so;
		}
	}

	// Loads assets from a folder: TextAssets from .json/.txt/.bytes files, prefabs from the host's table,
	// art as blank placeholders named after the asset.
	internal static class AssetLoader {
		static readonly string[] s_TextExt = { ".json", ".txt", ".bytes", ".csv", ".xml" };

		// An untyped load of art tells its kind by the folder it sits in.
		static readonly (string folder, Type type)[] s_ArtFolders = {
			("material", typeof(Material)), ("sprite", typeof(Sprite)), ("texture", typeof(Texture2D)), ("audio", typeof(AudioClip)), ("sound", typeof(AudioClip))
		};

		internal static Object Load(string folder, string path, Type type) {
			if (type == null || type == typeof(Object)) {
				string dir = (Path.GetDirectoryName(path) ?? "").ToLowerInvariant();
				type = s_ArtFolders.Where(a => dir.Contains(a.folder)).Select(a => a.type).FirstOrDefault() ?? typeof(Object);
			}
			string shortName = Path.GetFileNameWithoutExtension(path);
			if (type == typeof(TextAsset) || type == typeof(Object)) {
				string file = FindFile(folder, path);
				if (file != null) return new TextAsset(shortName, File.ReadAllBytes(file));
				if (type == typeof(TextAsset)) return null;
			}
			if (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type)) {
				GameObject prefab = Engine.PrefabBuilder?.Invoke(path) ?? Engine.PrefabBuilder?.Invoke(shortName);
				// A prefab with nothing behind it comes back as a blank placeholder in this stub,
				// unlike Unity, which gives null when no asset exists at the path.
				if (prefab == null) prefab = Placeholders.BlankPrefab(shortName);
				if (typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
				return prefab;
			}
			// Any concrete art type comes back as a fresh, empty, named instance even when no file
			// exists, unlike Unity, which gives null.
			if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract) {
				Object art = (Object)Activator.CreateInstance(type, true);
				art.name = shortName;
				return art;
			}
			return null;
		}

		internal static string FindFile(string folder, string path) {
			if (!Directory.Exists(folder)) return null;
			string basePath = Path.Combine(folder, path.Replace('\\', '/'));
			if (File.Exists(basePath) && s_TextExt.Contains(Path.GetExtension(basePath).ToLowerInvariant())) return basePath;
			foreach (string ext in s_TextExt) if (File.Exists(basePath + ext)) return basePath + ext;
			// case-insensitive fallback
			string dir = Path.GetDirectoryName(basePath);
			string file = Path.GetFileName(basePath);
			if (!Directory.Exists(dir)) return null;
			return Directory.GetFiles(dir).FirstOrDefault(f => s_TextExt.Contains(Path.GetExtension(f).ToLowerInvariant())
				&& string.Equals(Path.GetFileNameWithoutExtension(f), file, StringComparison.OrdinalIgnoreCase));
		}
	}

	public static class Resources {
		static string Root { get { return Path.Combine(Engine.DataPath, "Resources"); } }
		public static Object Load(string path) { return AssetLoader.Load(Root, path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance) { return AssetLoader.Load(Root, path, systemTypeInstance); }
		public static T Load<T>(string path) where T : Object { return AssetLoader.Load(Root, path, typeof(T)) as T; }
		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		public static ResourceRequest LoadAsync(string path, Type type) {
			var r = new ResourceRequest { m_Asset = AssetLoader.Load(Root, path, type) };
			r.Finish();
			return r;
		}
		public static T[] LoadAll<T>(string path) where T : Object {
			string dir = Path.Combine(Root, path);
			if (!Directory.Exists(dir)) return new T[0];
			return Directory.GetFiles(dir).Select(f => Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(f)))).Where(a => a != null).ToArray();
		}
		/// <summary>
		/// Does nothing in this stub, unlike Unity, which unloads the asset from memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }
	}

	// An asset bundle is a folder of data/AssetBundles/<bundle>, or a file naming its assets one a line
	// (prefabs among them built from the host's table).
	public class AssetBundle : Object {
		internal string m_Folder;
		HashSet<string> m_Names;
		static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();

		internal static AssetBundle FromFolder(string folder) {
			if (!Directory.Exists(folder)) return null;
			var b = new AssetBundle { m_Folder = folder };
			b.name = Path.GetFileName(folder.TrimEnd('/', '\\'));
			s_Loaded.Add(b);
			return b;
		}
		internal static AssetBundle FromFile(string file) {
			var b = new AssetBundle { m_Folder = file, m_Names = new HashSet<string>(File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0)) };
			b.name = Path.GetFileName(file);
			s_Loaded.Add(b);
			return b;
		}
		public static AssetBundle LoadFromFile(string path) {
			if (Directory.Exists(path)) return FromFolder(path);
			if (File.Exists(path)) return FromFile(path);
			return FromFolder(Path.Combine(Engine.DataPath, "AssetBundles", Path.GetFileName(path)));
		}
		public static AssetBundleCreateRequest LoadFromFileAsync(string path) {
			var r = new AssetBundleCreateRequest { m_Bundle = LoadFromFile(path) };
			r.Finish();
			return r;
		}
		/// <summary>
		/// Always gives null in this stub, unlike Unity, which builds a bundle from the given
		/// bytes.
		/// </summary>
		public static AssetBundle LoadFromMemory(byte[] binary) { return null; }
		public static AssetBundle[] GetAllLoadedAssetBundles() { return s_Loaded.Where(Alive).ToArray(); }
		/// <summary>
		/// Ignores unloadAllObjects and only forgets the bundles here, without marking them
		/// unloaded, unlike Unity, which unloads every bundle.
		/// </summary>
		public static void UnloadAllAssetBundles(bool unloadAllObjects) { s_Loaded.Clear(); }

		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
		public Object LoadAsset(string name, Type type) { return m_Names == null || m_Names.Contains(name) ? AssetLoader.Load(m_Folder, name, type) : null; }
		public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
		public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }
		public AssetBundleRequest LoadAssetAsync(string name, Type type) {
			var r = new AssetBundleRequest { m_Asset = LoadAsset(name, type) };
			r.Finish();
			return r;
		}
		public Object[] LoadAllAssets() {
			return Directory.GetFiles(m_Folder).Select(f => LoadAsset(Path.GetFileNameWithoutExtension(f))).Where(a => a != null).ToArray();
		}
		public T[] LoadAllAssets<T>() where T : Object {
			return Directory.GetFiles(m_Folder).Select(f => LoadAsset<T>(Path.GetFileNameWithoutExtension(f))).Where(a => a != null).ToArray();
		}
		/// <summary>
		/// Gives lowercased bare file names here, unlike Unity, which gives the lowercased asset
		/// paths.
		/// </summary>
		public string[] GetAllAssetNames() { return Directory.GetFiles(m_Folder).Select(f => Path.GetFileName(f).ToLowerInvariant()).ToArray(); }
		public bool Contains(string name) { return AssetLoader.FindFile(m_Folder, name) != null; }
		public void Unload(bool unloadAllLoadedObjects) { s_Loaded.Remove(this); m_Destroyed = true; }
	}
}
