using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The world map: locations (battle zones), each with missions per difficulty. Selecting a mission
/// remembers it; Fight opens the hero picker for it, Quick Loot the quick loot of a beaten one.
/// </summary>
public class menu_Map : GameMenu
{
	public const string LAST_SELECTED_LOCATION_PREFKEY = "LastSelectedLocationIndex";

	public static int s_SelectedDifficulty;
	public static bool s_PlayingIslandUnlockSequence;

	[Serializable]
	public class MapLocation
	{
		[Serializable]
		public class Mission
		{
			public int m_BattleID;
			public string m_MissionName = string.Empty;
			public string m_MissionDescription = string.Empty;
		}

		[Serializable]
		public class Difficulty
		{
			public Mission[] m_Missions = new Mission[0];
		}

		public string m_LocationName = string.Empty;
		public int m_Index;
		public int m_ZoneID;
		public Difficulty[] m_Difficulties = new Difficulty[0];
	}

	/// <summary>The location strip: its previous/next move to the neighbouring location, except while a sub menu (quick loot) has it locked.</summary>
	public class LocationCarousel : MonoBehaviour
	{
		public bool isLocked { get; private set; }
		public void Lock() { isLocked = true; }
		public void Unlock() { isLocked = false; }
		public void ButtonPrevious() { Move(-1); }
		public void ButtonNext() { Move(1); }

		void Move(int step)
		{
			menu_Map map = GetComponentInParent<menu_Map>();
			if (!isLocked) map.SetLocation(map.locationIndex + step);
		}
	}

	public MapLocation[] m_Locations = new MapLocation[0];
	public MapMissionPicker m_MissionPicker;
	public LocationCarousel m_LocationCarousel;
	public bool m_CarouselReady = true;
	public subMenu_HeroPicker m_HeroPicker;
	public DB.SubMenu_QuickLoot m_QuickLoot;
	public Button m_FightButton;
	public Button m_QuickLootButton;
	public MapDifficultyButton[] m_DifficultyButtons = new MapDifficultyButton[0];

	int m_LocationIndex = -1;
	int m_MissionIndex = -1;

	public int locationIndex { get { return m_LocationIndex; } }
	public int missionIndex { get { return m_MissionIndex; } }

	void Awake()
	{
		if (m_LocationCarousel == null) m_LocationCarousel = gameObject.AddComponent<LocationCarousel>();
		if (m_Locations == null || m_Locations.Length == 0) m_Locations = BuildLocations();
		// The quick loot panel works on this map; its Go button starts it.
		m_QuickLoot.m_MenuMap = this;
		m_QuickLoot.m_ButtonStart.onClick.AddListener(m_QuickLoot.ButtonGO);
		// One button a difficulty; the selected one glows.
		for (int i = 0; i < m_DifficultyButtons.Length; i++)
		{
			int difficulty = i;
			m_DifficultyButtons[i].button.onClick.AddListener(() => SetDifficulty(difficulty));
		}
	}

	/// <summary>One location per battle zone, its missions per difficulty in battle ID order.</summary>
	static MapLocation[] BuildLocations()
	{
		if (DB.BattleDB.s_Battles == null) DB.BattleDB.init();
		var zones = DB.BattleDB.s_BattleZones ?? new Dictionary<int, DB.BattleDB.BattleZone>();
		var result = new List<MapLocation>();
		foreach (var zone in zones.Values.OrderBy(z => z.ID))
		{
			var loc = new MapLocation { m_LocationName = zone.localizedName, m_Index = result.Count, m_ZoneID = zone.ID };
			loc.m_Difficulties = new MapLocation.Difficulty[DB.BattleDB.DIFFICULTY_COUNT];
			for (int d = 0; d < loc.m_Difficulties.Length; d++)
			{
				loc.m_Difficulties[d] = new MapLocation.Difficulty
				{
					m_Missions = DB.BattleDB.GetBattlesInZone(zone.ID, d).OrderBy(b => b.ID).Select(b => new MapLocation.Mission
					{
						m_BattleID = b.ID,
						m_MissionName = b.localizedDisplayName,
						m_MissionDescription = b.localizedDesc
					}).ToArray()
				};
			}
			result.Add(loc);
		}
		return result.ToArray();
	}

	public override void OpenMenu()
	{
		base.OpenMenu();
		int saved = PlayerPrefs.GetInt(LAST_SELECTED_LOCATION_PREFKEY, 0);
		SetLocation(saved >= 0 && saved < m_Locations.Length ? saved : 0);
		// The village shows the small load while the map loads; the map ends it once set up.
		Singleton<LoadingManager>.Instance.HideSmallLoad();
	}

	public MapLocation.Mission[] CurrentMissions()
	{
		if (m_LocationIndex < 0 || m_LocationIndex >= m_Locations.Length) return new MapLocation.Mission[0];
		var diffs = m_Locations[m_LocationIndex].m_Difficulties;
		if (s_SelectedDifficulty < 0 || s_SelectedDifficulty >= diffs.Length) return new MapLocation.Mission[0];
		return diffs[s_SelectedDifficulty].m_Missions;
	}

	public void SetLocation(int index)
	{
		if (index < 0 || index >= m_Locations.Length) return;
		m_LocationIndex = index;
		m_MissionIndex = -1;
		for (int i = 0; i < m_DifficultyButtons.Length; i++) m_DifficultyButtons[i].glowImg.SetActive(i == s_SelectedDifficulty);
		PlayerPrefs.SetInt(LAST_SELECTED_LOCATION_PREFKEY, index);
		if (m_MissionPicker != null) m_MissionPicker.SetUp(m_Locations[index], s_SelectedDifficulty, SetMission);
		else if (CurrentMissions().Length > 0) SetMission(0);
	}

	public void SetDifficulty(int difficulty)
	{
		s_SelectedDifficulty = Mathf.Clamp(difficulty, 0, DB.BattleDB.DIFFICULTY_COUNT - 1);
		if (m_LocationIndex >= 0) SetLocation(m_LocationIndex);
	}

	public void SetMission(int index)
	{
		if (index < 0 || index >= CurrentMissions().Length) return;
		m_MissionIndex = index;
		PlayerPrefs.SetInt(MapMissionPicker.LAST_SELECTED_MISSION_PREFKEY, index);
		m_QuickLootButton.gameObject.SetActive(DB.BattleDB.BattleQuickLootUnlocked(GetBattleID()));
	}

	/// <summary>The selected mission's battle, or 0 when none is selected.</summary>
	public int GetBattleID()
	{
		var missions = CurrentMissions();
		return m_MissionIndex >= 0 && m_MissionIndex < missions.Length ? missions[m_MissionIndex].m_BattleID : 0;
	}

	public void ButtonFight()
	{
		int battleID = GetBattleID();
		if (battleID <= 0 || !DB.BattleDB.BattleIsUnlocked(battleID)) return;
		m_HeroPicker.Setup(CurrentMissions()[m_MissionIndex]);
	}

	public void ButtonQuickLoot()
	{
		if (!DB.BattleDB.BattleQuickLootUnlocked(GetBattleID())) return;
		m_QuickLoot.gameObject.SetActive(true);
		m_QuickLoot.Setup();
	}
}
