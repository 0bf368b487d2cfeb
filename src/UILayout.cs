/*
 * ApplyLayout places the active RectTransform children one after another from the anchor, to the
 * right or downward, and then stretches this object along that axis to fit them.
 */
using UnityEngine;

/// <summary>Lays its active children out in a row or column with spacing (run on demand).</summary>
public class UILayout : MonoBehaviour
{
	public bool m_Vertical = false;
	public float m_Spacing = 0f;
	public Vector2 m_ItemSize = new Vector2(100f, 100f);

	public void ApplyLayout()
	{
		RectTransform self = transform as RectTransform;
		int n = 0;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf)
				continue;
			RectTransform rt = child as RectTransform;
			if (rt == null)
				continue;
			// A child whose size is zero on both axes uses m_ItemSize instead.
			Vector2 size = rt.sizeDelta.x > 0 || rt.sizeDelta.y > 0 ? rt.sizeDelta : m_ItemSize;
			// The offset multiplies this child's own size by its order, so the third item of width
			// 80 with spacing 10 sits at 2 × 90 = 180.
			float offset = n * ((m_Vertical ? size.y : size.x) + m_Spacing);
			rt.anchoredPosition = m_Vertical ? new Vector2(0f, -offset) : new Vector2(offset, 0f);
			n++;
		}
		if (self != null && n > 0)
		{
			// The total uses m_ItemSize, not each child's size. Three items of 100 with spacing 10
			// give 3 × 110 − 10 = 320.
			float total = n * ((m_Vertical ? m_ItemSize.y : m_ItemSize.x) + m_Spacing) - m_Spacing;
			self.sizeDelta = m_Vertical ? new Vector2(self.sizeDelta.x, total) : new Vector2(total, self.sizeDelta.y);
		}
	}
}
