// Stand-in for the Unity engine: UnityEngine.UI.Image and RawImage (sprite, fill and texture settings as plain state; no drawing).
namespace UnityEngine.UI {
	public class Image : MaskableGraphic {
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

		Sprite m_Sprite, m_OverrideSprite;
		float m_FillAmount = 1f;

		public Sprite sprite { get { return m_Sprite; } set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); } }
		public Sprite overrideSprite { get { return activeSprite; } set { if (m_OverrideSprite == value) return; m_OverrideSprite = value; SetAllDirty(); } }
		Sprite activeSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } }
		public Type type { get; set; } = Type.Simple;
		public bool preserveAspect { get; set; }
		public bool fillCenter { get; set; } = true;
		public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
		public bool fillClockwise { get; set; } = true;
		public int fillOrigin { get; set; }
		public float alphaHitTestMinimumThreshold { get; set; }
		/// <summary>
		/// Always false, while Unity reports whether the active sprite has a nonzero border.
		/// </summary>
		public bool hasBorder { get { return false; } }
		/// <summary>
		/// Divides by a fixed 100; Unity divides by the parent Canvas's referencePixelsPerUnit and
		/// falls back to 100 only when there is no canvas.
		/// </summary>
		public float pixelsPerUnit { get { return activeSprite != null ? activeSprite.pixelsPerUnit / 100f : 1f; } }

		public override Texture mainTexture {
			get {
				if (activeSprite != null) return activeSprite.texture;
				Material m = material;
				return m != null && m.mainTexture != null ? m.mainTexture : s_WhiteTexture2D;
			}
		}
		public virtual float preferredWidth { get { return activeSprite != null ? activeSprite.rect.width / pixelsPerUnit : 0f; } }
		public virtual float preferredHeight { get { return activeSprite != null ? activeSprite.rect.height / pixelsPerUnit : 0f; } }

		public override void SetNativeSize() {
			RectTransform rt = rectTransform;
			if (activeSprite == null || rt == null) return;
			rt.anchorMax = rt.anchorMin;
			rt.sizeDelta = new Vector2(preferredWidth, preferredHeight);
			SetAllDirty();
		}
	}

	public class RawImage : MaskableGraphic {
		Texture m_Texture;
		public Texture texture { get { return m_Texture; } set { if (m_Texture == value) return; m_Texture = value; SetMaterialDirty(); } }
		public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public override Texture mainTexture {
			get {
				if (m_Texture != null) return m_Texture;
				Material m = material;
				return m != null && m.mainTexture != null ? m.mainTexture : s_WhiteTexture2D;
			}
		}
		public override void SetNativeSize() {
			RectTransform rt = rectTransform;
			if (m_Texture == null || rt == null) return;
			rt.anchorMax = rt.anchorMin;
			rt.sizeDelta = new Vector2(m_Texture.width * uvRect.width, m_Texture.height * uvRect.height);
		}
	}
}
