using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// State and start of the tutorial manager. StartSceneManager instantiates the prefab holding this
/// component after login; once StartScene's post-login pass is done the manager either loads the
/// Village (intro already finished) or plays the intro steps from the saved checkpoint. The object
/// is kept across scenes, since the intro's coroutines span scene loads.
/// </summary>
public partial class IntroTutorialManager : MonoBehaviour
{
	public static IntroTutorialManager Instance;

	public static bool isTutorial;
	public static bool isIntroBattle;
	public static bool isShowingLevelUp;
	public static bool pendingConditionalCheck;
	public static bool blockCharacterSelection;
	public static bool tutorialTrueStrike;
	public static bool hideAutoSkillDescription;
	public static bool freeMapControl;

	/// <summary>Checkpoints entered in this run of the intro; StartSceneManager resets it on restart.</summary>
	public static int checkpointsCleared;

	public static readonly string TUTORIAL_PROGRESS_KEY = "TUTORIAL_PROGRESS_KEY";

	/// <summary>Intro checkpoint number (1..N) to the key the server keeps for it.</summary>
	public static readonly Dictionary<int, int> checkpointKeys = new Dictionary<int, int>()
	{
		{ 1, 7001 }, { 2, 7002 }, { 3, 7003 }, { 4, 7004 }, { 5, 7005 }, { 6, 7006 },
	};

	/// <summary>Key owned once the whole intro is done.</summary>
	public static readonly int KEY_TUTORIAL_END_1 = 7100;

	/// <summary>Done key of each conditional tutorial (every type but NONE).</summary>
	private static readonly Dictionary<ConditionalTutType, int> conditonalTutDoneKeys = new Dictionary<ConditionalTutType, int>()
	{
		{ ConditionalTutType.RANKUP, 7201 },
		{ ConditionalTutType.FIRST_DEFEAT, 7202 },
		{ ConditionalTutType.FIRST_PET, 7203 },
		{ ConditionalTutType.ARENA_START_FIRST_BATTLE, 7204 },
		{ ConditionalTutType.ARENA_POST_START, 7205 },
		{ ConditionalTutType.ARENA_END, 7206 },
		{ ConditionalTutType.SKILL_GEM, 7207 },
		{ ConditionalTutType.PRE_CAER_PROPERTY, 7208 },
		{ ConditionalTutType.HARDMODE, 7209 },
		{ ConditionalTutType.SLOT4UNLOCK, 7210 },
		{ ConditionalTutType.SUMMONER_REVIEW, 7211 },
		{ ConditionalTutType.ARENA_START_FIRST_WIN, 7212 },
		{ ConditionalTutType.SIDEQUEST_PART1START, 7213 },
		{ ConditionalTutType.SIDEQUEST_PART1SPEEDUP, 7214 },
		{ ConditionalTutType.SIDEQUEST_PART1COLLECT, 7215 },
		{ ConditionalTutType.SIDEQUEST_PART1END, 7216 },
		{ ConditionalTutType.SIDEQUEST_PART2START, 7217 },
		{ ConditionalTutType.SIDEQUEST_PART2END, 7218 },
		{ ConditionalTutType.SIDEQUEST_FIRSTLOSS, 7219 },
	};

	private static readonly ConditionalTutType[] SIDEQUEST_TUTORIALS =
	{
		ConditionalTutType.SIDEQUEST_PART1START, ConditionalTutType.SIDEQUEST_PART1SPEEDUP,
		ConditionalTutType.SIDEQUEST_PART1COLLECT, ConditionalTutType.SIDEQUEST_PART1END,
		ConditionalTutType.SIDEQUEST_PART2START, ConditionalTutType.SIDEQUEST_PART2END,
	};

	/// <summary>Battle speeches queued by the intro, handed to StoryDB when their battle runs.</summary>
	public static List<DB.StoryDB.BattleStory> queuedBattleStories = new List<DB.StoryDB.BattleStory>();

	public IntroTutorialOverlay overlay;
	public UITutorialPrefabScreen tutorialPrefabScreen;
	public GameObject speech;
	public GameObject background;
	public Camera introTutorialCamera;
	public GameObject buttonGlowPrefab2;

	private GameObject tutorialGlow;
	private Camera sceneCam;
	private List<UITutorialType> stepUIStatesToDisable = new List<UITutorialType>();
	private List<int> availableClasses = new List<int>();

