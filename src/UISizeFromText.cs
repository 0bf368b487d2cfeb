using UnityEngine;
using UnityEngine.UI;

/// <summary>Sizes its RectTransform's width to its Text's preferred width plus padding.</summary>
public class UISizeFromText : MonoBehaviour
{
	public Text m_Text;
	public float m_Padding = 20f;
	public float m_MinWidth = 0f;

	public void SetSizeFromText()
	{
		Text text = m_Text != null ? m_Text : GetComponentInChildren<Text>();
		RectTransform rt = GetComponent<RectTransform>();
		if (text == null || rt == null) return;
		float width = Mathf.Max(m_MinWidth, text.preferredWidth + m_Padding);
		rt.sizeDelta = new Vector2(width, rt.sizeDelta.y);
	}
}
