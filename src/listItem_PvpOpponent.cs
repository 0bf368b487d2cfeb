/*
 * Creates an opponent card from its resource prefab and shows the opponent's name, level and
 * trophies. The fight button passes the opponent to the caller's handler.
 */
using ServerObjects;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An opponent card of the match-found screen; its fight button starts the match.
/// </summary>
public class listItem_PvpOpponent : MonoBehaviour
{
	public Text usernameText;
	public Text levelText;
	public Text trophiesText;
	public Button fightButton;

	public pvpOppData opponent { get; private set; }

	public static listItem_PvpOpponent Instantiate(pvpOppData data, System.Action<pvpOppData> onFight)
	{
		listItem_PvpOpponent listItem = Instantiate(Resources.Load<listItem_PvpOpponent>(ResourcePaths.LISTITEM_PVPOPPONENT_RESOURCES_PATH));
		listItem.Setup(data, onFight);
		return listItem;
	}

	public void Setup(pvpOppData data, System.Action<pvpOppData> onFight)
	{
		opponent = data;
		if (usernameText != null)
			usernameText.text = string.IsNullOrEmpty(data.username) ? I2.Loc.ScriptLocalization.TXT_SCRIPTS_Generic_UnknownUser : data.username;
		if (levelText != null)
			levelText.text = data.level.ToString();
		if (trophiesText != null)
			trophiesText.text = data.numTrophies.ToString("N0");
		if (fightButton != null)
		{
			// Old listeners are removed first so a reused card fires only the latest handler. The
			// handler reads the opponent property at click time, so the latest Setup decides whom
			// it fights.
			fightButton.onClick.RemoveAllListeners();
			fightButton.onClick.AddListener(() =>
			{
				if (onFight != null)
					onFight(opponent);
			});
		}
	}

	public Button GetFightButton()
	{
		return fightButton;
	}
}
