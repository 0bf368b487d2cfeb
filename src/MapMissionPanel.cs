/*
 * Drives one mission entry on the map list. SetUp fills in the name, hero-piece icon, reward
 * hints, lock state and difficulty tint from the battle database, and wires the select button to
 * the picker's callback. Each frame, Update counts down the hero-piece reset timer, toggles the
 * found-versus-chance reward labels, and starts an unlock effect when the stored recent-win key
 * matches this battle's needKey. The effect plays for its particle lifetime, after which
 * CleanUpUnlockAnimation unlocks the panel. All per-frame work pauses while loading, fading or
 * while the owning picker is animating.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class MapMissionPanel : MonoBehaviour
{
    // Instance Variables
    public Text m_MissionName;
    public Button m_SelectButton;
    public SpriteSwapper m_HeroPieceImage;
    public GameObject m_FoundRewardsImage;
    public GameObject m_FoundRewardsText;
    public GameObject m_ChanceRewardsText;
    public Image m_LockImage;
    public ZoopAnimation m_SelectedImage;
    public Image m_Selected;
    public Image m_UnSelectedImage;
    public Text m_DescriptionText;
    public GameObject m_UnlockFX;
    public Canvas m_UnlockFXCanvas;

    MapMissionPicker m_MissionPicker;
    int m_MissionIndex;
    int m_BattleID;

    /// <summary>
    /// -1 means no countdown is running, and a positive value is the seconds left; MapMissionPicker
    /// reads this value to show its reset text.
    /// </summary>
    [NonSerialized]
    public float m_DailyPieceResetTime = -1f;    //The time when the HeroPieceImage will be reset

    bool m_PlayingUnlockAnimation = false;
    float m_UnlockDuration = 0;
    /// <summary>
    /// Seconds elapsed in the unlock effect, which Update compares against m_UnlockDuration.
    /// </summary>
    float m_Timer = 0;
    public static readonly string RECENT_BATTLE_WIN_KEY = "BattleWinKey";

    public virtual void SetUp(MapMissionPicker missionPicker, menu_Map.MapLocation.Mission mission, int index, Action<int> missionSelectAction)
    {
        m_MissionPicker = missionPicker;
        m_MissionIndex = index;
        m_BattleID = mission.m_BattleID;

        m_MissionName.text = mission.m_MissionName;
        m_SelectedImage.gameObject.SetActive(false);

        // A positive reset timestamp is converted to seconds remaining, and the piece icon is
        // greyed only while that value is still positive, so a timestamp already passed leaves the
        // countdown at or below zero.
        int resetTime = DB.BattleDB.GetBattlePieceResetTime(mission.m_BattleID);
        m_DailyPieceResetTime = -1f;
        if (resetTime > 0)
        {
            m_DailyPieceResetTime = DBTimeHelper.SecondsUntilTimestamp(resetTime);
            if (m_DailyPieceResetTime > 0)
            {
                m_HeroPieceImage.myImg.color = Color.grey;
            }
        }

        // Found-reward visuals show while a countdown runs and the chance text shows otherwise;
        // Update repeats this every frame as the countdown runs out.
        if (m_FoundRewardsImage != null)
            m_FoundRewardsImage.SetActive(m_DailyPieceResetTime > 0);
        if (m_FoundRewardsImage != null)
            m_FoundRewardsText.SetActive(m_DailyPieceResetTime > 0);
        if (m_FoundRewardsImage != null)
            m_ChanceRewardsText.SetActive(m_DailyPieceResetTime <= 0);

        m_DescriptionText.text = mission.m_MissionDescription;

        // The piece ID maps to a rank-up class and then to a character, whose icon path becomes
        // the piece sprite; if any link is missing, the current sprite stays.
        int pieceID = DB.BattleDB.GetBattleHeroPieceID(mission.m_BattleID);
        if (pieceID > 0)
        {
            int classID = DB.ClassDB.GetRankupItemClass(pieceID);
            GSCharacter character = GSCharacter.ByClassID(classID);
            if (character != null)
            {
                string img = ResourcePaths.PATH_HERO_ICONS + character.image;
                m_HeroPieceImage.SetSprite(img, false);
            }
        }

        // A click reports this panel's index to the picker's callback and then plays the selection
        // sound; PlayUnlockAnimation also triggers both by invoking this event.
        m_SelectButton.onClick.AddListener(() => missionSelectAction(m_MissionIndex));
        m_SelectButton.onClick.AddListener(() => 
            { 
                Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.SELECT_MISSION); 
            }
        );
        // A pending unlock sequence keeps the panel locked even when the database says it is
        // unlocked, so that the effect can reveal it and CleanUpUnlockAnimation can unlock it
        // afterwards.
        SetUnlocked(DB.BattleDB.BattleIsUnlocked(mission.m_BattleID) && !UnlockSequenceReady());

        // Beaten battles get a black unselected background, and all others get white.
        if (DB.BattleDB.BattleIsBeaten(mission.m_BattleID))
        {
            m_UnSelectedImage.color = Color.black;
        }
        else
        {
            m_UnSelectedImage.color = Color.white;
        }

        // The selected highlight follows the map's chosen difficulty: 2 and 1 get their own
        // colours, and any other value gets the easy colour.
        if (menu_Map.s_SelectedDifficulty == 2)
        {
            m_Selected.color = ColorConstants.difficultyDoom;
        }
        else if (menu_Map.s_SelectedDifficulty == 1)
        {
            m_Selected.color = ColorConstants.difficultyHard;
        }
        else
        {
            m_Selected.color = ColorConstants.difficultyEasy;
        }


    }

    public int GetIndex()
    {
        return m_MissionIndex;
    }

    public void PlayUnlockAnimation()
    {
        // The stored win key is overwritten with -1 first; because Update checks
        // UnlockSequenceReady every frame, this stops the consumed key from restarting the effect.
        PlayerPrefs.SetInt(RECENT_BATTLE_WIN_KEY, -1);
        // Invoking the click selects this mission through the same listeners a tap would use.
        m_SelectButton.onClick.Invoke();
        m_PlayingUnlockAnimation = true;
        // Overriding sorting lifts the effect canvas above its neighbours, and disabling the
        // parent ScrollRect stops scrolling while the effect plays; CleanUpUnlockAnimation reverts
        // both.
        m_UnlockFXCanvas.overrideSorting = true;
        GetComponentInParent<ScrollRect>().enabled = false;

        m_UnlockFX.gameObject.SetActive(true);
        // The effect's lifetime becomes the duration that Update compares m_Timer against.
        m_UnlockDuration = GameUtil.CalculateEffectLifetime(m_UnlockFX);

        Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_area_unlock");
    }

    public void CleanUpUnlockAnimation()
    {
        m_PlayingUnlockAnimation = false;
        m_UnlockFXCanvas.overrideSorting = false;
        GetComponentInParent<ScrollRect>().enabled = true;
        m_UnlockFX.gameObject.SetActive(false);
        SetUnlocked(true);
    }

    bool UnlockSequenceReady()
    {
        // Battles missing from the database never match, and an unset pref reads as -1.
        return DB.BattleDB.s_Battles.ContainsKey(m_BattleID) && PlayerPrefs.GetInt(RECENT_BATTLE_WIN_KEY, -1) == DB.BattleDB.s_Battles[m_BattleID].needKey;
    }

    void SetUnlocked(bool unlocked)
    {
        if (unlocked)
        {
            m_SelectButton.interactable = true;
            m_LockImage.gameObject.SetActive(false);
            m_DescriptionText.gameObject.SetActive(true);
        }
        else
        {
            m_SelectButton.interactable = false;
            m_LockImage.gameObject.SetActive(true);
            m_DescriptionText.gameObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        RewardSequenceScreen.OnRewardSquenceCompleted += ItemsUpdated;
    }

    void OnDisable()
    {
        RewardSequenceScreen.OnRewardSquenceCompleted -= ItemsUpdated;
    }

    void ItemsUpdated()
    {
        // After a reward sequence completes, a panel with no active countdown re-reads the reset
        // timestamp, since the battle may now have one; an active countdown is left alone.
        if (m_DailyPieceResetTime <= 0)
        {
            int resetTime = DB.BattleDB.GetBattlePieceResetTime(m_BattleID);
            if (resetTime > 0)
            {
                m_DailyPieceResetTime = DBTimeHelper.SecondsUntilTimestamp(resetTime);
            }
        }
    }

    void Update()
    {
        // Returning early also freezes the countdown and the unlock timer during loads, fades and
        // picker animations, so they resume later instead of jumping ahead.
        if (Singleton<LoadingManager>.Instance.IsLoading() || Singleton<LoadingManager>.Instance.isFading || m_MissionPicker.IsAnimating())
            return;

        if (m_DailyPieceResetTime > 0)
        {
            m_DailyPieceResetTime -= Time.deltaTime;
            // Crossing zero restores the piece icon colour that SetUp greyed.
            if (m_DailyPieceResetTime <= 0)
            {
                m_HeroPieceImage.myImg.color = Color.white;
            }
        }

        if (m_FoundRewardsImage != null)
            m_FoundRewardsImage.SetActive(m_DailyPieceResetTime > 0);
        if (m_FoundRewardsImage != null)
            m_FoundRewardsText.SetActive(m_DailyPieceResetTime > 0);
        if (m_FoundRewardsImage != null)
            m_ChanceRewardsText.SetActive(m_DailyPieceResetTime <= 0);


        // The map-wide island unlock sequence takes precedence, so this panel's own effect waits
        // until it ends.
        if (!menu_Map.s_PlayingIslandUnlockSequence && UnlockSequenceReady())
        {
            PlayUnlockAnimation();
        }

        if (m_PlayingUnlockAnimation)
        {
            m_Timer += Time.deltaTime;
            if (m_Timer > m_UnlockDuration)
            {
                CleanUpUnlockAnimation();
            }
        }
    }
}
