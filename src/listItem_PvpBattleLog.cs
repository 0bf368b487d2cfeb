/*
 * Builds one battle row from the prefab loaded under its resource path and fills the texts from
 * the log. It keeps the log so the stats button can later open the battle stats menu with it.
 * Setup wires that button itself, so the row needs no listener set in the scene.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the arena battle history: opponent, result, trophy change and how long ago; its button
/// opens the battle's stats.
/// </summary>
public class listItem_PvpBattleLog : MonoBehaviour
{
	public Text usernameText;
	public Text levelText;
	public Text resultText;
	public Text trophyChangeText;
	public Text timeAgoText;
	public Button statsButton;

	private DB.PvpDB.BattleLog m_Log;
	private menu_PvpBattleLogs m_Menu;
	private int m_Index;

	public static listItem_PvpBattleLog Instantiate(DB.PvpDB.BattleLog log, menu_PvpBattleLogs menu, int index)
	{
		listItem_PvpBattleLog listItem = Instantiate(Resources.Load<listItem_PvpBattleLog>(ResourcePaths.LISTITEM_PVPBATTLELOG_RESOURCES_PATH));
		listItem.Setup(log, menu, index);
		return listItem;
	}

	public void Setup(DB.PvpDB.BattleLog log, menu_PvpBattleLogs menu, int index)
	{
		m_Log = log;
		m_Menu = menu;
		m_Index = index;
		usernameText.text = string.IsNullOrEmpty(log.username) ? I2.Loc.ScriptLocalization.TXT_SCRIPTS_Generic_UnknownUser : log.username;
		levelText.text = log.userlevel.ToString();
		// status 1 is a won battle.
		bool won = log.status == 1;
		resultText.text = won ? "VICTORY" : "DEFEAT";
		resultText.color = won ? ColorConstants.pvpVictoryGreen : ColorConstants.pvpDefeatRed;
		// The trophy change is read from the log's player side only when the log carries JSON. A
		// failure there is logged and the row shows +0.
		int change = 0;
		if (!string.IsNullOrEmpty(log.json))
		{
			try { change = log.player.trophyChange; }
			catch (System.Exception e) { Debug.LogWarning("listItem_PvpBattleLog: bad log json: " + e.Message); }
		}
		// Zero counts as a gain: a change of 0 shows "+0" in green, and -12 shows "-12" in red.
		trophyChangeText.text = change >= 0 ? "+" + change : change.ToString();
		trophyChangeText.color = change >= 0 ? ColorConstants.pvpTextGreen : ColorConstants.pvpTextRed;
		// The age is clamped to 0, so a log whose end time is ahead of the current database
		// timestamp does not show a negative age.
		int ago = (int)Mathf.Max(0, DBTimeHelper.GetCurrentDBTimestamp() - log.endTime);
		timeAgoText.text = TimeStringConverter.SecToString(ago, TimeStringConverter.timeFormat.dayHourMinSec_Letters);
		if (statsButton != null)
		{
			statsButton.onClick.RemoveAllListeners();
			statsButton.onClick.AddListener(ButtonShowStats);
		}
	}

	public void ButtonShowStats()
	{
		if (m_Log == null || string.IsNullOrEmpty(m_Log.json))
			return;
		AudioManager.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
		DB.PvpDB.BattleLog log = m_Log;
		// The log is copied to a local first. The callback, which runs once the menu has loaded,
		// then uses this log even if the row is set up again in the meantime.
		VillageManager.Instance.OpenMenuAsync<menu_PvpBattleStats>(VillageManager.MenuType.Menu_PvpBattleStats, menu => menu.Setup(log));
	}
}
