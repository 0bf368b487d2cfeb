using UnityEngine;

namespace Core
{
	/// <summary>Small maths, layout and formatting helpers.</summary>
	public static class Util
	{
		public const float ASPECT_16_9 = 16f / 9f;
		public const float EPSILON = 0.0001f;
		public const float SUPER_LOW_PRECISION_EPSILON = 0.01f;
		public const float FRAMES_PER_SECOND = 30f;

		public static bool Approximately(float a, float b)
		{
			return Mathf.Abs(a - b) < EPSILON;
		}

		/// <summary>Digits grouped by threes with spaces: 1234567 → "1 234 567".</summary>
		public static string FormatNumber(long number)
		{
			return GameUtil.FormatNumber(number);
		}

		public static int SecondsToFrames(float seconds)
		{
			return Mathf.RoundToInt(seconds * FRAMES_PER_SECOND);
		}

		/// <summary>Sets the layer of the object and all its children.</summary>
		public static void SetLayer(GameObject go, string layerName)
		{
			int layer = LayerMask.NameToLayer(layerName);
			if (layer >= 0)
				SetLayer(go, layer);
		}

		public static void SetLayer(GameObject go, int layer)
		{
			if (go == null)
				return;
			go.layer = layer;
			foreach (Transform child in go.transform)
				SetLayer(child.gameObject, layer);
		}

		/// <summary>Scale factor of the canvas the transform is under (1 without one).</summary>
		public static float GetCanvasScale(this RectTransform rectTransform)
		{
			if (rectTransform == null)
				return 1f;
			Canvas canvas = rectTransform.GetComponentInParent<Canvas>();
			return canvas != null && canvas.scaleFactor > 0f ? canvas.scaleFactor : 1f;
		}

		/// <summary>The transform's rectangle in screen space, from its world corners.</summary>
		public static Rect ScreenRectForRectTransform(this RectTransform rectTransform)
		{
			if (rectTransform == null)
				return new Rect(0f, 0f, 0f, 0f);
			Vector3[] corners = new Vector3[4];
			rectTransform.GetWorldCorners(corners);
			float xMin = Mathf.Min(corners[0].x, corners[2].x), xMax = Mathf.Max(corners[0].x, corners[2].x);
			float yMin = Mathf.Min(corners[0].y, corners[2].y), yMax = Mathf.Max(corners[0].y, corners[2].y);
			return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
		}

		/// <summary>Straight lerp from a to b lifted by an arc of the given height (peak at t = 0.5).</summary>
		public static Vector3 LerpArc2(Vector3 a, Vector3 b, float arcHeight, float t)
		{
			Vector3 p = Vector3.LerpUnclamped(a, b, t);
			p.y += arcHeight * 4f * t * (1f - t);
			return p;
		}
	}
}

namespace DB.Core
{
	/// <summary>Inside namespace DB, "Core.Util" binds here; forwards to global Core.Util.</summary>
	public static class Util
	{
		public const float ASPECT_16_9 = global::Core.Util.ASPECT_16_9;
		public const float EPSILON = global::Core.Util.EPSILON;
		public const float SUPER_LOW_PRECISION_EPSILON = global::Core.Util.SUPER_LOW_PRECISION_EPSILON;

		public static bool Approximately(float a, float b) { return global::Core.Util.Approximately(a, b); }

		public static void SetLayer(GameObject go, string layerName) { global::Core.Util.SetLayer(go, layerName); }
	}
}
