// Stand-in for the Unity engine: renderers, meshes, materials, shaders and lightmaps (state only).
using System.Collections.Immutable;
using System.Linq;

namespace UnityEngine {
	public class Shader : Object {
		Shader() { }
		/// <summary>
		/// This always returns a new shader with the given name. Unity's Shader.Find returns null
		/// when no shader has that name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	// Properties live in an immutable map, so a shallow copy (Instantiate) never shares later changes.
	public class Material : Object {
		ImmutableDictionary<string, object> m_Props = ImmutableDictionary<string, object>.Empty;

		Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { name = source.name; shader = source.shader; m_Props = source.m_Props; renderQueue = source.renderQueue; }

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = -1;
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		T Get<T>(string key, T fallback) { return m_Props.TryGetValue(key, out object v) && v is T t ? t : fallback; }
		void Set(string key, object value) { m_Props = m_Props.SetItem(key, value); }

		public bool HasProperty(string name) { return m_Props.ContainsKey(name); }
		public void SetFloat(string name, float value) { Set(name, value); }
		public float GetFloat(string name) { return Get(name, 0f); }
		public void SetInt(string name, int value) { Set(name, (float)value); }
		public int GetInt(string name) { return (int)Get(name, 0f); }
		public void SetColor(string name, Color value) { Set(name, value); }
		public Color GetColor(string name) { return Get(name, name == "_Color" ? Color.white : default(Color)); }
		public void SetTexture(string name, Texture value) { Set(name, value); }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
	}

	public class Renderer : Component {
		Material[] m_Materials = new Material[0];
		int m_InstancedFor;  // instance id of the renderer whose materials are its own copies

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }

		public Material sharedMaterial {
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; else m_Materials = (Material[])m_Materials.Clone(); m_Materials[0] = value; }
		}
		public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); } }

		// As in Unity, reading material(s) gives this renderer its own copies the first time.
		public Material material {
			get { Instance(); return sharedMaterial; }
			set { sharedMaterial = value; m_InstancedFor = GetInstanceID(); }
		}
		public Material[] materials {
			get { Instance(); return sharedMaterials; }
			set { sharedMaterials = value; m_InstancedFor = GetInstanceID(); }
		}
		void Instance() {
			if (m_InstancedFor == GetInstanceID()) return;
			m_InstancedFor = GetInstanceID();
			m_Materials = m_Materials.Select(m => Alive(m) ? new Material(m) { name = m.name + " (Instance)" } : m).ToArray();
		}
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer {
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class Mesh : Object { }

	public class MeshFilter : Component {
		public Mesh sharedMesh { get; set; }
		/// <summary>
		/// When a shared mesh is set, this returns that same object. Unity's MeshFilter.mesh
		/// instead gives the filter its own copy of the shared mesh, so edits here also change the
		/// shared mesh.
		/// </summary>
		public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh { name = name }); } set { sharedMesh = value; } }
	}

	public sealed class LightmapData {
		public Texture2D lightmapNear { get; set; }
		public Texture2D lightmapFar { get; set; }
	}

	public static class LightmapSettings {
		static LightmapSettings() { Engine.WorldReset += () => { lightmaps = new LightmapData[0]; lightmapsMode = LightmapsMode.NonDirectional; }; }
		public static LightmapData[] lightmaps { get { return s_Lightmaps; } set { s_Lightmaps = value ?? new LightmapData[0]; } }
		static LightmapData[] s_Lightmaps = new LightmapData[0];
		public static LightmapsMode lightmapsMode { get; set; } = LightmapsMode.NonDirectional;
	}
}
