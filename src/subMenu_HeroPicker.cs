using UnityEngine;

/// <summary>
/// Team picker shown before a map battle (or a PvP battle in PvP mode): the mission picked on the
/// map and the property panel of its enemies.
/// </summary>
public class subMenu_HeroPicker : MonoBehaviour
{
	public static readonly int INVALID_ID = -1;
	public static readonly int MAX_UNITS = 4;
	public static readonly int MAX_SELECTABLE_UNITS = 4;

	public menu_Map.MapLocation.Mission m_SelectedMission;
	public GameObject m_OpponentPropertiesPanel;

	[SerializeField] private bool m_IsPvpMode;

	public bool IsPVPMode()
	{
		return m_IsPvpMode;
	}

	public void SetPVPMode(bool pvp)
	{
		m_IsPvpMode = pvp;
	}

	/// <summary>
	/// Shows the enemy property panel when a mission is picked outside PvP.
	/// </summary>
	public void SetupOpponentProperties()
	{
		if (m_OpponentPropertiesPanel != null)
			m_OpponentPropertiesPanel.SetActive(!m_IsPvpMode && m_SelectedMission != null);
	}
}
