using ServerObjects;
using UnityEngine;

/// <summary>
/// Versus screen of the arena: holds the team select, which it fills from the matchmaking reply.
/// Closing it goes back to the arena screen.
/// </summary>
public class menu_PvpVersusMenu : GameMenu
{
	public SubMenu_PvpTeamSelect teamSelect;

	public void Setup(ServerObj_Response resp)
	{
		if (teamSelect == null)
			teamSelect = GetComponentInChildren<SubMenu_PvpTeamSelect>(true);
		teamSelect.gameObject.SetActive(true);
		teamSelect.Initialize(resp);
		Singleton<LoadingManager>.Instance.HideSmallLoad();
	}

	public override void CloseMenu()
	{
		base.CloseMenu();
		menu_Pvp pvp = VillageManager.Instance.GetMenu<menu_Pvp>(VillageManager.MenuType.Menu_Pvp);
		if (pvp != null)
		{
			pvp.gameObject.SetActive(true);
			pvp.isMatchmaking = false;
		}
	}
}
