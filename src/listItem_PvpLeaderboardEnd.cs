using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of a brawl's leaderboard (the arena's and the ended tournament's): place, name, level,
/// trophies and league icon; the player's own row is marked.
/// </summary>
public class listItem_PvpLeaderboardEnd : MonoBehaviour, ScrollBox2.IScrollBox2Item<LeaderboardUserDataEnd>
{
	public Text rankText;
	public Text usernameText;
	public Text levelText;
	public Text trophiesText;
	public SpriteSwapper leagueIcon;
	public GameObject playerHighlight;

	public void SetData(LeaderboardUserDataEnd data, int index)
	{
		rankText.text = (data.index + 1).ToString();
		usernameText.text = string.IsNullOrEmpty(data.user.username) ? I2.Loc.ScriptLocalization.TXT_SCRIPTS_Generic_UnknownUser : data.user.username;
		levelText.text = data.user.level.ToString();
		trophiesText.text = data.user.trophies.ToString("N0");
		leagueIcon.SetSprite(DB.PvpDB.GetLeagueAccountIcon(data.tier));
		playerHighlight.SetActive(data.user.userID == BlitzHelper.currentUser.ID);
	}
}
