using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Team picker shown before a map battle (or a PvP battle in PvP mode): the mission picked on the
/// map, a panel for each owned hero (strongest first) and the team's slots. A tap on a hero puts it
/// in the first free slot (or takes it out again), a tap on a slot empties it; a hero away on a side
/// quest can't be picked, and the fourth slot opens at the "fourth slot" level outside PvP. The team
/// is remembered for the next battle; Fight starts the mission with it.
/// </summary>
public class subMenu_HeroPicker : MonoBehaviour
{
	public static readonly int INVALID_ID = -1;
	public static readonly int MAX_UNITS = 4;
	public static readonly int MAX_SELECTABLE_UNITS = 4;
	public static readonly string REMEMBER_SELECTED_UNIT_KEY = "SelectUnitIDInSlot{0}";

	public menu_Map.MapLocation.Mission m_SelectedMission;
	public GameObject m_OpponentPropertiesPanel;
	public ScrollRect m_ScrollRect;
	public MapHeroPanel m_UnitPanelPrefab;
	public MapHeroPanel[] m_PlayerUnits = new MapHeroPanel[0];
	public Text m_PlayerPowerTotal;
	public Text m_StaminaCost;
	public Button m_StartGameButton;

	[SerializeField] private bool m_IsPvpMode;

	MapHeroPanel[] m_HeroPanels = new MapHeroPanel[0];
	readonly int[] m_SelectedUnits = Enumerable.Repeat(INVALID_ID, MAX_SELECTABLE_UNITS).ToArray();

	public bool IsPVPMode()
	{
		return m_IsPvpMode;
	}

	public void SetPVPMode(bool pvp)
	{
		m_IsPvpMode = pvp;
	}

	/// <summary>
	/// Shows the enemy property panel when a mission is picked outside PvP.
	/// </summary>
	public void SetupOpponentProperties()
	{
		if (m_OpponentPropertiesPanel != null)
			m_OpponentPropertiesPanel.SetActive(!m_IsPvpMode && m_SelectedMission != null);
	}

	void Awake()
	{
		for (int i = 0; i < m_PlayerUnits.Length; i++)
		{
			int slot = i;
			m_PlayerUnits[i].m_Button.onClick.AddListener(() => ButtonClearSlot(slot));
		}
		m_StartGameButton.onClick.AddListener(ButtonFight);
	}

	void OnEnable()
	{
		if (VillageManager.Instance != null) VillageManager.Instance.m_MapHeroWindows.gameObject.SetActive(true);
	}

	/// <summary>The picks are remembered whenever the picker closes.</summary>
	void OnDisable()
	{
		if (VillageManager.Instance != null) VillageManager.Instance.m_MapHeroWindows.gameObject.SetActive(false);
		for (int i = 0; i < m_SelectedUnits.Length; i++)
			PlayerPrefs.SetInt(string.Format(REMEMBER_SELECTED_UNIT_KEY, i), m_SelectedUnits[i]);
	}

	/// <summary>Opens the picker for a mission with the remembered team (heroes still owned and not away).</summary>
	public void Setup(menu_Map.MapLocation.Mission mission)
	{
		m_SelectedMission = mission;
		gameObject.SetActive(true);
		List<int> away = AwayOnQuests().Keys.ToList();
		for (int i = 0; i < m_SelectedUnits.Length; i++)
		{
			int unitID = PlayerPrefs.GetInt(string.Format(REMEMBER_SELECTED_UNIT_KEY, i), INVALID_ID);
			bool usable = i < SlotCount() && BlitzHelper.currentUser.units.ContainsKey(unitID) && !away.Contains(unitID);
			m_SelectedUnits[i] = usable && !m_SelectedUnits.Take(i).Contains(unitID) ? unitID : INVALID_ID;
		}
		m_StaminaCost.text = DB.BattleDB.GetBattleStaminaCost(mission.m_BattleID).ToString();
		SetupOpponentProperties();
		InitHeroes();
		// A tutorial may be waiting for the picker of its mission (the pre-Caernholme properties).
		if (IntroTutorialManager.Instance != null) IntroTutorialManager.Instance.ConditionalTutorialsCheck();
	}

	/// <summary>Slots open to the player: all of them in PvP, else the fourth from its unlock level.</summary>
	int SlotCount()
	{
		bool fourth = m_IsPvpMode || BlitzHelper.currentUser.GetLevel() >= GSLevelUnlock.ByFeature("fourth slot");
		return fourth ? MAX_SELECTABLE_UNITS : MAX_SELECTABLE_UNITS - 1;
	}

