using UnityEngine;
using UnityEngine.UI;

/// <summary>The hero collection: owned heroes and their rank-up.</summary>
public class menu_HeroCollections : GameMenu
{
	public Button m_ButtonRankup;
	public Text txtCount;
	public bool rankupTutDone = false;
	public int selectedUnitID { get; private set; }

	/// <summary>Refreshes the list; selectUnitID picks a hero (-10 keeps the current one).</summary>
	public void Setup(bool hasNewUnits, int selectUnitID)
	{
		if (selectUnitID != -10)
			selectedUnitID = selectUnitID;
		if (txtCount != null && BlitzHelper.currentUser != null)
			txtCount.text = BlitzHelper.currentUser.units.Count.ToString();
		NotificationManager.UpdateUpgradeNotifications();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		if (VillageManager.Instance != null)
		{
			VillageManager.Instance.SetBottomVisible(false);
			VillageManager.Instance.SetTopVisible(false, false, true, false, false, false, false, false);
		}
	}

	public void ButtonRankup()
	{
		rankupTutDone = true;
	}

	public override void OnMenuClose()
	{
		if (VillageManager.Instance != null)
		{
			VillageManager.Instance.SetBottomVisible(true);
			VillageManager.Instance.SetTopVisible(true);
		}
	}

	public void ButtonClose()
	{
		CloseMenu();
	}
}
