/*
 * Tracks the rows it parents under a scroll view's content, destroys them on Clear, and sets the
 * scroll position. The content rect is found lazily from the ScrollRect, or is this object's own
 * RectTransform when neither is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>A scroll list: rows are parented under the ScrollRect's content.</summary>
public class ScrollBox : MonoBehaviour
{
	public ScrollRect m_ScrollRect;
	public RectTransform m_Content;

	readonly List<RectTransform> m_Items = new List<RectTransform>();

	RectTransform Content
	{
		get
		{
			if (m_Content == null && m_ScrollRect != null)
				m_Content = m_ScrollRect.content;
			// The cast assumes this object has a RectTransform, as UI objects do.
			return m_Content != null ? m_Content : (RectTransform)transform;
		}
	}

	public void AddItem(RectTransform item)
	{
		if (item == null)
			return;
		// false keeps the row's local layout values instead of preserving its world position.
		item.SetParent(Content, false);
		m_Items.Add(item);
	}

	public void Clear()
	{
		foreach (RectTransform item in m_Items)
			if (item != null)
				Destroy(item.gameObject);
		// Emptied after destroying, so GetCount is 0 even for rows that were already destroyed
		// elsewhere.
		m_Items.Clear();
	}

	public int GetCount()
	{
		return m_Items.Count;
	}

	public RectTransform GetItem(int index)
	{
		// Throws for an index outside 0..GetCount()-1.
		return m_Items[index];
	}

	public void ScrollToNormalized(Vector2 position)
	{
		if (m_ScrollRect != null)
			m_ScrollRect.normalizedPosition = position;
	}
}
