/*
 * Fetches PvP battle logs from the server and fills the scroll box with one list item per log,
 * each given this menu and its index. The empty state shows when the reply has no log list or an
 * empty one; a null reply leaves the list blank.
 */
using UnityEngine;
using Newtonsoft.Json;
using DB;
using ServerObjects;
using UnityEngine.UI;

public class menu_PvpBattleLogs : GameMenu
{
	[SerializeField] private ScrollBox scrollBox;
	[SerializeField] private GameObject emptyListState;

	private PvpDB.BattleLog[] battleLogs;

	#region Callback for the pvp history update

	public void Setup()
	{
		// clean the scroll 
		this.scrollBox.Clear();
		emptyListState.SetActive(false);

		ServerManager.Instance.SendMSG_pvpGetLogs(resp =>
		{
			if (resp == null) return;
			battleLogs = resp.PVPLogs;
			if (battleLogs == null)
			{
				emptyListState.SetActive(true);
				return;
			}

			for (int i = 0; i < battleLogs.Length; i++)
			{
				listItem_PvpBattleLog item = listItem_PvpBattleLog.Instantiate(
					battleLogs[i],
					this,
					i
				);
				RectTransform rt = item.GetComponent<RectTransform>();
				this.scrollBox.AddItem(
					rt
				);
				// Stretches each item to the scroll box width and keeps its own height.
				rt.sizeDelta = new Vector2(
					this.scrollBox.GetComponent<RectTransform>().rect.width,
					rt.sizeDelta.y
				);
			}

			emptyListState.SetActive(battleLogs.Length <= 0);

			StoryDB.DoTutorialStoryIfNotDone("PvP Battle Logs");
		});
	}

	#endregion
}
