// Stand-in for the Unity engine: UnityEngine.UI.CanvasScaler (scaling settings as plain state).
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour {
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
		public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
		public ScaleMode uiScaleMode { get; set; } = ScaleMode.ConstantPixelSize;
		public float referencePixelsPerUnit { get; set; } = 100f;
		/// <summary>
		/// Only stored; Unity's scaler applies it to the Canvas on each update.
		/// </summary>
		public float scaleFactor { get; set; } = 1f;
		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
		public ScreenMatchMode screenMatchMode { get; set; } = ScreenMatchMode.MatchWidthOrHeight;
		public float matchWidthOrHeight { get; set; }
		public float dynamicPixelsPerUnit { get; set; } = 1f;
	}
}
