/*
 * Shows and changes the auto battle setting, which PlayerPrefs stores as 1 or 0 and IsAutoBattle
 * reads. It also lets the player leave a battle.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>In-battle options: auto battle on/off and fleeing the battle.</summary>
public class menu_BattleOptions : GameMenu
{
	public const string GAME_AUTOBATTLE_KEY = "BattleOptions_AutoBattle";

	public Toggle m_AutoBattleToggle;

	public static bool IsAutoBattle() { return PlayerPrefs.GetInt(GAME_AUTOBATTLE_KEY, 0) != 0; }

	protected override void OnEnable()
	{
		base.OnEnable();
		if (m_AutoBattleToggle != null)
		{
			m_AutoBattleToggle.isOn = IsAutoBattle();
			// The listener is added on each enable and removed on disable, so it is attached once
			// while the menu is shown. isOn is set before the listener is added, so showing the
			// stored value saves nothing.
			m_AutoBattleToggle.onValueChanged.AddListener(SetAutoBattle);
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if (m_AutoBattleToggle != null) m_AutoBattleToggle.onValueChanged.RemoveListener(SetAutoBattle);
	}

	public void ToggleAutoBattle()
	{
		SetAutoBattle(!IsAutoBattle());
	}

	public void SetAutoBattle(bool on)
	{
		PlayerPrefs.SetInt(GAME_AUTOBATTLE_KEY, on ? 1 : 0);
		if (m_AutoBattleToggle != null) m_AutoBattleToggle.isOn = on;
	}

	/// <summary>Flee: a PvP battle counts as lost through the battle UI; PvE leaves at once.</summary>
	public void ButtonFlee()
	{
		if (BattleInitData.pvpID > 0 && BattleUIManager.Instance() != null)
		{
			BattleUIManager.Instance().ButtonBackToVillage();
			return;
		}
		FleeNoQuestionsAsked();
	}

	public void FleeNoQuestionsAsked()
	{
		// The time scale goes back to 1 and the battle counts as lost. After that, any saved
		// battle is deleted and the post-battle scene loads.
		Core.TimeScaleManager.SetBaseTimeScale(1);
		BattleInitData.lastBattleWon = false;
		if (PlayerPrefs.HasKey(BattleStart.SAVED_KEY)) PlayerPrefs.DeleteKey(BattleStart.SAVED_KEY);
		UnityEngine.SceneManagement.SceneManager.LoadScene("PostBattleClear");
	}
}
