using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Put on a tutorial-gated UI element: registers with UITutorialStateManager under MyUIType and
/// applies the interactable and glow states it is given. Outside a tutorial the element stays
/// usable, as the manager's enabled set starts empty.
/// </summary>
public class UITutorialStateHandler : MonoBehaviour
{
	[SerializeField] private UITutorialType m_UIType;
	[SerializeField] private Selectable m_Target;
	[SerializeField] private GameObject m_Glow;

	private bool m_CheckedIn;

	public UITutorialType MyUIType { get { return m_UIType; } }

	private Selectable Target
	{
		get
		{
			if (m_Target == null)
				m_Target = GetComponent<Selectable>();
			return m_Target;
		}
	}

	private void OnEnable()
	{
		CheckIn();
		UITutorialStateManager manager = Singleton<UITutorialStateManager>.Instance;
		SetInteractableState(!IntroTutorialManager.isTutorial || manager.IsEnabled(m_UIType));
		SetGlowing(manager.IsGlowing(m_UIType));
	}

	private void OnDisable()
	{
		CheckOut();
	}

	private void OnDestroy()
	{
		CheckOut();
	}

	/// <summary>
	/// Re-registers under the new type and takes on that type's current state.
	/// </summary>
	public void SetUIType(UITutorialType uiType)
	{
		if (uiType == m_UIType)
			return;
		bool wasCheckedIn = m_CheckedIn;
		CheckOut();
		m_UIType = uiType;
		if (wasCheckedIn || isActiveAndEnabled)
		{
			CheckIn();
			UITutorialStateManager manager = Singleton<UITutorialStateManager>.Instance;
			SetInteractableState(!IntroTutorialManager.isTutorial || manager.IsEnabled(m_UIType));
			SetGlowing(manager.IsGlowing(m_UIType));
		}
	}

	/// <summary>A button its level locks (PlayerLevelUnlock) stays locked.</summary>
	public void SetInteractableState(bool enabled)
	{
		if (Target != null)
			Target.interactable = enabled && GetComponents<PlayerLevelUnlock>().All(l => l.ShouldBeEnabled());
	}

	public void SetGlowing(bool glowing)
	{
		if (m_Glow != null)
			m_Glow.SetActive(glowing);
	}

	/// <summary>
	/// Passes on a click the tutorial overlay caught for this element.
	/// </summary>
	public void InvokeClickTargetButton()
	{
		Button button = Target as Button;
		if (button != null)
		{
			if (button.interactable)
				button.onClick.Invoke();
			return;
		}
		Toggle toggle = Target as Toggle;
		if (toggle != null && toggle.interactable)
			toggle.isOn = !toggle.isOn;
	}

	private void CheckIn()
	{
		if (m_CheckedIn)
			return;
		Singleton<UITutorialStateManager>.Instance.CheckIn(this);
		m_CheckedIn = true;
	}

	private void CheckOut()
	{
		if (!m_CheckedIn)
			return;
		m_CheckedIn = false;
		Singleton<UITutorialStateManager>.Instance.CheckOut(this);
	}
}
