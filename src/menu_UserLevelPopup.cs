using UnityEngine.UI;

/// <summary>
/// Account level-up popup. Claims the level's reward key (AccountLevelDB keyID) so the village does
/// not show that level again.
/// </summary>
public class menu_UserLevelPopup : GameMenu
{
	public Text txtLevel;
	public int level { get; private set; }
	public int tier { get; private set; }

	public void Setup(int newLevel, int brawlTier)
	{
		level = newLevel;
		tier = brawlTier;
		if (txtLevel != null)
			txtLevel.text = newLevel.ToString();
		DB.AccountLevelObj data = DB.AccountLevelDB.GetAccountLevelData(newLevel);
		if (data != null && data.keyID > 0 && BlitzHelper.currentUser != null && !BlitzHelper.currentUser.keys.ContainsKey(data.keyID))
		{
			BlitzHelper.currentUser.keys[data.keyID] = 1;
			ServerManager.Instance.SendMSG_addKey(data.keyID, false);
		}
	}

	public override void OnMenuClose()
	{
		IntroTutorialManager.isShowingLevelUp = false;
	}

	public void ButtonClose()
	{
		CloseMenu();
	}
}
