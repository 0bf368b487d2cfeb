/*
 * Builds and drives the scrolling list of missions for one map location and difficulty. SetUp
 * destroys the old panels, creates a boss or normal panel for each mission, sizes the content to
 * their summed heights, and picks the mission to select and the scroll target. It then starts a
 * slide-in that Update plays from above the list down to that target. AnimatedClear instead fades
 * the list out and destroys the panels when the fade ends. Panels call back into SelectMission and
 * read IsAnimating to pause their own timers, while Update shows the selected panel's reward reset
 * countdown and the edge gradients.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using Core;

public class MapMissionPicker : MonoBehaviour
{
    // Prefs
    public static readonly string LAST_SELECTED_MISSION_PREFKEY = "LastSelectedMissionIndex";

    // Instance Variables
    public Text m_LocationName;
    public Image m_TopEdgeGradient;
    public Image m_BottomEdgeGradient;
    public ScrollRect m_ScrollRect;
    public MapMissionPanel m_MissionPanelPrefab;
    public MapMissionPanelBoss m_MissionPanelBossPrefab;
    public UITintable m_Tint;
    public GameObject m_RewardsResetPanel;
    public Text m_RewardsResetText;

    public MapMissionPanel m_SelectedMission; // if null, no mission selected

    /// <summary>
    /// Starts empty so that Clear and SelectMission can loop over it before any SetUp.
    /// </summary>
    MapMissionPanel[] m_MissionPanels = new MapMissionPanel[0];
    Action<int> m_MissionSelectAction;
    /// <summary>
    /// True after Clear and until the next SetUp.
    /// </summary>
    bool m_IsClear = true;

    float m_FromVerticalPosition = 0;
    float m_ToVerticalPosition = 0;
    float m_AnimationTimer = 0;
    float m_AnimationDuration = 0;
    bool m_Animating = false;
    /// <summary>
    /// Chooses which animation Update runs: fade-out and destroy when true, slide-in when false. It
    /// also turns repeated AnimatedClear calls into no-ops until the next SetUp.
    /// </summary>
    bool m_AnimatedClear = false;

    /// <summary>
    /// Slide-in time per panel, so longer lists take longer to appear.
    /// </summary>
    static readonly float ANIMATION_DURATION = 0.075f;
    static readonly float FADE_DURATION = 0.300f;

    // Solution to StopAllCoroutines which causes incorrect values for animFrom, animTo
    // *Note: Coroutine causes crashes due to unloading of scene while coroutine still runs
    // Using the Update loop is risky, but it is effective for now.

    public bool IsClear()
    {
        return m_IsClear;
    }

    public bool IsAnimating()
    {
        return m_Animating;
    }

    public void SetUp(menu_Map.MapLocation location, int difficulty, Action<int> missionSelectAction)
    {
        m_LocationName.text = location.m_LocationName;
        this.m_MissionSelectAction = missionSelectAction;
        m_SelectedMission = null;

        // Clear previous panels
        Clear();

        // Setup positions
        float missionPanelHeight = m_MissionPanelPrefab.GetComponent<RectTransform>().rect.height;
        float missionPanelBossHeight = m_MissionPanelBossPrefab.GetComponent<RectTransform>().rect.height;
        float viewportHeight = m_ScrollRect.viewport.GetComponent<RectTransform>().rect.height;

        // contentHeight sums each panel's prefab height, boss or normal, and later sets the scroll
        // content size.
        float contentHeight = 0;
        int lastMissionBeatenIndex = 0;
        MapMissionPanel lastUnlockedMission = null;
        MapMissionPanel recentPanel = null;

        // A panel's index matches its mission's index, and panels report that index back through
        // SelectMission.
        m_MissionPanels = new MapMissionPanel[location.m_Difficulties[difficulty].m_Missions.Length];

        for (int i = 0; i < location.m_Difficulties[difficulty].m_Missions.Length; i++)
        {
            var mission = location.m_Difficulties[difficulty].m_Missions[i];
            var battleId = mission.m_BattleID;
            var dbData = DB.BattleDB.s_Battles.ContainsKey(battleId) ? DB.BattleDB.s_Battles[battleId] : null;

            // create panel
            if (dbData != null && dbData.units.Any(x => x.isBoss == BattleInitChar.BossType.Boss))
            {   // boss
                m_MissionPanels[i] = Instantiate(m_MissionPanelBossPrefab);
                contentHeight += missionPanelBossHeight;
            }
            else
            {   // normal mission
                m_MissionPanels[i] = Instantiate(m_MissionPanelPrefab);
                contentHeight += missionPanelHeight;
            }

            // Each panel gets SelectMission as its click callback, so a tap updates the picker's
            // selection and forwards the index to m_MissionSelectAction.
            m_MissionPanels[i].SetUp(this, mission, i, SelectMission);

            m_MissionPanels[i].transform.SetParent(m_ScrollRect.content, false);

            if (DB.BattleDB.BattleIsBeaten(location.m_Difficulties[difficulty].m_Missions[i].m_BattleID))
            {
                lastMissionBeatenIndex = i + 1;
            }

            // If several missions match the stored win key, the last one becomes recentPanel.
            if (dbData != null && dbData.needKey == PlayerPrefs.GetInt(MapMissionPanel.RECENT_BATTLE_WIN_KEY, -1))
            { // Unlock sequence
                recentPanel = m_MissionPanels[i];
            }

            // This is read after the panel's SetUp, so it reflects the database unlock state and
            // any pending unlock sequence; the last interactable panel ends up as
            // lastUnlockedMission.
            if (m_MissionPanels[i].m_SelectButton.interactable)
            {
                // force select the level below most recent one (if tutorial)
                if (IntroTutorialManager.isTutorial && lastUnlockedMission != null)
                {
			    	// In the tutorial, each newly found unlocked mission disables and greys the
			    	// previous one, so only the last stays selectable.
			    	lastUnlockedMission.m_SelectButton.interactable = false;
                    lastUnlockedMission.GetComponent<UITintable>().SetTint(Color.grey);
                }

                lastUnlockedMission = m_MissionPanels[i];
            }
        }

        // Resize scrollview
        m_ScrollRect.content.sizeDelta = new Vector2(m_ScrollRect.content.sizeDelta.x, contentHeight);

        // Select mission
        if (recentPanel != null) // show beaten battle
        {
            // A pending unlock scrolls to that panel without selecting it here; the panel's own
            // unlock effect selects it through its button.
            m_ToVerticalPosition = CalculateVerticalPostion(recentPanel.GetIndex(), contentHeight, viewportHeight, missionPanelHeight, missionPanelBossHeight);
        }
        else if (lastUnlockedMission != null)
        {
            // Select most recently selected mission (if location is same as last location)
            int selectedMissionIndex = lastUnlockedMission.GetIndex();
            // The stored index defaults to the last unlocked mission. It is used only when it lies
            // between 0 and the second-to-last mission and the stored location matches this one;
            // the location pref is then reset to -1, so the restore happens only once.
            int lastSelectedMissionIndex = PlayerPrefs.GetInt(LAST_SELECTED_MISSION_PREFKEY, lastUnlockedMission.GetIndex());
            if (lastSelectedMissionIndex >= 0 && lastSelectedMissionIndex < location.m_Difficulties[difficulty].m_Missions.Length - 1 &&
                PlayerPrefs.GetInt(menu_Map.LAST_SELECTED_LOCATION_PREFKEY, -1) == location.m_Index)
            {
                selectedMissionIndex = lastSelectedMissionIndex;
                PlayerPrefs.SetInt(menu_Map.LAST_SELECTED_LOCATION_PREFKEY, -1);
            }

            SelectMission(selectedMissionIndex);

            m_ToVerticalPosition = CalculateVerticalPostion(selectedMissionIndex, contentHeight, viewportHeight, missionPanelHeight, missionPanelBossHeight);
        }
        else
        {
            // With nothing unlocked, -1 clears the selection and the list scrolls to the top.
            SelectMission(-1);
            m_ToVerticalPosition = 0;
        }

        // Animate
        m_Animating = true;
        m_AnimatedClear = false;
        m_IsClear = false;
        m_AnimationTimer = 0;
        // For example, 8 missions slide in over 8 × 0.075 = 0.6 seconds, starting one normal panel
        // height beyond the content height.
        m_AnimationDuration = m_MissionPanels.Length * ANIMATION_DURATION;
        m_FromVerticalPosition = contentHeight + missionPanelHeight;
        m_ScrollRect.content.anchoredPosition = new Vector2(m_ScrollRect.content.anchoredPosition.x, m_FromVerticalPosition);

        // set everything's alpha to 1
        m_Tint.SetAlpha(1);

        // The reset panel stays hidden until Update finds a selected mission with a running
        // countdown.
        m_RewardsResetPanel.SetActive(false);

        Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_area_listunfold");
    }

    public void AnimatedClear()
    {
        // Calls are ignored while a fade is running or after it has finished, until SetUp resets
        // the flag.
        if (m_AnimatedClear)
        {
            return;
        }

        m_Animating = true;
        m_AnimatedClear = true;
        m_AnimationTimer = 0;
        m_AnimationDuration = FADE_DURATION;
    }

    public void Clear()
    {
        foreach (MapMissionPanel panel in m_MissionPanels)
        {
            if (panel != null)
            {
                Destroy(panel.gameObject);
            }
        }
        // The array is replaced with an empty one so that later loops see no destroyed panels.
        m_MissionPanels = new MapMissionPanel[0];
        m_IsClear = true;
    }

    public void SelectMission(int index)
    {
        // Out-of-range indexes such as -1 leave no panel selected but are still passed to the
        // callback.
        m_SelectedMission = index >= 0 && index < m_MissionPanels.Length ? m_MissionPanels[index] : null;

        // Without a callback, the selection visuals are not updated either.
        if (m_MissionSelectAction == null) return;

        m_MissionSelectAction(index);

        for (int i = 0; i < m_MissionPanels.Length; i++)
        {
            // Only panels whose selected state changes are touched: the new one zooms its selected
            // image in, the others hide theirs, and every non-selected panel shows its unselected
            // image.
            if ((index == i) != m_MissionPanels[i].m_SelectedImage.gameObject.activeSelf)
            {
                if (index == i)
                {
                    m_MissionPanels[i].m_SelectedImage.ZoopEvent(true, ZoopAnimation.ZOOP_DURATION, 1.2f, new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(.70f, 1.2f), new Keyframe(1f, 1f)));
                }
                else
                {
                    m_MissionPanels[i].m_SelectedImage.gameObject.SetActive(false);
                }
                m_MissionPanels[i].m_UnSelectedImage.gameObject.SetActive(!(index == i));
            }
        }
    }

    /// <summary>
    /// Sums panel heights from the first mission through missionIndex inclusive, then subtracts the
    /// viewport height, so that panel's bottom edge lines up with the viewport's bottom. For
    /// example, with normal panels of 100, a boss panel of 150 at index 1 and a viewport of 300,
    /// index 2 gives 100 + 150 + 100 − 300 = 50. Results are clamped to 0, and content that fits
    /// the viewport returns 0. It reads m_MissionPanels, so the panels must already exist.
    /// </summary>
    float CalculateVerticalPostion(int missionIndex, float contentHeight, float viewportHeight, float missionPanelHeight, float missionPanelBossHeight)
    {
        float canvasScale = Util.GetCanvasScale(m_ScrollRect.content);
        if (contentHeight > viewportHeight)
        {
            float position = 0;
            for (int i = 0; i <= missionIndex; i++)
            {
                position += (m_MissionPanels[i] is MapMissionPanelBoss) ? missionPanelBossHeight : missionPanelHeight;
            }

            return Mathf.Max(position - viewportHeight, 0);
        }
        return 0;
    }

    void Update()
    {
        // Reward reset text
        if (m_SelectedMission != null && m_SelectedMission.m_DailyPieceResetTime > 0)
        {
            m_RewardsResetPanel.SetActive(true);
            // The countdown is truncated to whole seconds for display, while the panel's own
            // Update keeps it ticking.
            m_RewardsResetText.text = TimeStringConverter.SecToString((int)m_SelectedMission.m_DailyPieceResetTime, TimeStringConverter.timeFormat.dayHourMinSec_Letters);
        }
        else
        {
            m_RewardsResetPanel.SetActive(false);
        }

        // Animation
        if (m_Animating)
        {
            m_AnimationTimer += Time.deltaTime;

            if (m_AnimatedClear)
            {
                // The fade-out takes alpha from 1 down to 0 over FADE_DURATION.
                m_Tint.SetAlpha(1f - Mathf.Clamp01(m_AnimationTimer / m_AnimationDuration));
            }
            else
            {
                // Lerp clamps its factor, so the content settles exactly on the target once the
                // timer passes the duration.
                m_ScrollRect.content.anchoredPosition = new Vector2(m_ScrollRect.content.anchoredPosition.x, Mathf.Lerp(m_FromVerticalPosition, m_ToVerticalPosition, m_AnimationTimer / m_AnimationDuration));
            }

            // A finished fade destroys the panels, while a finished slide just stops.
            if (m_AnimationTimer > m_AnimationDuration)
            {
                m_Animating = false;
                if (m_AnimatedClear)
                {
                    Clear();
                }
            }
        }

        // Gradient: only show gradient on top or bottom if content is scrollable
        if (m_ScrollRect.viewport.rect.height > m_ScrollRect.content.rect.height)
        {
            m_BottomEdgeGradient.gameObject.SetActive(false);
            m_TopEdgeGradient.gameObject.SetActive(false);
        }
        else
        {
            // normalizedPosition.y is 0 at the bottom and 1 at the top, so each gradient shows
            // only while more content lies beyond that edge.
            m_BottomEdgeGradient.gameObject.SetActive(m_ScrollRect.normalizedPosition.y > Util.SUPER_LOW_PRECISION_EPSILON);
            m_TopEdgeGradient.gameObject.SetActive(m_ScrollRect.normalizedPosition.y < (1f - Util.SUPER_LOW_PRECISION_EPSILON));
        }
    }
}
