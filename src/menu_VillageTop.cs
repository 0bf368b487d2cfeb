/*
 * Shows or hides the whole top bar and each of its sections in one call. Any section left
 * unassigned is skipped.
 */
using UnityEngine;

/// <summary>
/// The village's top bar sections; menus choose which show (VillageManager.SetTopVisible).
/// </summary>
public class menu_VillageTop : MonoBehaviour
{
	public GameObject m_Username;
	public GameObject m_Currency;
	public GameObject m_Options;
	public GameObject m_PVEStamina;
	public GameObject m_Chat;
	public GameObject m_Back;
	public GameObject m_QuickLoot;

	public void Setup(bool visible, bool showUsername, bool showCurrency, bool showOptions, bool showPVEStam, bool showChat, bool showBack, bool showQuickLoot)
	{
		// Sections are still set while the bar itself is hidden, so they are already right when it
		// is shown again.
		gameObject.SetActive(visible);
		Show(m_Username, showUsername);
		Show(m_Currency, showCurrency);
		Show(m_Options, showOptions);
		Show(m_PVEStamina, showPVEStam);
		Show(m_Chat, showChat);
		Show(m_Back, showBack);
		Show(m_QuickLoot, showQuickLoot);
	}

	static void Show(GameObject go, bool b)
	{
		if (go != null)
			go.SetActive(b);
	}
}