	/// <summary>Unit ID → the unfinished side quest it is away on.</summary>
	static Dictionary<int, ServerObjects.UserSideQuest> AwayOnQuests()
	{
		var away = new Dictionary<int, ServerObjects.UserSideQuest>();
		List<ServerObjects.UserSideQuest> quests = Singleton<SideQuestManager>.Instance.GetCachedUserSideQuests();
		if (quests == null) return away;
		foreach (ServerObjects.UserSideQuest q in quests.Where(q => q != null && q.units != null && q.complete == 0))
			foreach (int unitID in q.units) away[unitID] = q;
		return away;
	}

	/// <summary>Builds the hero panels (away ones locked), then shows the team.</summary>
	void InitHeroes()
	{
		foreach (MapHeroPanel p in m_HeroPanels)
			if (p != null) Destroy(p.gameObject);
		Dictionary<int, ServerObjects.UserSideQuest> away = AwayOnQuests();
		List<Character> heroes = BlitzHelper.currentUser.units.Values.OrderByDescending(x => x.displayPower).ToList();
		m_HeroPanels = new MapHeroPanel[heroes.Count];
		for (int i = 0; i < heroes.Count; i++)
		{
			MapHeroPanel panel = Instantiate(m_UnitPanelPrefab);
			panel.GetComponent<RectTransform>().SetParent(m_ScrollRect.content, false);
			panel.AdvancedSetUp(i, heroes[i], ButtonUnitSelected, (c, index) => { });
			ServerObjects.UserSideQuest quest;
			if (away.TryGetValue(heroes[i].unitID, out quest)) panel.AwayOnQuest(quest);
			m_HeroPanels[i] = panel;
		}
		UpdateTeam();
	}

	/// <summary>Picked heroes leave the panels for their slots.</summary>
	void UpdateTeam()
	{
		foreach (MapHeroPanel panel in m_HeroPanels)
			panel.SetSelected(m_SelectedUnits.Contains(panel.GetUnitID()));
		int total = 0;
		for (int i = 0; i < m_PlayerUnits.Length && i < m_SelectedUnits.Length; i++)
		{
			MapHeroPanel slot = m_PlayerUnits[i];
			slot.gameObject.SetActive(i < SlotCount());
			Character unit;
			if (BlitzHelper.currentUser.units.TryGetValue(m_SelectedUnits[i], out unit))
			{
				slot.SimpleSetUp(unit.classID, unit.displayPower);
				slot.m_HeroPower.text = Mathf.RoundToInt(unit.displayPower).ToString();
				total += Mathf.RoundToInt(unit.displayPower);
			}
			else
			{
				slot.m_CharacterPortrait.m_CharacterImage.SetSprite("PvP_Empty_Slot");
				slot.m_HeroPower.text = string.Empty;
			}
		}
		m_PlayerPowerTotal.text = total.ToString();
		MapHeroWindows windows = VillageManager.Instance != null ? VillageManager.Instance.m_MapHeroWindows : null;
		if (windows != null)
		{
			windows.m_FourthWindowLockIcon.SetActive(SlotCount() < MAX_SELECTABLE_UNITS);
			windows.m_FourthWindowLockText.gameObject.SetActive(SlotCount() < MAX_SELECTABLE_UNITS);
		}
	}

	/// <summary>A tap on a hero: out of the team when in it, else into the first free slot.</summary>
	void ButtonUnitSelected(int index)
	{
		int unitID = m_HeroPanels[index].GetUnitID();
		int slot = System.Array.IndexOf(m_SelectedUnits, unitID);
		if (slot < 0) slot = System.Array.FindIndex(m_SelectedUnits, 0, SlotCount(), x => x == INVALID_ID);
		if (slot < 0) return;
		m_SelectedUnits[slot] = m_SelectedUnits[slot] == unitID ? INVALID_ID : unitID;
		Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_assign");
		UpdateTeam();
		if (IntroTutorialManager.Instance != null && !IntroTutorialManager.isTutorial) IntroTutorialManager.Instance.ForceConditionalTutorialCheck(IntroTutorialManager.ConditionalTutType.SLOT4UNLOCK);
	}

	public void ButtonClearSlot(int slot)
	{
		if (m_SelectedUnits[slot] == INVALID_ID) return;
		m_SelectedUnits[slot] = INVALID_ID;
		Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_drop");
		UpdateTeam();
	}

	/// <summary>Fight: the mission starts with the team (in slot order) when it has a hero.</summary>
	public void ButtonFight()
	{
		List<Character> team = m_SelectedUnits.Where(id => id != INVALID_ID).Select(id => BlitzHelper.currentUser.units[id]).ToList();
		if (team.Count == 0 || m_SelectedMission == null) return;
		Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
		for (int i = 0; i < m_SelectedUnits.Length; i++)
			PlayerPrefs.SetInt(string.Format(REMEMBER_SELECTED_UNIT_KEY, i), m_SelectedUnits[i]);
		BattleStart.StartBattle(m_SelectedMission.m_BattleID, team);
	}
}
