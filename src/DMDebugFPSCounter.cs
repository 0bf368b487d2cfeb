/*
 * Extends the base FPS counter to keep a transcript of frame-rate statistics per game state:
 * loading screen, village with its open menu, or battle with area and level. LateUpdate classifies
 * the current state each frame, and on every change StateChange stores a summary of the outgoing
 * state and resets the inherited counters. LogFPSTranscript prints the current state followed by
 * the stored history. It runs when the application loses focus or when called directly. Awake
 * keeps one instance alive across scene loads.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class DMDebugFPSCounter : Core.DebugFPSCounter 
{
	bool m_CurrentlyLoading = false;
	bool m_CurrentlyInVillage = false;
	bool m_CurrentlyInBattle = false;
	
	VillageManager.MenuType m_CurrentMenu = VillageManager.MenuType.Menu_None;

	/// <summary>
	/// Summaries of earlier states, newest first.
	/// </summary>
	List<string> m_DebugInformation= new List<string>(100);

	static readonly VillageManager.MenuType[] MENUS = {
		VillageManager.MenuType.Menu_HeroCollection,
		VillageManager.MenuType.Menu_HeroGrid,
		VillageManager.MenuType.Menu_HeroSummoner,
		VillageManager.MenuType.Menu_Map,
		VillageManager.MenuType.Menu_Pvp,
		VillageManager.MenuType.Menu_PvpMatchFound,
		VillageManager.MenuType.Menu_Shop,
		VillageManager.MenuType.menu_PvpVersusMenu
	};

	public void LogFPSTranscript()
	{
		// The current, unfinished state comes first, ahead of the stored history.
		var tNewString = CurrentState();
		for (int i = 0; i < m_DebugInformation.Count; ++i)
		{
			tNewString += m_DebugInformation[i];
		}
		Debug.Log("FPS Transcript\n\r" + tNewString);
	}

	void OnApplicationFocus(bool focused)
	{
		if(focused == false)
		{
			LogFPSTranscript();
		}
	}

	string CurrentState ()
	{
		string currentState = string.Empty;
		
		if (m_CurrentlyLoading)
		{
			currentState = "LoadingScreen";
		}
		else if (m_CurrentlyInVillage)
		{
			currentState = "Village." + m_CurrentMenu.ToString();
		}
		else if (m_CurrentlyInBattle)
		{
			currentState = "Battle." + BattleInitData.areaName + "." + BattleInitData.levelName;
		}
		else
		{
			return string.Empty;
		}
		// m_High and m_Low are printed as 1 / value, so they hold seconds per frame; the reset
		// m_High of 0.1 prints as High: 10.
		return "\n\r State: " + currentState + 
		"\n\r   Time in state:" + m_TimeSinceStart.ToString ("0.00") + 
		"\n\r   High: " + (1 / m_High).ToString("0") + 
		"\n\r   Low: " + (1 / m_Low).ToString("0") + 
		"\n\r   %Time spent above 5 FPS: " + (m_TimeSpentAbove5FPS / m_TimeSinceStart * 100).ToString ("00") +
		"\n\r   %Time spent above 10 FPS: " + (m_TimeSpentAbove10FPS / m_TimeSinceStart * 100).ToString ("00") +
		"\n\r   %Time spent above 15 FPS: " + (m_TimeSpentAbove15FPS / m_TimeSinceStart * 100).ToString ("00") +
		"\n\r   %Time spent above 30 FPS: " + (m_TimeSpentAbove30FPS / m_TimeSinceStart * 100).ToString ("00");
	}

	void StateChange()
	{
		// Before any state has been entered there is nothing to record, and the counters keep
		// running.
		if ( m_CurrentlyLoading == false &&
			m_CurrentlyInVillage == false &&
			m_CurrentlyInBattle == false)
		{
			return;
		}
		
		// Called before LateUpdate updates the flags, so CurrentState still describes the state
		// being left.
		m_DebugInformation.Insert(0, CurrentState());

		m_Low = 0.01f;
		m_High = 0.1f;
		m_TimeSinceStart = 0;
		m_TimeSpentAbove5FPS = 0;
		m_TimeSpentAbove10FPS = 0;
		m_TimeSpentAbove15FPS = 0;
		m_TimeSpentAbove30FPS = 0;
	}

	void LateUpdate ()
	{
		// Loading takes priority over village, and village over battle; when none applies, the
		// flags stay as they were.
		if (LoadingManager.Get != null && LoadingManager.Get.IsLoading())
		{
			if (!m_CurrentlyLoading)
			{
				StateChange ();
				m_CurrentMenu = VillageManager.MenuType.Menu_None;
			}
			m_CurrentlyLoading = true;
			m_CurrentlyInVillage = false;
			m_CurrentlyInBattle = false;
		}
		else if (VillageManager.Instance != null)
		{
			VillageManager.MenuType currentMenu = VillageManager.MenuType.Menu_None;
			// Checks every menu, so if several are open the one listed last in MENUS wins.
			for (int i = 0 ; i < MENUS.Length ; ++i)
			{
				if (VillageManager.Instance.IsMenuOpen(MENUS[i]))
				{
					currentMenu = MENUS[i];
				}
			}
			if (!m_CurrentlyInVillage ||
				m_CurrentMenu != currentMenu)
			{
				StateChange ();
				m_CurrentMenu = currentMenu;
			}
			m_CurrentlyLoading = false;
			m_CurrentlyInVillage = true;
			m_CurrentlyInBattle = false;
		}
		else if (BattleManager.Instance() != null)
		{
			if (!m_CurrentlyInBattle)
			{
				StateChange ();
				m_CurrentMenu = VillageManager.MenuType.Menu_None;
			}
			m_CurrentlyLoading = false;
			m_CurrentlyInVillage = false;
			m_CurrentlyInBattle = true;
		}
	}

	void Awake ()
	{
		var objects = GameObject.FindObjectsOfType<DMDebugFPSCounter>();
		// The count includes this instance, so any second counter destroys its own object.
		if (objects.Length == 1)
		{
			GameObject.DontDestroyOnLoad(gameObject);
		}
		else
		{
			GameObject.Destroy(gameObject);
		}
	}
}
