/*
 * Opens the shared tooltip when a press that began on this element is released without dragging
 * and without the pointer leaving first. A custom tooltip set through SetCustomTooltip takes
 * precedence over m_TooltipID.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TooltipButton : MonoBehaviour, IEventSystemHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
	public string m_TooltipID = string.Empty;
	
	private GSTooltip m_CustomTooltip = null;
	private bool m_InTouch = false;

	public void SetCustomTooltip(string localizedHeaderText, string localizedInfoText, string icon = null) {
		m_CustomTooltip = new GSTooltip();
		m_CustomTooltip.localizedHeaderText = localizedHeaderText;
		m_CustomTooltip.localizedInfoText = localizedInfoText;
		m_CustomTooltip.image = icon;
	}

	public void OnPointerDown(PointerEventData eventData) {
		m_InTouch = true;
	}

	public void OnPointerExit(PointerEventData eventData) {
		m_InTouch = false;
	}

	public void OnPointerUp(PointerEventData eventData) {
		// A release with no press on this element, or one that follows a pointer exit, opens
		// nothing.
		if (!m_InTouch) {
			return;
		}
		m_InTouch = false;

		if (eventData.dragging) {
			return;
		}

		if (Tooltip.Get() == null) {
			Debug.LogError("TooltipButton.OnPointerUp: No tooltip to open.", null);
			return;
		}

		if (m_CustomTooltip == null) {
			Tooltip.Get().OpenTooltip(m_TooltipID);
		}
		else {
			Tooltip.Get().OpenTooltip(m_CustomTooltip);
		}
	}
}
