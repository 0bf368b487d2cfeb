using UnityEngine;

/// <summary>
/// Where a tutorial step puts the general arrow and its caption (arrowText is a loc key; a zero
/// arrowTextAnchoredPos means the default place above the arrow).
/// </summary>
[System.Serializable]
public class TipArrowData
{
	public Vector2 arrowAnchorPos;
	public Vector2 arrowAnchorMin = new Vector2(0.5f, 0.5f);
	public Vector2 arrowAnchorMax = new Vector2(0.5f, 0.5f);
	public Vector2 arrowAnchorPivot = new Vector2(0.5f, 0f);
	public Vector2 arrowTextAnchoredPos;
	public string arrowText;
}
