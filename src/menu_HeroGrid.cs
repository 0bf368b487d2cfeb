using UnityEngine;
using UnityEngine.UI;

/// <summary>The hero list (grid of owned heroes).</summary>
public class menu_HeroGrid : GameMenu
{
	public Text txtCount;

	public void Setup()
	{
		if (txtCount != null && BlitzHelper.currentUser != null)
			txtCount.text = BlitzHelper.currentUser.units.Count.ToString();
		if (VillageManager.Instance != null)
		{
			VillageManager.Instance.SetBottomVisible(false);
			VillageManager.Instance.SetTopVisible(true, false, true, false, false, false, false, false);
		}
	}

	public override void CloseMenu()
	{
		if (VillageManager.Instance != null)
		{
			VillageManager.Instance.SetBottomVisible(true);
			VillageManager.Instance.SetTopVisible(true);
		}
		base.CloseMenu();
	}
}
