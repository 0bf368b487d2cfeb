// Stand-in for the Unity engine: textures, sprites and fonts (blank placeholders with a size, no pixels).
namespace UnityEngine {
	public class Texture : Object {
		public const int BlankSize = 64;
		public int width { get; set; } = BlankSize;
		public int height { get; set; } = BlankSize;
	}

	public class Texture2D : Texture {
		Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public sealed class Sprite : Object {
		Texture2D m_Texture;
		Rect? m_Rect;

		Sprite() { }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) {
			return new Sprite { m_Texture = texture, m_Rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
		}

		// A blank placeholder sprite gets a blank texture named after it.
		public Texture2D texture { get { return m_Texture ?? (m_Texture = new Texture2D(Texture.BlankSize, Texture.BlankSize) { name = name }); } }
		public Rect rect { get { return m_Rect ?? new Rect(0f, 0f, texture.width, texture.height); } }
		public Vector2 pivot { get; private set; } = new Vector2(Texture.BlankSize / 2f, Texture.BlankSize / 2f);
		public float pixelsPerUnit { get; private set; } = 100f;
	}

	public class Font : Object {
		public Font() { }
		public Font(string name) { this.name = name; }
	}
}
