/*
 * Runs one-off tutorials in the Village scene when game conditions hold.
 * CheckForConditionalTutorials tests a fixed priority list of condition methods and plays only the
 * first matching sequence through DoConditionalTutorial. DoConditionalTutorial plays the steps
 * from TutorialData, stores a completion key both locally and on the server, restores the top and
 * bottom bar layout for whichever menu is open, and then checks again so a waiting tutorial can
 * follow. The shared isTutorial flag is true while a sequence runs and blocks new checks. Each
 * condition returns false once its key in conditonalTutDoneKeys is set, and some conditions also
 * send keys or close menus. PointAt and PointText place the overlay arrow and its text box.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class IntroTutorialManager : MonoBehaviour
{
	/// <summary>
	/// Coroutine that plays one conditional tutorial. The two flags choose whether village menus
	/// are closed before the steps start and after they finish.
	/// </summary>
	private IEnumerator DoConditionalTutorial(ConditionalTutType tutType, List<string> tutSteps, bool closeAllMenusAfter = true, bool closeAllMenusBefore = true)
	{
		// Outside the Village scene it stops before isTutorial is set, so no key is recorded and
		// no UI state changes.
		if (SceneManager.GetActiveScene().name != "Village") {
			yield break;
		}

		Debug.Log("IntroTutorialManager.DoConditionalTutorial: Starting conditional tutorial " + tutType.ToString() + ".");
		// While this is true, CheckForConditionalTutorials exits at once, so a second sequence
		// cannot start during this one.
		isTutorial = true;
		UIStateHelper_SetAllTutorialStartState();

		if (SceneManager.GetActiveScene().name == "Village") {
			// Waits one frame at a time until VillageManager reports ready, because the calls
			// below use its click box and menus.
			while (!VillageManager.Instance.IsReady()) {
				yield return null;
			}
			// The summoner click box stays disabled for the whole sequence and is turned back on
			// after the steps end.
			VillageManager.Instance.m_SummonerClickBox.SetActive(false);
			if (closeAllMenusBefore) {
				VillageManager.Instance.CloseAllMenus();
			}
		}

		// Steps play in list order, and each one finishes before the next begins. An id missing
		// from TutorialData is logged and skipped, so the rest of the sequence still plays.
		foreach (string stepId in tutSteps) {
			if (!TutorialData.Instance.steps.ContainsKey(stepId)) {
				Debug.LogError(tutType.ToString() + ": Invalid step id \"" + stepId + "\".");
				continue;
			}
			TutorialStep step = TutorialData.Instance.steps[stepId];
			yield return DoTutorialStep(step);
			// If isTutorial is false once a step has finished, the remaining steps are skipped.
			// Completion is still recorded below.
			if (!isTutorial) {
				break;
			}
		}

		isTutorial = false;
		// The key is recorded even when the sequence stopped early or every step id was invalid.
		// The ContainsKey guard stops Dictionary.Add from throwing on a duplicate. The local value
		// 1 makes UserHasConditionalCompletionKey, which needs a value above 0, treat the tutorial
		// as done at once, so this tutorial is not offered again.
		if (!BlitzHelper.currentUser.keys.ContainsKey(conditonalTutDoneKeys[tutType])) {
			ServerManager.Instance.SendMSG_addKey(conditonalTutDoneKeys[tutType], false);
			BlitzHelper.currentUser.keys.Add(conditonalTutDoneKeys[tutType], 1);
		}
		UIStateHelper_SetAllTutorialEndState();

		if (SceneManager.GetActiveScene().name == "Village") {
			VillageManager.Instance.m_SummonerClickBox.SetActive(true);
		}

		// The bar layout depends on which menus are still in the scene. These checks run in order,
		// so when several menus are present the last matching SetTopVisible call decides the top
		// bar.
		if (FindObjectOfType<menu_Map>() != null) {
			VillageManager.Instance.SetBottomVisible(false);
			VillageManager.Instance.SetTopVisible(true, false, false, false, false, false, false, false);
			if (FindObjectOfType<subMenu_HeroPicker>() != null) {
				FindObjectOfType<subMenu_HeroPicker>().SetupOpponentProperties();
			}
		}
		if (FindObjectOfType<menu_HeroCollections>() != null) {
			VillageManager.Instance.SetBottomVisible(false);
			VillageManager.Instance.SetTopVisible(false, false, true, false, false, false, false, false);
		}
		if (FindObjectOfType<menu_HeroSummoner>() != null) {
			VillageManager.Instance.SetBottomVisible(false);
			VillageManager.Instance.SetTopVisible(true, false, true, true, true, true, true, false);
		}
		if (FindObjectOfType<menu_SideQuests>() != null) {
			VillageManager.Instance.SetTopVisible(true, false, true, false, false, false, false, false);
		}

		// With closeAllMenusAfter set, menus close here. The home check below then shows both bars
		// in full.
		if (SceneManager.GetActiveScene().name == "Village" && closeAllMenusAfter && VillageManager.Instance != null) {
			VillageManager.Instance.CloseAllMenus();
		}
		if (VillageManager.Instance != null && VillageManager.Instance.AtVillageHome()) {
			VillageManager.Instance.SetTopVisible(true, true, true, true, true, true, true, false);
			VillageManager.Instance.SetBottomVisible(true);
		}

		// Checks again with no forced type, which is allowed now that isTutorial is false. If
		// another tutorial's conditions hold, it runs straight away inside this coroutine.
		yield return CheckForConditionalTutorials(ConditionalTutType.NONE);
		yield return null;
	}

	/// <summary>
	/// Does nothing until VillageManager is ready. Otherwise it starts the check as a coroutine on
	/// this component, limited to the given type or to all types when NONE is passed.
	/// </summary>
	public void ForceConditionalTutorialCheck(ConditionalTutType tut)
	{
		if (!VillageManager.Instance.IsReady()) {
			return;
		}
		StartCoroutine(CheckForConditionalTutorials(tut));
	}

	/// <summary>
	/// Branches are tested in priority order, and at most one tutorial runs per call. Each
	/// condition method runs before the forced-type test, so its side effects, such as sending keys
	/// or closing menus, happen even when a different type is forced.
	/// </summary>
	private IEnumerator CheckForConditionalTutorials(ConditionalTutType forceTutCheck = ConditionalTutType.NONE)
	{
		// A sequence is already playing. Returning here stops checks from nesting and starting a
		// second sequence.
		if (isTutorial) {
			yield break;
		}

		if (RankupTutorialConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.RANKUP)) {
			yield return DoConditionalTutorial(ConditionalTutType.RANKUP, TutorialData.Instance.rankupSequence, false, false);
		} else if (FirstDefeatTutorialConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.FIRST_DEFEAT)) {
			yield return DoConditionalTutorial(ConditionalTutType.FIRST_DEFEAT, TutorialData.Instance.firstDefeatSequence, true, true);
		} else if (FirstPetTutorialConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.FIRST_PET)) {
			yield return DoConditionalTutorial(ConditionalTutType.FIRST_PET, TutorialData.Instance.petSequence, true, true);
		} else if (ArenaFirstBattleTutorialConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.ARENA_START_FIRST_BATTLE)) {
			yield return DoConditionalTutorial(ConditionalTutType.ARENA_START_FIRST_BATTLE, TutorialData.Instance.arenaFirstBattleSequence, false, true);
		} else if (ArenaFirstWinTutorialConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.ARENA_START_FIRST_WIN)) {
			yield return DoConditionalTutorial(ConditionalTutType.ARENA_START_FIRST_WIN, TutorialData.Instance.arenaFirstWinSequence, true, true);
		} else if (ArenaPostStartTutorialConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.ARENA_POST_START)) {
			yield return DoConditionalTutorial(ConditionalTutType.ARENA_POST_START, TutorialData.Instance.arenaPostFirstBattle, false, true);
		} else if (ArenaEndTutorialConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.ARENA_END)) {
			yield return DoConditionalTutorial(ConditionalTutType.ARENA_END, TutorialData.Instance.arenaEndSequence, false, true);
		} else if (SkillGemTutorialConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.SKILL_GEM)) {
			yield return DoConditionalTutorial(ConditionalTutType.SKILL_GEM, TutorialData.Instance.skillGemSequence, true, true);
		} else if (PreCaerPropertiesConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.PRE_CAER_PROPERTY)) {
			yield return DoConditionalTutorial(ConditionalTutType.PRE_CAER_PROPERTY, TutorialData.Instance.preCaerProperties, false, false);
		} else if (HardModeConditionsMet() && forceTutCheck == ConditionalTutType.HARDMODE) {
			yield return DoConditionalTutorial(ConditionalTutType.HARDMODE, TutorialData.Instance.hardmode, false, true);
		} else if (Slot4ConditionsMet() && forceTutCheck == ConditionalTutType.SLOT4UNLOCK) {
			yield return DoConditionalTutorial(ConditionalTutType.SLOT4UNLOCK, TutorialData.Instance.slot4unlock, false, false);
		} else if (SummonerReviewConditionsMet() && forceTutCheck == ConditionalTutType.SUMMONER_REVIEW) {
			yield return DoConditionalTutorial(ConditionalTutType.SUMMONER_REVIEW, TutorialData.Instance.summonerReview, false, false);
		} else if (SideQuestPart1StartConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.SIDEQUEST_PART1START)) {
			yield return DoConditionalTutorial(ConditionalTutType.SIDEQUEST_PART1START, TutorialData.Instance.sideQuest_Part1Start, false, true);
		} else if (SideQuestPart1SpeedUpConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.SIDEQUEST_PART1SPEEDUP)) {
			yield return DoConditionalTutorial(ConditionalTutType.SIDEQUEST_PART1SPEEDUP, TutorialData.Instance.sideQuest_Part1SpeedUp, false, false);
		} else if (SideQuestPart1CollectConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.SIDEQUEST_PART1COLLECT)) {
			yield return DoConditionalTutorial(ConditionalTutType.SIDEQUEST_PART1COLLECT, TutorialData.Instance.sideQuest_Part1Collect, false, false);
		} else if (SideQuestPart1EndConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.SIDEQUEST_PART1END)) {
			yield return DoConditionalTutorial(ConditionalTutType.SIDEQUEST_PART1END, TutorialData.Instance.sideQuest_Part1End, true, false);
		} else if (SideQuestPart2StartConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.SIDEQUEST_PART2START)) {
			yield return DoConditionalTutorial(ConditionalTutType.SIDEQUEST_PART2START, TutorialData.Instance.sideQuest_Part2Start, false, false);
		} else if (SideQuestPart2EndConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.SIDEQUEST_PART2END)) {
			yield return DoConditionalTutorial(ConditionalTutType.SIDEQUEST_PART2END, TutorialData.Instance.sideQuest_Part2End, false, false);
		} else if (SideQuestFirstLossConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.SIDEQUEST_FIRSTLOSS)) {
			yield return DoConditionalTutorial(ConditionalTutType.SIDEQUEST_FIRSTLOSS, TutorialData.Instance.sideQuest_FirstLoss, false, false);
		}

		yield return null;
	}

	/// <summary>
	/// True in the Village when the user owns at least one pet and has not finished this tutorial.
	/// A null pets collection counts as no pets.
	/// </summary>
	private bool FirstPetTutorialConditionsMet()
	{
		if (SceneManager.GetActiveScene().name != "Village") {
			return false;
		}
		if (UserHasConditionalCompletionKey(ConditionalTutType.FIRST_PET)) {
			return false;
		}
		if (BlitzHelper.currentUser.pets != null && BlitzHelper.currentUser.pets.Values.Count > 0) {
			// Side effect: every evaluation that returns true closes all village menus, even when
			// a different tutorial type was forced.
			VillageManager.Instance.CloseAllMenus();
			return true;
		}
		return false;
	}

	private bool FirstDefeatTutorialConditionsMet()
	{
		if (SceneManager.GetActiveScene().name != "Village") {
			return false;
		}
		if (UserHasConditionalCompletionKey(ConditionalTutType.FIRST_DEFEAT)) {
			return false;
		}
		// A battle id above 0 means some battle was recorded. Combined with a loss, it marks the
		// first defeat.
		if (BattleInitData.GetBattleID() > 0 && !BattleInitData.lastBattleWon) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// True once the user's level reaches the pvp unlock level, until the first placement key
	/// exists or the tutorial is done.
	/// </summary>
	private bool ArenaFirstBattleTutorialConditionsMet()
	{
		if (SceneManager.GetActiveScene().name != "Village") {
			return false;
		}
		// The placement test runs before the completion-key test, so while the first placement key
		// exists this server message is sent on every evaluation.
		if (BlitzHelper.currentUser.keys.ContainsKey(DB.PvpDB.s_PlacementMatchkeys[0])) {
			ServerManager.Instance.SendMSG_addKey(conditonalTutDoneKeys[ConditionalTutType.ARENA_START_FIRST_BATTLE], false);
			return false;
		}
		if (UserHasConditionalCompletionKey(ConditionalTutType.ARENA_START_FIRST_BATTLE)) {
			return false;
		}
		return BlitzHelper.currentUser.GetLevel() >= GSLevelUnlock.ByFeature("pvp");
	}

	/// <summary>
	/// True only after the first-battle tutorial is done and the first placement key exists, and
	/// only while the second placement key does not.
	/// </summary>
	private bool ArenaFirstWinTutorialConditionsMet()
	{
		if (SceneManager.GetActiveScene().name != "Village") {
			return false;
		}
		if (UserHasConditionalCompletionKey(ConditionalTutType.ARENA_START_FIRST_WIN)) {
			return false;
		}
		// Once the second placement key exists, this tutorial no longer applies. A completion
		// message is sent and false is returned.
		if (BlitzHelper.currentUser.keys.ContainsKey(DB.PvpDB.s_PlacementMatchkeys[1])) {
			ServerManager.Instance.SendMSG_addKey(conditonalTutDoneKeys[ConditionalTutType.ARENA_START_FIRST_BATTLE], false);
			return false;
		}
		return BlitzHelper.currentUser.keys.ContainsKey(DB.PvpDB.s_PlacementMatchkeys[0]) && UserHasConditionalCompletionKey(ConditionalTutType.ARENA_START_FIRST_BATTLE);
	}

	/// <summary>
	/// Needs both the pvp level unlock and the first placement key. It ranks below both arena start
	/// tutorials in the check order.
	/// </summary>
	private bool ArenaPostStartTutorialConditionsMet()
	{
		if (SceneManager.GetActiveScene().name != "Village") {
			return false;
		}
		if (UserHasConditionalCompletionKey(ConditionalTutType.ARENA_POST_START)) {
			return false;
		}
		return BlitzHelper.currentUser.GetLevel() >= GSLevelUnlock.ByFeature("pvp") && BlitzHelper.currentUser.keys.ContainsKey(DB.PvpDB.s_PlacementMatchkeys[0]);
	}

	/// <summary>
	/// Depends only on the third placement key, with no level test.
	/// </summary>
	private bool ArenaEndTutorialConditionsMet()
	{
		if (SceneManager.GetActiveScene().name != "Village") {
			return false;
		}
		if (UserHasConditionalCompletionKey(ConditionalTutType.ARENA_END)) {
			return false;
		}
		return BlitzHelper.currentUser.keys.ContainsKey(DB.PvpDB.s_PlacementMatchkeys[2]);
	}

	/// <summary>
	/// Has no scene test, unlike most conditions. It needs VillageManager to be ready with the pvp
	/// menu neither open nor loading.
	/// </summary>
	private bool SkillGemTutorialConditionsMet()
	{
		if (UserHasConditionalCompletionKey(ConditionalTutType.SKILL_GEM)) {
			return false;
		}
		// A unit key already present marks the tutorial done on the server and skips it.
		// GetUnitByClassID is checked for null here, as in
		// RankupTutorialConditionsMet.
		if (BlitzHelper.currentUser.GetUnitByClassID(86) != null && BlitzHelper.currentUser.GetUnitByClassID(86).unitKeys.ContainsKey(101)) {
			ServerManager.Instance.SendMSG_addKey(conditonalTutDoneKeys[ConditionalTutType.SKILL_GEM], false);
			return false;
		}
		// Fails quietly when VillageManager is missing or not ready, or when the pvp menu is open
		// or still loading.
		if (VillageManager.Instance == null || !VillageManager.Instance.IsReady() || VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_Pvp) || VillageManager.Instance.IsLoading(VillageManager.MenuType.Menu_Pvp)) {
			return false;
		}
		// The user's HasItems result for this one-entry requirement alone decides the outcome.
		if (BlitzHelper.currentUser.HasItems(new Dictionary<int, int>() { { 341, 5 } })) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Has no scene or level test. It is true only while a hero picker in the scene has a mission
	/// selected whose battle id matches the first Caernholme easy battle.
	/// </summary>
	private bool PreCaerPropertiesConditionsMet()
	{
		if (UserHasConditionalCompletionKey(ConditionalTutType.PRE_CAER_PROPERTY)) {
			return false;
		}
		if (FindObjectOfType<subMenu_HeroPicker>() != null && FindObjectOfType<subMenu_HeroPicker>().m_SelectedMission != null && FindObjectOfType<subMenu_HeroPicker>().m_SelectedMission.m_BattleID == DB.BattleDB.EASY_BATTLE_ID_CAERNHOLME_1) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Needs MapHeroWindows in the scene, the fourth-slot unlock level, and a hero picker that is
	/// not in PVP mode.
	/// </summary>
	private bool Slot4ConditionsMet()
	{
		if (UserHasConditionalCompletionKey(ConditionalTutType.SLOT4UNLOCK)) {
			return false;
		}
		if (FindObjectOfType<MapHeroWindows>() == null) {
			return false;
		}
		if (BlitzHelper.currentUser.GetLevel() >= GSLevelUnlock.ByFeature("fourth slot") && !FindObjectOfType<subMenu_HeroPicker>().IsPVPMode()) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// True while the hero summoner menu is open and the user is at least level 3.
	/// </summary>
	private bool SummonerReviewConditionsMet()
	{
		if (UserHasConditionalCompletionKey(ConditionalTutType.SUMMONER_REVIEW)) {
			return false;
		}
		if (FindObjectOfType<menu_HeroSummoner>() == null) {
			return false;
		}
		if (BlitzHelper.currentUser.GetLevel() >= 3) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// True once the Tumbledowns 3 easy battle is unlocked, for as long as the Skein 1 hard battle
	/// has not been beaten.
	/// </summary>
	private bool HardModeConditionsMet()
	{
		if (UserHasConditionalCompletionKey(ConditionalTutType.HARDMODE)) {
			return false;
		}
		if (DB.BattleDB.BattleIsUnlocked(DB.BattleDB.EASY_BATTLE_ID_TUMBLEDOWNS_3) && !DB.BattleDB.BattleIsBeaten(DB.BattleDB.HARD_BATTLE_ID_SKEIN_1)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// True when the unit with class id 86 can rank up now: it has enough of the rankup item and
	/// enough coins for the craft.
	/// </summary>
	private bool RankupTutorialConditionsMet()
	{
		if (SceneManager.GetActiveScene().name != "Village") {
			return false;
		}
		if (UserHasConditionalCompletionKey(ConditionalTutType.RANKUP)) {
			return false;
		}
		int classId = 86;
		if (BlitzHelper.currentUser.GetUnitByClassID(classId) != null) {
			Character unit = BlitzHelper.currentUser.GetUnitByClassID(classId);
			DB.CraftingDB.cRequirement rankupItem = DB.ClassDB.GetRankupItem(unit.classID, unit.rank);
			bool canRankup = false;
			if (rankupItem != null && BlitzHelper.currentUser.items.ContainsKey(rankupItem.reqKey)) {
				// The float casts avoid integer division. For example, holding 3 of a required 5
				// gives 0.6, which fails, and holding 5 of 5 gives 1.0, which passes. With ints,
				// 3/5 would be 0.
				float progress = (float)BlitzHelper.currentUser.items[rankupItem.reqKey] / (float)rankupItem.reqVal;
				if (progress >= 1f) {
					canRankup = true;
				}
			}
			List<DB.CraftingDB.cRequirement> requirements = rankupItem != null ? DB.CraftingDB.GetCraftingRequirement(rankupItem.craftingID) : null;
			int coinCost = 0;
			if (requirements != null) {
				// Only currency-type requirements add to the cost. Two such requirements of 100
				// and 50 make coinCost 150, and the user must have that many coins.
				foreach (DB.CraftingDB.cRequirement requirement in requirements) {
					if (requirement.craftingReqType == DB.CraftingDB.CURRENCY_CRAFTING_REQUIREMENT_TYPE) {
						coinCost += requirement.reqVal;
					}
				}
				if (!BlitzHelper.currentUser.UserHasResources(LocalUser.UserResoureType.coins, coinCost, false)) {
					canRankup = false;
				}
			}
			// If no crafting requirements are found, the coin test is skipped and the item test
			// alone decides.
			return canRankup;
		}
		return false;
	}

	/// <summary>
	/// First link of the side quest chain, which goes Part1Start, SpeedUp, Collect, End,
	/// Part2Start, Part2End. Each later step needs the previous step's completion key.
	/// </summary>
	private bool SideQuestPart1StartConditionsMet()
	{
		if (SceneManager.GetActiveScene().name != "Village") {
			return false;
		}
		if (UserHasConditionalCompletionKey(ConditionalTutType.SIDEQUEST_PART1START)) {
			return false;
		}
		// The level test decides everything here, so the tutorial starts as soon as the side quest
		// unlock level is reached in the Village.
		bool unlocked = BlitzHelper.currentUser.GetLevel() >= GSLevelUnlock.ByFeature("side quests");
		return unlocked;
	}

	/// <summary>
	/// Looks only at the first quest frame. The tutorial applies while that frame's quest exists
	/// and is not yet complete.
	/// </summary>
	private bool SideQuestPart1SpeedUpConditionsMet()
	{
		if (SceneManager.GetActiveScene().name != "Village") {
			return false;
		}
		if (UserHasConditionalCompletionKey(ConditionalTutType.SIDEQUEST_PART1SPEEDUP)) {
			return false;
		}
		if (!UserHasConditionalCompletionKey(ConditionalTutType.SIDEQUEST_PART1START)) {
			return false;
		}
		menu_SideQuests sideQuests = VillageManager.Instance.GetMenu<menu_SideQuests>(VillageManager.MenuType.menu_SideQuests);
		if (sideQuests == null || sideQuests.questFrames[0].currentUserSideQuest == null) {
			return false;
		}
		// The quest already finished without this tutorial, so the step is marked done on the
		// server and skipped.
		if (sideQuests.questFrames[0].currentUserSideQuest.complete != 0) {
			ServerManager.Instance.SendMSG_addKey(conditonalTutDoneKeys[ConditionalTutType.SIDEQUEST_PART1SPEEDUP], false);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Applies while the first frame's quest is present and not yet collected, after the speed-up
	/// step is done.
	/// </summary>
	private bool SideQuestPart1CollectConditionsMet()
	{
		if (SceneManager.GetActiveScene().name != "Village") {
			return false;
		}
		if (UserHasConditionalCompletionKey(ConditionalTutType.SIDEQUEST_PART1COLLECT)) {
			return false;
		}
		if (!UserHasConditionalCompletionKey(ConditionalTutType.SIDEQUEST_PART1SPEEDUP)) {
			return false;
		}
		menu_SideQuests sideQuests = VillageManager.Instance.GetMenu<menu_SideQuests>(VillageManager.MenuType.menu_SideQuests);
		if (sideQuests == null) {
			return false;
		}
		// With no current quest, or a quest already collected, there is nothing to teach, so the
		// step is marked done on the server.
		if (sideQuests.questFrames[0].currentUserSideQuest == null || sideQuests.questFrames[0].currentUserSideQuest.collected != 0) {
			ServerManager.Instance.SendMSG_addKey(conditonalTutDoneKeys[ConditionalTutType.SIDEQUEST_PART1COLLECT], false);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Requires the collect step to be done and the side quests menu to be open at check time.
	/// </summary>
	private bool SideQuestPart1EndConditionsMet()
	{
		if (SceneManager.GetActiveScene().name != "Village") {
			return false;
		}
		if (UserHasConditionalCompletionKey(ConditionalTutType.SIDEQUEST_PART1END)) {
			return false;
		}
		if (!UserHasConditionalCompletionKey(ConditionalTutType.SIDEQUEST_PART1COLLECT)) {
			return false;
		}
		return VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.menu_SideQuests);
	}

	/// <summary>
	/// Fires when the side quests menu is showing its quest list, after Part 1 has ended.
	/// </summary>
	private bool SideQuestPart2StartConditionsMet()
	{
		if (SceneManager.GetActiveScene().name != "Village") {
			return false;
		}
		if (UserHasConditionalCompletionKey(ConditionalTutType.SIDEQUEST_PART2START)) {
			return false;
		}
		if (!UserHasConditionalCompletionKey(ConditionalTutType.SIDEQUEST_PART1END)) {
			return false;
		}
		menu_SideQuests sideQuests = VillageManager.Instance.GetMenu<menu_SideQuests>(VillageManager.MenuType.menu_SideQuests);
		if (sideQuests == null) {
			return false;
		}
		return sideQuests.currentState == menu_SideQuests.ScreenState.questList;
	}

	/// <summary>
	/// Needs the first frame's quest marked complete with a value of exactly 1. Part2Start must
	/// already be done.
	/// </summary>
	private bool SideQuestPart2EndConditionsMet()
	{
		if (SceneManager.GetActiveScene().name != "Village") {
			return false;
		}
		if (UserHasConditionalCompletionKey(ConditionalTutType.SIDEQUEST_PART2END)) {
			return false;
		}
		if (!UserHasConditionalCompletionKey(ConditionalTutType.SIDEQUEST_PART2START)) {
			return false;
		}
		menu_SideQuests sideQuests = VillageManager.Instance.GetMenu<menu_SideQuests>(VillageManager.MenuType.menu_SideQuests);
		if (sideQuests == null) {
			return false;
		}
		if (sideQuests.questFrames[0].currentUserSideQuest == null || sideQuests.questFrames[0].currentUserSideQuest.complete != 1) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Not part of the chain. It scans every quest frame in the open side quests menu and fires on
	/// the first quest that is complete but not won.
	/// </summary>
	private bool SideQuestFirstLossConditionsMet()
	{
		if (SceneManager.GetActiveScene().name != "Village") {
			return false;
		}
		if (UserHasConditionalCompletionKey(ConditionalTutType.SIDEQUEST_FIRSTLOSS)) {
			return false;
		}
		if (!VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.menu_SideQuests)) {
			return false;
		}
		menu_SideQuests sideQuests = VillageManager.Instance.GetMenu<menu_SideQuests>(VillageManager.MenuType.menu_SideQuests);
		for (int i = 0; i < sideQuests.questFrames.Count; i++) {
			if (sideQuests.questFrames[i].currentUserSideQuest != null && sideQuests.questFrames[i].currentUserSideQuest.complete == 1 && sideQuests.questFrames[i].currentUserSideQuest.won == 0) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A tutorial counts as done only when it has an entry in conditonalTutDoneKeys and the user's
	/// key holds a value above 0. A stored 0, or a type with no entry, counts as not done.
	/// </summary>
	private bool UserHasConditionalCompletionKey(ConditionalTutType tutType)
	{
		if (conditonalTutDoneKeys.ContainsKey(tutType) && BlitzHelper.currentUser.keys.ContainsKey(conditonalTutDoneKeys[tutType]) && BlitzHelper.currentUser.keys[conditonalTutDoneKeys[tutType]] > 0) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Shows the general text box at an anchored position. PointAt hides this box, so call this
	/// after PointAt when both should show.
	/// </summary>
	private void PointText(string text, Vector2 textBoxPosition)
	{
		overlay.arrowGeneralTextBox.gameObject.SetActive(true);
		overlay.arrowGeneralTextBox.anchoredPosition = textBoxPosition;
		overlay.arrowGeneralText.text = text;
	}

	/// <summary>
	/// Places the general arrow over the center of a target element. With both anchors at zero, the
	/// position is measured from the parent's bottom-left corner. The pivot at bottom-center puts
	/// the arrow's base point at that spot.
	/// </summary>
	private void PointAt(RectTransform rectTransform, Vector2 offset, Vector3 scale)
	{
		overlay.arrowGeneral.gameObject.SetActive(true);
		overlay.arrowGeneralTextBox.gameObject.SetActive(false);
		overlay.arrowGeneral.anchorMin = Vector2.zero;
		overlay.arrowGeneral.anchorMax = Vector2.zero;
		overlay.arrowGeneral.pivot = new Vector2(0.5f, 0f);
		// The target's rectangle center is divided by the canvas scale and then the offset is
		// added. For example, a center at (400, 300) with scale 2 gives (200, 150), and an offset
		// of (0, 50) moves it to (200, 200).
		overlay.arrowGeneral.anchoredPosition = Core.Util.ScreenRectForRectTransform(rectTransform).center / Core.Util.GetCanvasScale(overlay.arrowGeneral) + offset;
		overlay.arrowGeneral.localScale = scale;
	}
}
