using UnityEngine;

/// <summary>The 3D window showing the hero offered by the daily rewards.</summary>
public class DailyRewardsHeroWindow : MonoBehaviour
{
	public Transform m_ModelAnchor;
	public GSCharacter m_Character { get; private set; }

	public void LoadHero(GSCharacter c)
	{
		m_Character = c;
		gameObject.SetActive(c != null);
	}
}
