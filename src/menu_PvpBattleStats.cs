/*
 * Shows one battle log twice: the player side (true) and the opponent side (false).
 */
using UnityEngine;
using UnityEngine.UI;

public class menu_PvpBattleStats : GameMenu
{
	[SerializeField] private listItem_PvpBattleStatPlayer player;
	[SerializeField] private listItem_PvpBattleStatPlayer opponent;

	public void Setup(DB.PvpDB.BattleLog log)
	{
		this.player.Setup(log, true);
		this.opponent.Setup(log, false);
	}
}
