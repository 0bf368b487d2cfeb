using System;
using UnityEngine;

namespace RectTransformExtensions
{
	public static class RectTransformExtension
	{
		public static void SetAnchors(this RectTransform rect, Vector2 min, Vector2 max, Vector2 pivot)
		{
			rect.anchorMin = min;
			rect.anchorMax = max;
			rect.pivot = pivot;
		}
	}
}

public static class TransformExtensions
{
	/// <summary>
	/// Calls the action on the transform and then on every descendant, depth first.
	/// </summary>
	public static void ApplyRecursively(this Transform transform, Action<Transform> action)
	{
		if (transform == null)
			return;
		action(transform);
		for (int i = 0; i < transform.childCount; i++)
			transform.GetChild(i).ApplyRecursively(action);
	}
}
