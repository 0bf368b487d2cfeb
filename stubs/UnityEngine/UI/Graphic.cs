// Stand-in for the Unity engine: UnityEngine.UI.Graphic and MaskableGraphic (colour, material and flags as plain state; no drawing).
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	[RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour {
		static Material s_DefaultUI;
		static Texture2D s_WhiteTexture;
		Color m_Color = Color.white;
		Material m_Material;

		public static Material defaultGraphicMaterial {
			get { return s_DefaultUI ?? (s_DefaultUI = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" }); }
		}
		protected static Texture2D s_WhiteTexture2D {
			get { return s_WhiteTexture ?? (s_WhiteTexture = new Texture2D(4, 4) { name = "UnityWhite" }); }
		}

		public virtual Color color {
			get { return m_Color; }
			set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); }
		}
		public bool raycastTarget { get; set; } = true;
		/// <summary>
		/// Always -1 here, while Unity returns the CanvasRenderer's absolute depth, which is -1
		/// only when the graphic is not being drawn.
		/// </summary>
		public int depth { get { return -1; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
		public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>(); } }

		public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }
		public virtual Material material {
			get { return m_Material != null ? m_Material : defaultMaterial; }
			set { if (m_Material == value) return; m_Material = value; SetMaterialDirty(); }
		}
		public virtual Material materialForRendering { get { return material; } }
		public virtual Texture mainTexture { get { return s_WhiteTexture2D; } }

		public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
		public virtual void SetLayoutDirty() { }
		/// <summary>
		/// The dirty markers do nothing here; in Unity they queue the graphic for a layout, vertex
		/// or material rebuild before the canvas is drawn.
		/// </summary>
		public virtual void SetVerticesDirty() { }
		public virtual void SetMaterialDirty() { }
		public virtual void SetNativeSize() { }
		public Rect GetPixelAdjustedRect() { return rectTransform != null ? rectTransform.rect : new Rect(); }

		// Cross-fades act on the CanvasRenderer's colour, as in Unity, and land on the end value at once.
		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) {
			CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
		}
		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB) {
			CanvasRenderer r = canvasRenderer;
			if (r == null || (!useRGB && !useAlpha)) return;
			Color c = r.GetColor();
			if (useRGB) { c.r = targetColor.r; c.g = targetColor.g; c.b = targetColor.b; }
			if (useAlpha) c.a = targetColor.a;
			r.SetColor(c);
		}
		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) {
			CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);
		}
	}

	public abstract class MaskableGraphic : Graphic {
		public bool maskable { get; set; } = true;
		public virtual void RecalculateClipping() { }
		public virtual void RecalculateMasking() { }
	}
}
