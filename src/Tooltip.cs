/*
 * Shows one shared tooltip panel next to the mouse. OpenTooltip, given an ID or a tooltip record,
 * only queues the tooltip. The next Update fills in the text, and the sprite when there is one,
 * then sizes and positions the panel, zoops it in and clears the queue. Any frame with a left
 * mouse press or an Escape release zoops the panel out. The static instance returned by Get is set
 * in Awake and cleared in OnDestroy.
 */
using Core;
using UnityEngine;
using UnityEngine.UI;

public class Tooltip : MonoBehaviour
{
	public ZoopAnimation m_MainPanel = null;
	[Space]
	public Text m_FullHeaderText = null;
	public Text m_FullInfoText = null;

	public Text m_SectionalHeaderText = null;
	public Text m_SectionalInfoText = null;
	public SpriteSwapper m_SpriteSwapper;

	public VerticalLayoutGroup m_VerticalLayoutGroup;
	
	private RectTransform m_RectTransform = null;

	private GSTooltip m_TooltipToDisplay = null;

	private static Tooltip s_Singleton = null;
	public static Tooltip Get() {
		return s_Singleton;
	}

	
	public void OpenTooltip(string tooltipID) {
		// ByID returns null for an unknown ID, so that case is logged and nothing is queued.
		GSTooltip tooltip = GSStaticData<GSTooltip>.ByID(tooltipID);
		if (tooltip == null) {
			Debug.LogError(string.Format("Tooltip.OpenTooltip: Tooltip id \"{0}\" on GameObject {1} does not exist in the tooltip database.", tooltipID, gameObject.name), gameObject);
			return;
		}
		OpenTooltip(tooltip);
	}
	
	public void OpenTooltip(GSTooltip tooltip) {
		m_TooltipToDisplay = tooltip;
	}

	private void DisplayTooltip() {
		// With no image, the full-width texts are centred with 16 px left padding. With an image,
		// the sectional texts are left-aligned with 120 px padding, which leaves room for the
		// sprite.
		if (string.IsNullOrEmpty(m_TooltipToDisplay.image)) {
			m_FullHeaderText.gameObject.SetActive(true);
			m_FullInfoText.gameObject.SetActive(true);
			m_SectionalHeaderText.gameObject.SetActive(false);
			m_SectionalInfoText.gameObject.SetActive(false);
			m_SpriteSwapper.gameObject.SetActive(false);
			m_VerticalLayoutGroup.childAlignment = TextAnchor.MiddleCenter;
			m_VerticalLayoutGroup.padding.left = 16;
			m_FullHeaderText.text = m_TooltipToDisplay.localizedHeaderText;
			m_FullInfoText.text = m_TooltipToDisplay.localizedInfoText;
		}
		else {
			m_FullHeaderText.gameObject.SetActive(false);
			m_FullInfoText.gameObject.SetActive(false);
			m_SectionalHeaderText.gameObject.SetActive(true);
			m_SectionalInfoText.gameObject.SetActive(true);
			m_SpriteSwapper.gameObject.SetActive(true);
			m_VerticalLayoutGroup.childAlignment = TextAnchor.MiddleLeft;
			m_VerticalLayoutGroup.padding.left = 120;
			m_SectionalHeaderText.text = m_TooltipToDisplay.localizedHeaderText;
			m_SectionalInfoText.text = m_TooltipToDisplay.localizedInfoText;
			m_SpriteSwapper.SetSprite(m_TooltipToDisplay.image, false);
		}

		if (m_RectTransform == null) {
			m_RectTransform = GetComponent<RectTransform>();
		}

		float scale = Util.GetCanvasScale(m_RectTransform);

		// Turning the panel on and forcing a canvas update makes the layout compute the panel's
		// rect for the new text before the clamp below reads its size. The panel is switched off
		// again before the zoop-in starts.
		m_MainPanel.gameObject.SetActive(true);
		Canvas.ForceUpdateCanvases();
		m_MainPanel.gameObject.SetActive(false);

		RectTransform mainPanelRectTransform = m_MainPanel.GetComponent<RectTransform>();
		// The mouse position is divided by the canvas scale to get canvas units, then clamped to
		// keep the panel on screen. For example, with scale 2, mouse (1000, 300), a 1920x1080
		// screen and a 400x200 panel: x = 495, clamped to [402, 958], stays 495; y = 155, clamped
		// to [2, 338], stays 155.
		m_RectTransform.anchoredPosition = new Vector2(
										Mathf.Clamp(Input.mousePosition.x / scale - 5, mainPanelRectTransform.rect.width + 2, Screen.width / scale - 2),
										Mathf.Clamp(Input.mousePosition.y / scale + 5, 2, Screen.height / scale - mainPanelRectTransform.rect.height - 2)
										);

		m_MainPanel.ZoopEvent(true);

		// Clearing the queue stops Update from laying the tooltip out again on every frame.
		m_TooltipToDisplay = null;
	}

	private void Awake() {
		s_Singleton = this;
		m_MainPanel.gameObject.SetActive(false);
	}

	private void OnDestroy() {
		s_Singleton = null;
	}

	private void Update() {
		if(Input.GetMouseButtonDown(0) || Input.GetKeyUp(KeyCode.Escape)) {
			m_MainPanel.ZoopEvent(false);
		}

		// This runs after the close check, so a tooltip queued in the same frame as a click is
		// still shown.
		if (m_TooltipToDisplay != null) {
			DisplayTooltip();
		}
	}
}
