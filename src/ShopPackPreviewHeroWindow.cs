using UnityEngine;

/// <summary>The 3D window showing the hero inside a previewed shop pack.</summary>
public class ShopPackPreviewHeroWindow : MonoBehaviour
{
	public Transform m_ModelAnchor;
	public GSCharacter m_Character { get; private set; }

	public void LoadHero(GSCharacter c)
	{
		m_Character = c;
	}
}
