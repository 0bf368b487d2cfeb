/*
 * Serializable group of the scene references for one hero slot window: camera, anchor, background,
 * info window, rank, power, empty icon, clear button and spinner.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class MapHeroWindow {
	public Camera m_Camera = null;
	public Transform m_HeroAnchor = null;
	public Image m_Background = null;
    public GameObject m_InfoWindow = null;
	public RankStars m_Rank = null;
	public Text m_PowerText = null;

	public GameObject m_EmptyIcon = null;	// Icon size will vary depending on the heroAnchor scale.
	public Core.UI.ButtonBehaviour m_ClearButton = null;

	public ZoopAnimation m_LoadingSpinner = null;
}
