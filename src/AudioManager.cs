/*
 * Routes the game's audio requests to MasterAudio and a Unity AudioMixer. Awake finds the mixer
 * through MasterAudio's first group bus and sets m_isInitialized; until that happens, most public
 * methods do nothing. SetGameState moves the mixer between snapshots and swaps music, ambience and
 * voice-over through the TransitionTo helpers, which keep handles in m_music, m_ambience and
 * m_voiceover. Update reads those handles to retrigger village music and to bend world SFX pitch
 * and volume with the time scale. Sound names that start with '!' are resolved against the current
 * music before playback. Character sound groups are reference-counted, and volume levels are
 * stored in PlayerPrefs as indices into VOLUMES.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using System.Collections.Generic;
using Core;

public class AudioManager : Singleton<AudioManager>
{
    public enum GameState
    {
        STOP, TEST, LOADING, INTRO, INTRO_BATTLE, BATTLE, BATTLE_WON, BATTLE_LOST, BATTLE_FLEE, VILLAGE, VILLAGE_SUMMONER, VILLAGE_MAP,
    }

    public enum GroundType
    {
        HARD, DIRT, COUNT,
    }

    public enum ButtonType
    {
        NONE, GENERIC, START_BATTLE, BACK, TABSWITCH, TOGGLE, SELECT_GENERIC, SELECT_MISSION, SELECT_SKILL, SELECT_HERO, SELECT_PET, SELECT_ENEMY, CONFIRM_DIALOGUE, NOTIFICATION,
    }

    /// <summary>
    /// Shared as the mixer snapshot transition time for every state and as the fade-out used when
    /// an intro step is forced (skipped).
    /// </summary>
    const float m_introSkipFadeTime = 0.5f;
    const float m_backgroundAmbienceFadeTime = 1.0f;
    /// <summary>
    /// Seconds of unscaled time that must pass before village music is started again after its last
    /// trigger.
    /// </summary>
    const float m_villageMusicMinDelay = 180.0f;

    UnityEngine.Audio.AudioMixer m_mixer;
    bool m_isInitialized = false;
    /// <summary>
    /// Number of loaders holding each sound group id; a group's items are created when its count
    /// leaves 0 and removed when it returns to 0.
    /// </summary>
    Dictionary<string, int> m_soundGroupReferenceCount = new Dictionary<string, int>();
    Dictionary<string, DynamicSoundGroupCreator> m_soundGroupReferences = new Dictionary<string, DynamicSoundGroupCreator>();
    
    private GameState m_gameState;
    bool m_isIntroComplete = true;
    string m_gameStateParam = string.Empty;
    /// <summary>
    /// Starts far below zero so the first village check in Update passes at once, since
    /// unscaledTime - 180 is always greater than -1000.
    /// </summary>
    float m_lastVillageMusicTriggerTime = -1000.0f;
    /// <summary>
    /// Suffix appended to a sound name when a caller asks for ground-specific variants, e.g. "step"
    /// becomes "step_dirt".
    /// </summary>
    private string m_groundType = "_hard";
    PlaySoundResult m_music = null;
    PlaySoundResult m_ambience = null;
    PlaySoundResult m_voiceover = null;
    /// <summary>
    /// Smoothed copy of the audio time scale that drives the WorldSfxPitch mixer parameter.
    /// </summary>
    float m_curTimeScale = 1.0f;
    bool m_isSlomoActive = false;
    float m_originalMaxFrameTime = 0.33f;
    float m_stateTime = 0.0f;
    
    static AudioManager m_instance = null;
    /// <summary>
    /// Mixer values indexed by volume level: level 0 (off) maps to -106 and level 1 (on) maps to 0.
    /// The last index is treated as full volume throughout.
    /// </summary>
    public static readonly float[] VOLUMES = { -106f, 0f };
    public static readonly string GAME_MUSICVOLUME_KEY = "GameOptions_MusicVolume";
    public static readonly string GAME_SFXVOLUME_KEY = "GameOptions_SFXVolume";

    static readonly string[] MUSIC_BUSES = {
        "music",
    };
    static readonly string[] SFX_BUSES = {
        "ambience",
        "battle",
        "ui",
        "movement",
        "voice"
    };

    /// <summary>
    /// Keeps the first instance and destroys later duplicates. Without a MasterAudio instance it
    /// returns before m_isInitialized is set, so the audio system stays disabled.
    /// </summary>
    public void Awake()
    {
        if (m_instance != null && m_instance != this)
        {
            Destroy(gameObject);
            return;
        }

        m_instance = this;

        if (MasterAudio.Instance == null) {
            Debug.LogError("MasterAudio instance missing from scene. It has to be instantiated before the first call to AudioManager. AUDIO SYSTEM DISABLED. If this is an isolated debug/test scene, just drop a MasterAudio prefab instance in there (from AssetsBlitz/Audio).");
            return;
        }
        // The mixer is reached through the first group bus, so MasterAudio needs at least one bus
        // routed to a mixer channel.
        m_mixer = MasterAudio.GroupBuses[0].mixerChannel.audioMixer;
        // Runs the mixer on unscaled time so snapshot transitions still finish when the game's
        // time scale is slowed or paused.
        m_mixer.updateMode = UnityEngine.Audio.AudioMixerUpdateMode.UnscaledTime;
        DontDestroyOnLoad(gameObject);
        // This has to be set before SetGameState, which returns immediately while uninitialized.
        m_isInitialized = true;
        SetGameState(AudioManager.GameState.STOP);
        // Saves the engine's frame-time cap so intro_10 can restore it after INTRO raises it to 10
        // seconds.
        m_originalMaxFrameTime = Time.maximumDeltaTime;
    }

    private void Start()
    {
        AdjustVolume();
    }

    /// <summary>
    /// Clearing the flag turns every guarded method into a no-op until Awake runs again.
    /// </summary>
    public override void Reset()
    {
        m_isInitialized = false;
        base.Reset();
    }

    void Update()
    {
        if (!m_isInitialized)
        {
            return;
        }

        m_stateTime += Time.deltaTime;

        // While in the village, music is restarted once at least 180 unscaled seconds have passed
        // since the last trigger and no non-looping music is still playing. This lets a one-shot
        // track finish before the village theme returns.
        if (m_gameState == GameState.VILLAGE || m_gameState == GameState.VILLAGE_SUMMONER || m_gameState == GameState.VILLAGE_MAP) {
            if (m_lastVillageMusicTriggerTime < Time.unscaledTime - m_villageMusicMinDelay && !IsOneShotMusicPlaying()) {
                TransitionToMusic("ms_village", 0.0f);
                m_lastVillageMusicTriggerTime = Time.unscaledTime;
            }
        }

        if( Core.TimeScaleManager.Get() != null )
        {
            float ufTimeScale = Core.TimeScaleManager.GetAudioTimeScale();
            // Slow motion counts as active at 75% of the base scale or lower, e.g. base 1.0 and
            // audio scale 0.7. The flag makes the downer and upper stingers play once per crossing
            // instead of every frame.
            if( ufTimeScale <= Core.TimeScaleManager.GetBaseTimeScale()*0.75f )
            {
                if( !m_isSlomoActive )
                {
                    m_isSlomoActive = true;
                    PlaySoundAndForget("ui_slomo_downer");
                }
            }
            else if( m_isSlomoActive )
            {
                m_isSlomoActive = false;
                PlaySoundAndForget("ui_slomo_upper");
            }

            // Exponential smoothing: from 1.0 toward a target of 0.5, the value goes 0.9, then
            // 0.82, then about 0.756, so pitch glides instead of jumping.
            m_curTimeScale = 0.8f*m_curTimeScale + 0.2f*ufTimeScale;

            m_mixer.SetFloat("WorldSfxPitch",m_curTimeScale);
            // When sped up in battle, world SFX are ducked by 6 per unit above 1.0, capped at -6.
            // For example, a scale of 1.5 gives -3 and 2.0 or more gives -6. In all other cases
            // the volume is reset to 0.
            if( m_curTimeScale > 1.0f && m_gameState == AudioManager.GameState.BATTLE )
            {
                m_mixer.SetFloat("WorldSfxVolume",-6.0f*Mathf.Min(m_curTimeScale-1.0f,1.0f));
            }
            else
            {
                m_mixer.SetFloat("WorldSfxVolume",0.0f);
            }
        }
    }

    /// <summary>
    /// True only for a non-looping music variation that is playing or waiting on its delay. Looping
    /// tracks such as battle loops therefore never block the village retrigger.
    /// </summary>
    bool IsOneShotMusicPlaying() {
        return m_music != null && m_music.ActingVariation != null && (m_music.ActingVariation.IsPlaying || m_music.ActingVariation.IsWaitingForDelay) && !m_music.ActingVariation.AudioLoops;
    }

    /// <summary>
    /// A negative fadeOutTime means "use the default": the old track still fades out over 0.1 s.
    /// The new handle replaces m_music whether or not playback succeeded.
    /// </summary>
    void TransitionToMusic(string newId, float fadeInTime, float fadeOutTime = -1.0f) {
        if (m_music != null && m_music.ActingVariation != null) {
            if (fadeOutTime >= 0.0f) {
                m_music.ActingVariation.FadeOutNow(fadeOutTime);
            } else {
                m_music.ActingVariation.FadeOutNow(0.1f);
            }
        }
        m_music = PlaySound(newId, fadeInTime);
    }

    /// <summary>
    /// Unlike music, a negative fadeOutTime leaves the previous ambience untouched. Its handle is
    /// simply overwritten, so that ambience is no longer reachable through m_ambience.
    /// </summary>
    void TransitionToAmbience(string newId, float fadeInTime, float fadeOutTime = -1.0f) {
        if (m_ambience != null && m_ambience.ActingVariation != null && fadeOutTime >= 0.0f) {
            m_ambience.ActingVariation.FadeOutNow(fadeOutTime);
        }
        m_ambience = PlaySound(newId, fadeInTime);
    }

    void StopVoiceOver() {
        if (m_voiceover != null && m_voiceover.ActingVariation != null) {
            m_voiceover.ActingVariation.FadeOutNow(0.5f);
        }
    }

    /// <summary>
    /// Stops the current line first, which keeps at most one tracked voice-over; the old one fades
    /// over 0.5 s while the new one starts.
    /// </summary>
    void PlayVoiceOver(string newId) {
        StopVoiceOver();
        m_voiceover = PlaySound(newId, 0.0f);
    }

    /// <summary>
    /// Turns a '!'-prefixed name into a concrete group name that depends on the music playing now.
    /// Names it does not recognize just lose the leading '!'. Callers only pass names that start
    /// with '!'.
    /// </summary>
    string ResolveSound(string name) {
        // The chord variant is chosen from the playback position of the current music. For
        // example, ms_battle at 20 s falls in the 17.44 to 34.99 window and resolves to the "_f"
        // variant. Any other track, or no music, keeps "d".
        if (name == "!cx_duncanvalesong_skill1_chord") {
            string pitch = "d";
            if (m_music != null && m_music.ActingVariation != null) {
                float time = m_music.ActingVariation.VarAudio.time;
                if (m_music.ActingVariation.SoundGroupName == "ms_battle") {
                    if (time < 17.44) {
                        pitch = "d";
                    } else if (time < 34.99) {
                        pitch = "f";
                    } else {
                        pitch = "d";
                    }
                } else if (m_music.ActingVariation.SoundGroupName == "ms_firstbattle_loop") {
                    if (time < 14.77) {
                        pitch = "gs";
                    } else if (time < 18.46) {
                        pitch = "e";
                    } else if (time < 20.38) {
                        pitch = "b";
                    } else if (time < 22.16) {
                        pitch = "a";
                    } else if (time < 25.65) {
                        pitch = "b";
                    } else if (time < 33.216) {
                        pitch = "fs";
                    } else if (time < 36.93) {
                        pitch = "e";
                    } else if (time < 38.82) {
                        pitch = "b";
                    } else if (time < 40.71) {
                        pitch = "a";
                    } else {
                        pitch = "gs";
                    }
                }
            }
            return "cx_duncanvalesong_skill1_chord_" + pitch;
        } else if (name == "!ui_victorypanel_character_levelup") {
            string sfx_tag = string.Empty;
            // The level-up sound gets its "_boss" variant only while the boss victory music (set
            // by BATTLE_WON) is the current track.
            if (m_music != null && m_music.ActingVariation != null && m_music.ActingVariation.SoundGroupName == "ms_bossfight_win") {
                sfx_tag = "_boss";
            }
            return "ui_victorypanel_character_levelup" + sfx_tag;
        }
        return name.Substring(1);
    }

    public void SetGameState(GameState state, string param = "", bool isForcedTransition = false)
    {
        if (!m_isInitialized)
        {
            return;
        }

        // Requests that repeat the current state and param are ignored. Several branches below
        // never assign m_gameState, so repeat calls for those states are not filtered out.
        if (state == m_gameState && param == m_gameStateParam)
        {
            return;
        }

        switch( state )
        {
            case GameState.STOP:
                m_mixer.FindSnapshot("Loading").TransitionTo(AudioManager.m_introSkipFadeTime);
                break;
            case GameState.TEST:
                m_mixer.FindSnapshot("Battle").TransitionTo(AudioManager.m_introSkipFadeTime);
                break;

            case GameState.INTRO:
                // Marks the intro as running, which makes a following BATTLE start the intro
                // battle and makes VILLAGE requests do nothing. It also allows frame steps of up
                // to 10 s until intro_10 or a summon note ends the intro.
                m_isIntroComplete = false;
                Time.maximumDeltaTime = 10.0f;

                switch (param) {
                    case "intro_01":
                        m_mixer.FindSnapshot("Intro").TransitionTo(AudioManager.m_introSkipFadeTime);
                        // Forced transitions (skips) fade the previous ambience over 0.5 s.
                        // Unforced ones leave it playing, per TransitionToAmbience.
                        TransitionToAmbience("am_intro1", 0.0f, isForcedTransition ? m_introSkipFadeTime : -1.0f);
                        TransitionToMusic("ms_intro1", 0);
                        PlayVoiceOver("vo_intro1");
                        m_gameState = GameState.INTRO;
                        break;
                    case "intro_02":
                        m_mixer.FindSnapshot("Intro").TransitionTo(AudioManager.m_introSkipFadeTime);
                        TransitionToAmbience("am_intro2", 0.0f, isForcedTransition ? m_introSkipFadeTime : -1.0f);
                        TransitionToMusic("ms_intro2", 0.0f, isForcedTransition ? m_introSkipFadeTime : -1.0f);
                        PlayVoiceOver("vo_intro2");
                        m_gameState = GameState.INTRO;
                        break;
                    case "intro_03":
                        PlayVoiceOver("vo_intro3");
                        break;
                    case "intro_04":
                        MasterAudio.PlaySoundAndForget("am_intro2_scream", 1.0f, null, 0.8f, null);
                        PlayVoiceOver("vo_intro4");
                        break;
                    case "intro_05":
                        m_mixer.FindSnapshot("Intro").TransitionTo(AudioManager.m_introSkipFadeTime);
                        TransitionToMusic("ms_intro_pre3", 0.0f, 1.0f);
                        PlayVoiceOver("vo_intro5");
                        m_gameState = GameState.INTRO;
                        break;
                    case "intro_06":
                        m_mixer.FindSnapshot("Intro").TransitionTo(AudioManager.m_introSkipFadeTime);
                        TransitionToAmbience("am_intro3", 0.0f, 1.0f);
                        TransitionToMusic("ms_intro3", 0.0f, 3.0f);
                        PlayVoiceOver("vo_intro6");
                        m_gameState = GameState.INTRO;
                        break;
                    case "intro_07":
                        m_mixer.FindSnapshot("Intro").TransitionTo(AudioManager.m_introSkipFadeTime);
                        TransitionToAmbience("am_intro5", 0.0f, isForcedTransition ? m_introSkipFadeTime : -1.0f);
                        TransitionToMusic("ms_intro4", 0.0f, 1.0f);
                        PlayVoiceOver("vo_intro7");
                        m_gameState = GameState.INTRO;
                        break;
                    case "intro_08":
                        PlaySoundAndForget("am_intro4");
                        PlayVoiceOver("vo_intro8");
                        break;
                    case "intro_09":
                        break;
                    case "intro_10":
                        m_mixer.FindSnapshot("Intro").TransitionTo(AudioManager.m_introSkipFadeTime);
                        TransitionToMusic("ms_intro5", 0.0f, 1.0f);
                        StopVoiceOver();
                        m_gameState = GameState.INTRO;
                        // Final intro step: restores the frame-time cap saved in Awake and marks
                        // the intro complete, so the next BATTLE uses the normal battle setup.
                        Time.maximumDeltaTime = m_originalMaxFrameTime;
                        m_isIntroComplete = true;
                        break;
                    case "summonnote1":
                        MasterAudio.PlaySoundAndForget("ui_letter_appear");
                        m_isIntroComplete = true;
                        break;
                    case "summonnote2":
                        MasterAudio.PlaySoundAndForget("ui_letter_open");
                        m_isIntroComplete = true;
                        break;
                }
                break;

            case GameState.BATTLE:
                // A battle that starts during an unfinished intro becomes the intro battle, with
                // its own snapshot, hard ground, and first-battle music and ambience. Later BATTLE
                // requests are ignored while in INTRO_BATTLE.
                if (m_gameState == GameState.INTRO && !m_isIntroComplete) {
                    m_mixer.FindSnapshot("BattleIntro").TransitionTo(AudioManager.m_introSkipFadeTime);
                    SetGroundType(GroundType.HARD);
                    MasterAudio.PlaySoundAndForget("ms_firstbattle_start");
                    TransitionToMusic("ms_firstbattle_loop", 0.15f, 0.5f);
                    TransitionToAmbience("am_stormy", 1.0f, 1.0f);
                    m_gameState = GameState.INTRO_BATTLE;
                } else if (m_gameState != GameState.INTRO_BATTLE) {
                    // Entering battle from any other state, or re-sending BATTLE with no param,
                    // runs the full battle setup. Once already in BATTLE, the params only change
                    // the music: "bossintro" fades the current track over 5 s and "bossfight"
                    // starts the first-battle loop.
                    if (param == string.Empty || m_gameState != GameState.BATTLE) {
                        m_mixer.FindSnapshot("Battle").TransitionTo(AudioManager.m_introSkipFadeTime);
                        SetGroundType(GroundType.DIRT);
                        TransitionToMusic("ms_battle", 0.1f, 0.5f);
                        TransitionToAmbience("am_windy", 1.0f, 1.0f);
                        m_gameState = GameState.BATTLE;
                    } else if (param == "bossintro") {
                        if (m_music != null && m_music.ActingVariation != null) {
                            m_music.ActingVariation.FadeOutNow(5.0f);
                        }
                    } else if (param == "bossfight") {
                        MasterAudio.PlaySoundAndForget("ms_firstbattle_start");
                        TransitionToMusic("ms_firstbattle_loop", 0.15f, 0.5f);
                    }
                }
                break;

            case GameState.BATTLE_WON:
                // Outside the intro battle, the first-battle loop is only started by the
                // "bossfight" param, so finding it playing selects the boss victory track.
                // Otherwise the intro battle gets its own ending and regular battles get
                // ms_battle_win.
                if (m_music != null && m_music.ActingVariation != null && m_music.ActingVariation.SoundGroupName == "ms_firstbattle_loop" && m_gameState != GameState.INTRO_BATTLE) {
                    TransitionToMusic("ms_bossfight_win", 0.0f, 0.5f);
                } else {
                    TransitionToMusic(m_gameState == GameState.INTRO_BATTLE ? "ms_firstbattle_end" : "ms_battle_win", 0.0f, 0.5f);
                }
                m_gameState = state;
                break;

            case GameState.BATTLE_LOST:
                // Same track choice as BATTLE_WON, but a regular loss cuts the old music faster
                // (0.15 s instead of 0.5 s).
                if (m_music != null && m_music.ActingVariation != null && m_music.ActingVariation.SoundGroupName == "ms_firstbattle_loop" && m_gameState != GameState.INTRO_BATTLE) {
                    TransitionToMusic("ms_bossfight_loose", 0.0f, 0.5f);
                } else {
                    TransitionToMusic(m_gameState == GameState.INTRO_BATTLE ? "ms_firstbattle_end" : "ms_battle_loose", 0.0f, 0.15f);
                }
                m_gameState = state;
                break;

            case GameState.BATTLE_FLEE:
                if (m_music != null && m_music.ActingVariation != null) {
                    m_music.ActingVariation.FadeOutNow(1.0f);
                }
                m_gameState = state;
                break;

            case GameState.VILLAGE:
                // Ignored until the intro is complete. No village music starts here: Update starts
                // it on its next frame, because m_gameState becomes VILLAGE.
                if (m_isIntroComplete) {
                    if (m_gameState == GameState.BATTLE &&  m_music != null && m_music.ActingVariation != null) {
                        m_music.ActingVariation.FadeOutNow(1.0f);
                    }
                    m_mixer.FindSnapshot("Village").TransitionTo(AudioManager.m_introSkipFadeTime);
                    TransitionToAmbience("am_village", 1.0f, 1.0f);
                    SetGroundType(GroundType.DIRT);
                    m_gameState = GameState.VILLAGE;
                }
                break;

            case GameState.VILLAGE_SUMMONER:
                break;

            case GameState.VILLAGE_MAP:
                // The story map swaps music. Any other param only restores the village snapshot
                // and keeps the current music.
                if (param == "story") {
                    TransitionToMusic("ms_intro5", 0.0f, 1.0f);
                } else {
                    m_mixer.FindSnapshot("Village").TransitionTo(AudioManager.m_introSkipFadeTime);
                }
                break;
        }

        // Reset on every accepted request, including branches that leave m_gameState unchanged.
        m_stateTime = 0.0f;
    }

    /// <summary>
    /// Only changes the suffix that PlaySound and PlaySoundAndForget try when appendGroundType is
    /// set; COUNT leaves it as it was.
    /// </summary>
    public void SetGroundType(GroundType type)
    {
        if (!m_isInitialized)
        {
            return;
        }

        switch (type)
        {
            case GroundType.DIRT:
                {
                    m_groundType = "_dirt";
                    break;
                }
            case GroundType.HARD:
                {
                    m_groundType = "_hard";
                    break;
                }
        }
    }

    /// <summary>
    /// Plays a group and returns its handle. When uninitialized or given an empty name, it returns
    /// a new PlaySoundResult rather than null. With appendGroundType it prefers the ground-specific
    /// group (e.g. "step_hard") when that exists and otherwise falls back to the plain name.
    /// </summary>
    public PlaySoundResult PlaySound(string name, float fadeInTime = 0.0f, bool appendGroundType = false)
    {
        if (!m_isInitialized || name.Length == 0)
        {
            return new PlaySoundResult();
        }

        if (name[0] == '!') {
            name = ResolveSound(name);
        }

        PlaySoundResult result = null;
        if (appendGroundType && MasterAudio.SoundGroupExists(name + m_groundType))
        {
            result = DarkTonic.MasterAudio.MasterAudio.PlaySound(name + m_groundType);
        }
        else
        {
            result = DarkTonic.MasterAudio.MasterAudio.PlaySound(name);
        }

        // The fade-in reads the group's configured volume, sets it to 0 at once, then fades back
        // up over fadeInTime; a fadeInTime of 0 restores it instantly. This uses the name without
        // the ground suffix, so a ground-specific group played above is not faded by these calls.
        float targetVol = MasterAudio.GetGroupVolume(name);
        MasterAudio.FadeSoundGroupToVolume(name, 0.0f, 0.0f);
        MasterAudio.FadeSoundGroupToVolume(name, targetVol, fadeInTime);
        return result;
    }

    /// <summary>
    /// Same name resolution and ground fallback as PlaySound, but with no fade-in and no handle
    /// returned, so the sound cannot be stopped individually afterwards.
    /// </summary>
    public void PlaySoundAndForget(string name, bool appendGroundType = false)
    {
        if (!m_isInitialized || name.Length == 0)
        {
            return;
        }

        if (name[0] == '!') {
            name = ResolveSound(name);
        }

        if (appendGroundType && MasterAudio.SoundGroupExists(name + m_groundType))
        {
            MasterAudio.PlaySoundAndForget(name + m_groundType);
        }
        else
        {
            MasterAudio.PlaySoundAndForget(name);
        }
    }

    public void PlayButtonSound(ButtonType buttonType)
    {
        if (!m_isInitialized)
        {
            return;
        }

        // NONE and any type not listed play nothing. Several button types share the same click
        // sound.
        switch (buttonType)
        {
            case ButtonType.BACK:
                MasterAudio.PlaySoundAndForget("ui_btn_confirmdialogue");
                break;
            case ButtonType.GENERIC:
                MasterAudio.PlaySoundAndForget("ui_btn_attacktype");
                break;
            case ButtonType.START_BATTLE:
                MasterAudio.PlaySoundAndForget("ui_btn_attacktype");
                break;
            case ButtonType.SELECT_SKILL:
                MasterAudio.PlaySoundAndForget("ui_btn_attacktype");
                break;
            case ButtonType.TABSWITCH:
            case ButtonType.TOGGLE:
            case ButtonType.SELECT_GENERIC:
            case ButtonType.SELECT_MISSION:
                MasterAudio.PlaySoundAndForget("ui_btn_tabswitch");
                break;
            case ButtonType.SELECT_HERO:
            case ButtonType.SELECT_PET:
            case ButtonType.SELECT_ENEMY:
                MasterAudio.PlaySoundAndForget("ui_btn_selectenemy");
                break;
            case ButtonType.CONFIRM_DIALOGUE:
                MasterAudio.PlaySoundAndForget("ui_btn_confirmdialogue");
                break;
            case ButtonType.NOTIFICATION:
                MasterAudio.PlaySoundAndForget("ui_btn_selectenemy");
                break;
        }
    }

    public void PlayStoryVoiceOver(int storyId, int storyIndex) {
        // Builds the group name from both ids, e.g. storyId 3 and storyIndex 2 give
        // "vo_story_3_2". If no such group exists, nothing happens and the current voice-over
        // keeps playing.
        string soundGroupName = "vo_story_" + storyId + "_" + storyIndex;
        if (MasterAudio.SoundGroupExists(soundGroupName)) {
            PlayVoiceOver(soundGroupName);
        }
    }

    public void StopStoryVoiceOver() {
        StopVoiceOver();
    }

    public void StopSound(PlaySoundResult playSoundResult, float fadeOutTime = 0.0f)
    {
        if (!m_isInitialized)
        {
            return;
        }

        // Only a variation that is still playing is faded. A fadeOutTime of 0 passes 0 to
        // FadeOutNow.
        if (playSoundResult.ActingVariation != null && playSoundResult.ActingVariation.IsPlaying)
        {
            playSoundResult.ActingVariation.FadeOutNow(fadeOutTime);
        }
    }

    public void StopSound(string name, float fadeOutTime = 0.0f)
    {
        if (!m_isInitialized)
        {
            return;
        }

        // A positive fade time fades every instance of the group; zero or a negative value stops
        // them all at once.
        if (fadeOutTime > 0.0f)
        {
            MasterAudio.FadeOutAllOfSound(name, fadeOutTime);
        }
        else
        {
            MasterAudio.StopAllOfSound(name);
        }
    }

    public void PlayStatusEffectIn(EffectType type)
    {
        // Effect types without a case play nothing. The initialized check happens inside
        // PlaySoundAndForget.
        switch (type)
        {
            case EffectType.Shield:
                PlaySoundAndForget("fx_shield_passive", false);
                break;
            case EffectType.WyldShield:
                PlaySoundAndForget("fx_shield_thorn_passive", false);
                break;
            case EffectType.Revive:
                PlaySoundAndForget("fx_revive", false);
                break;
            case EffectType.Heal:
                PlaySoundAndForget("fx_heal", false);
                break;
            case EffectType.Freeze:
                PlaySoundAndForget("fx_freeze_passive", false);
                break;
            case EffectType.Buff:
                PlaySoundAndForget("fx_buff_passive", false);
                break;
            case EffectType.Burning:
                PlaySoundAndForget("fx_burning_passive", false);
                break;
            case EffectType.ChargeUp:
                PlaySoundAndForget("fx_chargeup_passive", false);
                break;
            case EffectType.Cleanse:
                PlaySoundAndForget("fx_cleanse", false);
                break;
            case EffectType.Regenerate:
                PlaySoundAndForget("fx_regenerate_passive", false);
                break;
            case EffectType.Debuff:
                PlaySoundAndForget("fx_debuff_passive", false);
                break;
            case EffectType.Mark:
                PlaySoundAndForget("fx_mark_passive", false);
                break;
            case EffectType.Reflect:
                PlaySoundAndForget("fx_reflect_passive", false);
                break;
        }
    }

    public void PlayStatusEffectOut(EffectType type)
    {
        switch (type)
        {
            // ChargeUp is listed with an empty case, so it ends silently just like the unlisted
            // types.
            case EffectType.ChargeUp:
                break;
            case EffectType.Debuff:
                PlaySoundAndForget("fx_status_end", false);
                break;
            case EffectType.Tangle:
                PlaySoundAndForget("fx_tangle_end", false);
                break;
            case EffectType.Poison:
                PlaySoundAndForget("fx_poison_end", false);
                break;
        }
    }

    public void PlayStatusEffectFail(EffectType type)
    {
    }

    /// <summary>
    /// Registers one user of a sound group. The first user's creator is kept under this object
    /// (which survives scene loads, see Awake) and builds the group. Creators passed by later users
    /// of the same id are destroyed. For example, loading id "A" twice leaves one creator and a
    /// count of 2.
    /// </summary>
    public void LoadSoundGroup(string soundGroupId, DynamicSoundGroupCreator soundGroupCreator, ActionStateHandler actionStateHandler)
    {
        if (soundGroupCreator != null)
        {
            // These flags are turned off before the initialized check, so a creator passed in
            // never builds or clears groups by itself, even while audio is disabled.
            soundGroupCreator.createOnAwake = false;
            soundGroupCreator.removeGroupsOnSceneChange = false;
        }

        if (!m_isInitialized)
        {
            return;
        }

        // Empty and "character" ids are not counted. The handler's sounds are switched off
        // instead, and nothing is created.
        if (soundGroupId == string.Empty || soundGroupId == "character")
        {
            if (actionStateHandler != null)
            {
                actionStateHandler.SetSoundsEnabled(false);
            }
            return;
        }

        if (m_soundGroupReferenceCount.ContainsKey(soundGroupId) == false)
        {
            m_soundGroupReferenceCount[soundGroupId] = 0;
        }

        if (m_soundGroupReferenceCount[soundGroupId] == 0)
        {
            if (soundGroupCreator == null)
            {
                Debug.LogWarning("Character " + soundGroupId + " has no sound group");
            }
            else
            {
                soundGroupCreator.gameObject.transform.SetParent(gameObject.transform);
                m_soundGroupReferences[soundGroupId] = soundGroupCreator;
                soundGroupCreator.CreateItems();
            }
        }
        else if (soundGroupCreator != null)
        {
            Destroy(soundGroupCreator.gameObject);
        }

        // The count goes up even when the first loader had no creator.
        m_soundGroupReferenceCount[soundGroupId]++;
    }

    /// <summary>
    /// Releases one user. Counts never drop below 0, and an id that was never loaded is recorded
    /// with a count of 0. When the count reaches 0, the stored creator removes its group items and
    /// its GameObject is destroyed.
    /// </summary>
    public void UnloadSoundGroup(string soundGroupId)
    {
        if (!m_isInitialized)
        {
            return;
        }

        if (soundGroupId == string.Empty || soundGroupId == "character")
        {
            return;
        }

        if (m_soundGroupReferenceCount.ContainsKey(soundGroupId))
        {
            if (m_soundGroupReferenceCount[soundGroupId] > 0)
            {
                m_soundGroupReferenceCount[soundGroupId]--;
            }
        }
        else
        {
            m_soundGroupReferenceCount[soundGroupId] = 0;
        }

        if (m_soundGroupReferenceCount[soundGroupId] == 0 && m_soundGroupReferences.ContainsKey(soundGroupId) && m_soundGroupReferences[soundGroupId] != null)
        {
            m_soundGroupReferences[soundGroupId].RemoveItems();
            Destroy(m_soundGroupReferences[soundGroupId].gameObject);
        }
    }

    /// <summary>
    /// Only the SFX buses are paused; music on the "music" bus keeps playing.
    /// </summary>
    public void PauseSFX()
    {
        foreach (string sfxBus in SFX_BUSES)
        {
            MasterAudio.PauseBus(sfxBus);
        }
    }

    public void UnPauseSFX()
    {
        foreach (string sfxBus in SFX_BUSES)
        {
            MasterAudio.UnpauseBus(sfxBus);
        }
    }

    /// <summary>
    /// The level is an index into VOLUMES. It is saved first, then AdjustVolume reapplies both
    /// stored levels to the mixer.
    /// </summary>
    public void SetSFXVolume(int level)
    {
        PlayerPrefs.SetInt(GAME_SFXVOLUME_KEY, level);
        PlayerPrefs.Save();
        AdjustVolume();
    }

    public void SetMusicVolume(int level)
    {
        PlayerPrefs.SetInt(GAME_MUSICVOLUME_KEY, level);
        PlayerPrefs.Save();
        AdjustVolume();
    }

    public void SetMusicEnabled(bool enable)
    {
        // Enabled stores the last index (full volume, 1), disabled stores 0 (-106).
        SetMusicVolume(enable ? VOLUMES.Length - 1 : 0);
    }

    public void SetSFXEnabled(bool enable)
    {
        SetSFXVolume(enable ? VOLUMES.Length - 1 : 0);
    }

    private void AdjustVolume()
    {
        // If either key is missing, both are reset to full volume so the two settings always start
        // out together.
        if (!PlayerPrefs.HasKey(GAME_SFXVOLUME_KEY) || !PlayerPrefs.HasKey(GAME_MUSICVOLUME_KEY))
        {
            PlayerPrefs.SetInt(GAME_MUSICVOLUME_KEY, VOLUMES.Length - 1);
            PlayerPrefs.SetInt(GAME_SFXVOLUME_KEY, VOLUMES.Length - 1);
        }

        // The stored level is capped at the last index before it is used as an array index, e.g. a
        // stored 5 is treated as 1.
        int sfxLevel = Mathf.Min(VOLUMES.Length - 1, PlayerPrefs.GetInt(GAME_SFXVOLUME_KEY, VOLUMES.Length - 1));
        Debug.Log("SFX Volume Level: " + sfxLevel);
        m_mixer.SetFloat("SfxVolume", VOLUMES[sfxLevel]);

        int musicLevel = Mathf.Min(VOLUMES.Length - 1, PlayerPrefs.GetInt(GAME_MUSICVOLUME_KEY, VOLUMES.Length - 1));
        Debug.Log("Music Volume Level: " + musicLevel);
        m_mixer.SetFloat("MusicVolume", VOLUMES[musicLevel]);
    }

    public bool IsMusicEnabled()
    {
        // Any level above 0 counts as enabled. A missing key defaults to the last index, so music
        // counts as enabled before it is ever set.
        return PlayerPrefs.GetInt(GAME_MUSICVOLUME_KEY, VOLUMES.Length - 1) > 0;
    }

    public bool IsSFXEnabled()
    {
        return PlayerPrefs.GetInt(GAME_SFXVOLUME_KEY, VOLUMES.Length - 1) > 0;
    }

    public string CurrentMusicLevel()
    {
        // Builds a localized label followed by the level's name, e.g. "<Music> <On>" for level 1.
        return string.Format(I2.Loc.ScriptLocalization.TXT_SCRIPTS_AudioManager_Music + " {0}", NameForVolumeLevel(PlayerPrefs.GetInt(GAME_MUSICVOLUME_KEY)));
    }

    public string CurrentSFXLevel()
    {
        return string.Format(I2.Loc.ScriptLocalization.TXT_SCRIPTS_AudioManager_SFX + " {0}", NameForVolumeLevel(PlayerPrefs.GetInt(GAME_SFXVOLUME_KEY)));
    }

    /// <summary>
    /// Only levels 0 and 1 have names; any other value shows as "?".
    /// </summary>
    private string NameForVolumeLevel(int level)
    {
        switch (level)
        {
            case 0: return I2.Loc.ScriptLocalization.TXT_SCRIPTS_AudioManager_Off;
            case 1: return I2.Loc.ScriptLocalization.TXT_SCRIPTS_AudioManager_On;
        }
        return "?";
    }
}
