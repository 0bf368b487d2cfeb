using UnityEngine;
using UnityEngine.UI;

/// <summary>A hero skill's info and upgrade popup; reports skill level-ups.</summary>
public class SkillInfoPopup : MonoBehaviour
{
	public delegate void HeroSkillLeveled(int count);
	public static event HeroSkillLeveled onHeroSkillLeveled;

	public Button m_Button;
	public bool tutSkillIsUpgraded = false;
	public int m_UpgradeCost;
	public int m_UpgradeCurrencyType = CurrencyManager.SOFT_CURRENCY_TYPE;

	public bool TutorialCanAffordUpgrade()
	{
		return CurrencyManager.getCurrency(m_UpgradeCurrencyType) >= m_UpgradeCost;
	}

	public static void ReportSkillLeveled(int count)
	{
		if (onHeroSkillLeveled != null && count > 0)
			onHeroSkillLeveled(count);
	}

	public void ButtonUpgrade()
	{
		tutSkillIsUpgraded = true;
	}
}
