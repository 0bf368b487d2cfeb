// Stand-in for the Unity engine: UnityEngine.UI mesh effects, masks and the graphic raycaster (settings as plain state; no drawing, no hits).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public abstract class BaseMeshEffect : UIBehaviour {
		protected Graphic graphic { get { return GetComponent<Graphic>(); } }
	}

	public class Shadow : BaseMeshEffect {
		public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
		public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
		public bool useGraphicAlpha { get; set; } = true;
	}

	public class Outline : Shadow { }

	[RequireComponent(typeof(RectTransform))]
	public class Mask : UIBehaviour {
		public bool showMaskGraphic { get; set; } = true;
		public Graphic graphic { get { return GetComponent<Graphic>(); } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public virtual bool MaskEnabled() { return IsActive() && graphic != null; }
	}

	[RequireComponent(typeof(RectTransform))]
	public class RectMask2D : UIBehaviour {
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : UIBehaviour {
		public enum BlockingObjects { None, TwoD, ThreeD, All }
		public bool ignoreReversedGraphics { get; set; } = true;
		public BlockingObjects blockingObjects { get; set; } = BlockingObjects.None;
		/// <summary>
		/// resultAppendList is left as passed in, so an EventSystem raycast through this component
		/// never finds a UI element under the pointer.
		/// </summary>
		public virtual void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
	}
}
