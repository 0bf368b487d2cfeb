using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A data-driven scroll list: AddItems makes one row per entry from a prefab and hands the entry
/// to the row's IScrollBox2Item&lt;T&gt; component.
/// </summary>
public class ScrollBox2 : MonoBehaviour
{
	public interface IScrollBox2Item<T>
	{
		void SetData(T data, int index);
	}

	public ScrollRect m_ScrollRect;
	public RectTransform m_Content;

	readonly List<GameObject> m_Rows = new List<GameObject>();

	RectTransform Content
	{
		get
		{
			if (m_Content == null && m_ScrollRect != null)
				m_Content = m_ScrollRect.content;
			return m_Content != null ? m_Content : (RectTransform)transform;
		}
	}

	public int Count { get { return m_Rows.Count; } }

	public void AddItems<T>(IList<T> entries, GameObject prefab)
	{
		if (entries == null || prefab == null)
			return;
		for (int i = 0; i < entries.Count; i++)
		{
			GameObject row = Instantiate(prefab);
			row.transform.SetParent(Content, false);
			row.SetActive(true);
			foreach (MonoBehaviour mb in row.GetComponents<MonoBehaviour>())
			{
				IScrollBox2Item<T> item = mb as IScrollBox2Item<T>;
				if (item != null)
					item.SetData(entries[i], m_Rows.Count);
			}
			m_Rows.Add(row);
		}
	}

	public GameObject GetRow(int index)
	{
		return m_Rows[index];
	}

	public void Clear()
	{
		foreach (GameObject row in m_Rows)
			if (row != null)
				Destroy(row);
		m_Rows.Clear();
	}

	/// <summary>Scrolls so the row at index is at the top (vertical list).</summary>
	public void ScrollToIndex(int index)
	{
		if (m_ScrollRect == null || m_Rows.Count <= 1)
			return;
		index = Mathf.Clamp(index, 0, m_Rows.Count - 1);
		m_ScrollRect.verticalNormalizedPosition = 1f - (float)index / (m_Rows.Count - 1);
	}
}
