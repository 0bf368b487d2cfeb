/*
 * Each time it is enabled, resets the panel to unit scale and its image to opaque white, then
 * plays a short DOTween shake-scale on it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class ToolTipAnimated : GameMenu
{
	[SerializeField]
	private RectTransform m_RectTransform = null;
	private bool closingAnimPlaying;
	
	private void OnEnable()
	{
		closingAnimPlaying = false;
		m_RectTransform.localScale = Vector3.one;
		m_RectTransform.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
		m_RectTransform.DOShakeScale(0.3f, 0.2f, 10, 90f);
	}

	private void CloseTooltip() {
		CloseMenu();
	}
}
