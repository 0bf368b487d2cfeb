using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Where and what a tutorial slide caption shows (text is a loc key).
/// </summary>
[System.Serializable]
public class UITutorialLabelData
{
	public string text;
	public Vector2 anchoredPosition;
	public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
	public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
	public Vector2 pivot = new Vector2(0.5f, 0.5f);
	public Vector2 size;
	public float delay;
}

/// <summary>
/// A caption placed over a tutorial slide; shown after its delay, destroyed by the step that made it.
/// </summary>
public class UITutorialLabel : MonoBehaviour
{
	[SerializeField] private Text m_Text;
	[SerializeField] private GameObject m_Content;

	private float m_ShowAt;

	public static UITutorialLabel StartTutorialLabel(UITutorialLabel prefab, Transform parent, UITutorialLabelData labelData)
	{
		UITutorialLabel label = Instantiate(prefab, parent, false);
		label.gameObject.SetActive(true);
		label.Setup(labelData);
		return label;
	}

	public void Setup(UITutorialLabelData data)
	{
		if (data == null)
			return;
		RectTransform rect = GetComponent<RectTransform>();
		if (rect != null)
		{
			rect.anchorMin = data.anchorMin;
			rect.anchorMax = data.anchorMax;
			rect.pivot = data.pivot;
			rect.anchoredPosition = data.anchoredPosition;
			if (data.size != Vector2.zero)
				rect.sizeDelta = data.size;
		}
		if (m_Text != null && !string.IsNullOrEmpty(data.text))
			LocUtil.LocalizeAndAssignText(m_Text, data.text);
		m_ShowAt = Time.time + data.delay;
		if (m_Content != null)
			m_Content.SetActive(data.delay <= 0f);
	}

	private void Update()
	{
		if (m_Content != null && !m_Content.activeSelf && Time.time >= m_ShowAt)
			m_Content.SetActive(true);
	}
}