	private int savedIntroProgress;
	private bool inCheckpoint;
	private bool m_RunningIntro;
	private bool shouldFadeIn;
	private float queuedFadeInDuration;
	private bool m_wasStepSkipped;
	private bool skipClicked;

	private void Awake()
	{
		// A restart builds StartScene again, which makes a new manager; the old one goes with its
		// coroutines.
		if (Instance != null && Instance != this)
		{
			Destroy(Instance.gameObject);
		}
		Instance = this;
		if (transform.parent == null)
		{
			DontDestroyOnLoad(gameObject);
		}
		isTutorial = false;
		isIntroBattle = false;
		blockCharacterSelection = false;
		tutorialTrueStrike = false;
		hideAutoSkillDescription = false;
		freeMapControl = false;
		queuedBattleStories.Clear();
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// Waits for StartScene's post-login pass (startSceneRan), then takes over from it.
	/// </summary>
	private IEnumerator Start()
	{
		while (!BlitzHelper.startSceneRan || BlitzHelper.currentUser == null)
		{
			yield return null;
		}
		// StartSceneManager sets startSceneRan just before its own last steps; one frame more lets
		// them finish.
		yield return null;

		if (BlitzHelper.currentUser.keys.ContainsKey(KEY_TUTORIAL_END_1))
		{
			yield return LoadVillage();
			yield break;
		}
		yield return RunIntro();
	}

	/// <summary>
	/// Plays TutorialData's intro sequence; steps of checkpoints cleared in an earlier session are
	/// skipped (see DoTutorialStep). The end key is granted when the sequence completes.
	/// </summary>
	private IEnumerator RunIntro()
	{
		List<string> sequence = TutorialData.Instance.introSequence;
		if (sequence == null || sequence.Count == 0)
		{
			Debug.LogError("IntroTutorialManager: TutorialData has no intro sequence; loading the village.");
			yield return LoadVillage();
			yield break;
		}

		isTutorial = true;
		m_RunningIntro = true;
		savedIntroProgress = GetIntroTutorialProgress();
		checkpointsCleared = 0;
		inCheckpoint = false;
		// The intro's battles take the heroes its summon steps gave; a resume finds those it already
		// gave among the player's heroes.
		availableClasses.Clear();
		foreach (string stepId in sequence)
		{
			TutorialStep summon;
			if (TutorialData.Instance.steps.TryGetValue(stepId, out summon) && summon.type == "summon" && summon.character != null
				&& BlitzHelper.currentUser.GetUnitByClassID(summon.character.classID) != null)
			{
				availableClasses.Add(summon.character.classID);
			}
		}
		UIStateHelper_SetAllTutorialStartState();
		Singleton<AnalyticsManager>.Instance.DoTutorialStep("intro start", savedIntroProgress);

		foreach (string stepId in sequence)
		{
			TutorialStep step;
			if (!TutorialData.Instance.steps.TryGetValue(stepId, out step) || step == null)
			{
				Debug.LogError("Intro: Invalid step id \"" + stepId + "\".");
				continue;
			}
			yield return DoTutorialStep(step);
		}

		m_RunningIntro = false;
		isTutorial = false;
		isIntroBattle = false;
		blockCharacterSelection = false;
		if (!BlitzHelper.currentUser.keys.ContainsKey(KEY_TUTORIAL_END_1))
		{
			ServerManager.Instance.SendMSG_addKey(KEY_TUTORIAL_END_1, false);
			BlitzHelper.currentUser.keys.Add(KEY_TUTORIAL_END_1, 1);
		}
		PlayerPrefs.SetInt(TUTORIAL_PROGRESS_KEY, checkpointKeys.Count);
		Singleton<AnalyticsManager>.Instance.DoTutorialStep("intro end", checkpointKeys.Count);

		if (overlay != null)
		{
			overlay.ClearUITutorialRequiredTarget();
			overlay.blackCover.gameObject.SetActive(false);
		}
		if (tutorialPrefabScreen != null)
		{
			tutorialPrefabScreen.gameObject.SetActive(false);
		}
		UIStateHelper_SetAllTutorialEndState();

		if (SceneManager.GetActiveScene().name != "Village")
		{
			yield return LoadVillage();
		}
		ConditionalTutorialsCheck();
	}

	/// <summary>
	/// Runs one step, then turns off the UI types the step enabled for itself. While the intro
	/// resumes, steps outside a checkpoint block that belong to an already cleared checkpoint are
	/// skipped; the checkpoint blocks themselves always run, so the scene is rebuilt.
	/// </summary>
	private IEnumerator DoTutorialStep(TutorialStep step)
	{
		if (m_RunningIntro && !inCheckpoint && step.type != "enterCheckpoint" && checkpointsCleared < savedIntroProgress)
		{
			yield break;
		}

		// The buttons a step allows are usable while it runs.
		if (step.allowedUIButtons != null)
		{
			foreach (UITutorialType uiType in step.allowedUIButtons)
			{
				UIStateHelper_SetActiveForStep(uiType);
			}
		}

		// The intro brings up the village itself where it waits for it in the start scene: after its
		// first slides, and when a resume rebuilds a checkpoint in the village.
		if (m_RunningIntro && step.type == "waitForVillage" && SceneManager.GetActiveScene().name == "StartScene")
		{
			StartCoroutine(LoadVillage());
		}

		if (step.type == "battle")
		{
			// A battle step holds until its battle is left, while the steps after it (startWave, the
			// intro battle's prompts) act during that battle: it runs beside them, and the sequence
			// goes on once the battle has started.
			bool ended = false;
			StartCoroutine(RunThen(ExecuteStep(step), () => ended = true));
			while (!ended && (BattleManager.Instance() == null || !BattleManager.Instance().isTutorialBattle))
			{
				yield return null;
			}
			// The loader the step put up before the scene change comes down once the battle is there.
			Singleton<LoadingManager>.Instance.HideBigLoad(false);
		}
		else
		{
			yield return ExecuteStep(step);
		}

		foreach (UITutorialType uiType in stepUIStatesToDisable)
		{
			Singleton<UITutorialStateManager>.Instance.SetEnabled(uiType, false, true);
		}
		stepUIStatesToDisable.Clear();
	}

	private IEnumerator RunThen(IEnumerator routine, System.Action then)
	{
		yield return routine;
		then();
	}

	/// <summary>
	/// Records intro checkpoint n on the server, locally and in PlayerPrefs (which LoginManager reads
	/// back if the server lost it).
	/// </summary>
	private void GiveCheckpointKey(int n)
	{
		int key;
		if (!checkpointKeys.TryGetValue(n, out key))
		{
			Debug.LogWarning("IntroTutorialManager.GiveCheckpointKey: no key for checkpoint " + n);
			return;
		}
		if (!BlitzHelper.currentUser.keys.ContainsKey(key))
		{
			ServerManager.Instance.SendMSG_addKey(key, false);
			BlitzHelper.currentUser.keys.Add(key, 1);
		}
		if (PlayerPrefs.GetInt(TUTORIAL_PROGRESS_KEY, 0) < n)
		{
			PlayerPrefs.SetInt(TUTORIAL_PROGRESS_KEY, n);
		}
		Singleton<AnalyticsManager>.Instance.DoTutorialStep("checkpoint " + n, n);
	}

	/// <summary>
	/// Checkpoints reached: the highest owned checkpoint key or the PlayerPrefs copy, all of them
	/// once the end key is owned.
	/// </summary>
	public static int GetIntroTutorialProgress()
	{
		int progress = Mathf.Clamp(PlayerPrefs.GetInt(TUTORIAL_PROGRESS_KEY, 0), 0, checkpointKeys.Count);
		LocalUser user = BlitzHelper.currentUser;
		if (user != null && user.keys != null)
		{
			if (user.keys.ContainsKey(KEY_TUTORIAL_END_1))
			{
				return checkpointKeys.Count;
			}
			foreach (KeyValuePair<int, int> checkpoint in checkpointKeys)
			{
				if (checkpoint.Key > progress && user.keys.ContainsKey(checkpoint.Value))
				{
					progress = checkpoint.Key;
				}
			}
		}
		return progress;
	}

	/// <summary>
	/// Starts a check of every unforced conditional tutorial; while the village is not ready the
	/// check is kept pending and run from Update.
	/// </summary>
	public void ConditionalTutorialsCheck()
	{
		if (VillageManager.Instance == null || !VillageManager.Instance.IsReady())
		{
			pendingConditionalCheck = true;
			return;
		}
		ForceConditionalTutorialCheck(ConditionalTutType.NONE);
	}

	private void Update()
	{
		if (pendingConditionalCheck && !isTutorial
			&& SceneManager.GetActiveScene().name == "Village"
			&& VillageManager.Instance != null && VillageManager.Instance.IsReady())
		{
			pendingConditionalCheck = false;
			ForceConditionalTutorialCheck(ConditionalTutType.NONE);
		}
	}

	/// <summary>
	/// Shows the big load, then loads the Village; ends once the Village scene is active.
	/// </summary>
	public IEnumerator LoadVillage()
	{
		Singleton<LoadingManager>.Instance.ShowBigLoad(null, -1f, () =>
		{
			SceneManager.LoadScene("Village");
		});
		while (SceneManager.GetActiveScene().name != "Village")
		{
			yield return null;
		}
	}

	/// <summary>
	/// Waits the duration; a tap after the non-skippable part ends it early.
	/// </summary>
	private IEnumerator SkippableWait(float duration, float nonSkipableDuration)
	{
		float start = Time.time;
		while (Time.time - start < duration)
		{
			if (Time.time - start >= nonSkipableDuration && Input.GetMouseButtonDown(0))
			{
				break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Waits until the battle reaches wave w (group w-1), the skip button is pressed or the battle
	/// scene is left.
	/// </summary>
	private IEnumerator WaitForBattleWave(int wave)
	{
		while (!skipClicked && CombatHelper_IsBattleScene())
		{
			BattleManager manager = BattleManager.Instance();
			if (manager != null && manager.currentGroup >= wave - 1)
			{
				break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Ends a guided step when the player has done what it asks: "map"/"back" wait for the overlay's
	/// prompt button, "open:MENU"/"close:MENU" for that village menu (a VillageManager.MenuType) to
	/// be open or closed, "tutorialShop" for the shop, then shows it on its keys in the tutorial's
	/// mode (only the tutorial key for sale), "buyKey" for a summon key in hand, "dragHero_Map"/"dragHero_SideQuest" show
	/// the drag hint until a hero is placed, "useAoe" shows the hint; anything else waits for a tap
	/// (or the step's duration when it has one).
	/// </summary>
	private IEnumerator SpecialAction(IntroTutorialStep step)
	{
		string action = step.specialAction;
		float duration = step.duration * TutorialData.Instance.timescale;
		float nonSkip = step.nonSkipableDuration * TutorialData.Instance.timescale;
		int colon = string.IsNullOrEmpty(action) ? -1 : action.IndexOf(':');
		if (colon > 0)
		{
			var menu = (VillageManager.MenuType)System.Enum.Parse(typeof(VillageManager.MenuType), action.Substring(colon + 1));
			bool open = action.StartsWith("open");
			while (VillageManager.Instance == null || VillageManager.Instance.IsMenuOpen(menu) != open || VillageManager.Instance.IsLoading(menu))
			{
				yield return null;
			}
			yield break;
		}
		switch (action)
		{
			case "map":
			case "back":
			{
				GameObject prompt = action == "map" ? overlay.specialActionMap : overlay.specialActionBack;
				bool done = false;
				overlay.SpecialActionComplete = () => done = true;
				prompt.SetActive(true);
				while (!done)
				{
					yield return null;
				}
				overlay.SpecialActionComplete = null;
				break;
			}
			case "tutorialShop":
				while (VillageManager.Instance == null || !VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_Shop))
				{
					yield return null;
				}
				VillageManager.Instance.GetMenu<menu_Shop>(VillageManager.MenuType.Menu_Shop).Setup(menu_Shop.StoreCategory.keys, true);
				break;
			case "buyKey":
				while (BlitzHelper.currentUser.GetItemCategoryCount(ItemCategory.Key) <= 0)
				{
					yield return null;
				}
				break;
			case "dragHero_Map":
			case "dragHero_SideQuest":
			{
				GameObject hint = action == "dragHero_Map" ? overlay.dragHero_Map : overlay.dragHero_SideQuest;
				hint.SetActive(true);
				float start = Time.time;
				// Ends at the first release after the non-skippable part, or after the duration.
				while (!(Time.time - start >= nonSkip && Input.GetMouseButtonUp(0)) && (duration <= 0f || Time.time - start < duration))
				{
					yield return null;
				}
				hint.SetActive(false);
				break;
			}
			case "useAoe":
				overlay.zoopUseAoe.gameObject.SetActive(true);
				ZoopAnimation.StartZoop(overlay.zoopUseAoe.gameObject, true, null);
				yield return SkippableWait(duration > 0f ? duration : 3f, nonSkip);
				overlay.zoopUseAoe.gameObject.SetActive(false);
				break;
			default:
				if (string.IsNullOrEmpty(action))
				{
					break;
				}
				if (duration > 0f)
				{
					yield return SkippableWait(duration, nonSkip);
				}
				else
				{
					yield return null;
					while (!Input.GetMouseButtonDown(0))
					{
						yield return null;
					}
				}
				break;
		}
	}

	/// <summary>
	/// Makes the player pick skill skillIndex: the other skill buttons are locked, the button glows
	/// and the hint shows headText/bodyText until the skill is selected or the battle ends.
	/// </summary>
	private IEnumerator Battle_ForceSkillSelect(int skillIndex, string headText, string bodyText)
	{
		var panel = BattleUIManager.Instance().skillSelectionPanel;
		while (!panel.isActiveAndEnabled && CombatHelper_IsBattleScene())
		{
			yield return null;
		}
		if (!CombatHelper_IsBattleScene())
		{
			yield break;
		}

		overlay.zoopUseAoeTextHead.text = headText;
		overlay.zoopUseAoeTextBody.text = bodyText;
		overlay.zoopUseAoeTextBody.gameObject.SetActive(!string.IsNullOrEmpty(bodyText));
		overlay.zoopUseAoe.gameObject.SetActive(true);
		ZoopAnimation.StartZoop(overlay.zoopUseAoe.gameObject, true, null);
		CreateGlowAndArrowHighlight(true, panel.mSkillButtons[skillIndex].mIconMask.gameObject,
			new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f),
			new Vector2(0f, -3f), new Vector3(1.066f, 0.973f, 1f), null, true);

		panel.tutorialSkillSelected = false;
		while (!panel.tutorialSkillSelected && CombatHelper_IsBattleScene())
		{
			for (int i = 0; i < panel.mSkillButtons.Length; i++)
			{
				if (i != skillIndex && panel.mSkillButtons[i] != null)
				{
					panel.mSkillButtons[i].interactable = false;
				}
			}
			yield return null;
		}

		for (int i = 0; i < panel.mSkillButtons.Length; i++)
		{
			if (panel.mSkillButtons[i] != null)
			{
				panel.mSkillButtons[i].interactable = true;
			}
		}
		if (tutorialGlow != null)
		{
			Destroy(tutorialGlow);
			tutorialGlow = null;
		}
		overlay.zoopUseAoe.gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows the tap-to-attack prompt at the given position with the text and waits for a character
	/// tap (or the end of the battle). casterClassID and targetClassID name the heroes the prompt is
	/// about; showEnemyArrows also shows the enemy arrows; keepSelectionBlocked blocks taps again
	/// afterwards.
	/// </summary>
	private IEnumerator Battle_TapToAttackWait(Vector2 position, string text, int casterClassID, int targetClassID, bool showEnemyArrows, bool keepSelectionBlocked)
	{
		RectTransform promptRect = overlay.tapToAttack.GetComponent<RectTransform>();
		if (promptRect != null)
		{
			promptRect.anchoredPosition = position;
		}
		Text promptText = overlay.tapToAttack.GetComponentInChildren<Text>(true);
		if (promptText != null)
		{
			promptText.text = text;
		}
		overlay.tapToAttack.SetActive(true);
		overlay.SelectEnemiesArrows.SetActive(showEnemyArrows);
		ZoopAnimation.StartZoop(overlay.zoopTapToAttack.gameObject, true, null);

		bool tapped = false;
		BattleManager.characterTapped onTapped = delegate { tapped = true; };
		BattleManager.onCharacterTapped += onTapped;
		blockCharacterSelection = false;
		while (!tapped && CombatHelper_IsBattleScene())
		{
			yield return null;
		}
		BattleManager.onCharacterTapped -= onTapped;

		overlay.SelectEnemiesArrows.SetActive(false);
		blockCharacterSelection = keepSelectionBlocked;
	}

	/// <summary>
	/// Gives up the side-quest tutorials (no open slot or no tutorial quest): every side-quest done
	/// key is recorded and the running tutorial stops after this step.
	/// </summary>
	private void SkipSideQuestTutorial()
	{
		foreach (ConditionalTutType tutType in SIDEQUEST_TUTORIALS)
		{
			int key = conditonalTutDoneKeys[tutType];
			if (!BlitzHelper.currentUser.keys.ContainsKey(key))
			{
				ServerManager.Instance.SendMSG_addKey(key, false);
				BlitzHelper.currentUser.keys.Add(key, 1);
			}
		}
		if (tutorialGlow != null)
		{
			Destroy(tutorialGlow);
			tutorialGlow = null;
		}
		overlay.arrowGeneral.gameObject.SetActive(false);
		overlay.ClearUITutorialRequiredTarget();
		isTutorial = false;
	}
}
