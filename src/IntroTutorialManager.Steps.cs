/*
 * Runs the scripted steps of the intro tutorial. ExecuteStep is a coroutine that reads one step's
 * type string and performs that step. Most cases prepare overlay highlights, menus or story
 * popups, then yield each frame until a menu appears, a callback or event sets a local flag, or
 * the active scene changes, and then take the highlights down again. State shared across steps
 * lives in the manager's fields: checkpointsCleared against savedIntroProgress, the shouldFadeIn
 * and queuedFadeInDuration pair that introBattle sets for the next prefab screen, availableClasses
 * filled by summon steps, queuedBattleStories filled before a battle, and tutorialGlow, which is
 * read right after CreateGlowAndArrowHighlight calls and destroyed by the same or a later step.
 * Step order therefore matters, since queue_battle_speech and summon feed the battle that follows
 * them, and startWave clears the battle's delayStart flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Spine.Unity;
using I2.Loc;

public partial class IntroTutorialManager : MonoBehaviour
{
	/// <summary>
	/// Runs one step as a coroutine. The returned enumerator must be driven by StartCoroutine or
	/// yielded from another coroutine. The step is over when the enumerator finishes: at the end of
	/// its case, at an early yield break, or at once for types that never yield. Steps that only
	/// flip state, such as tracking or hideSpeech, complete in the same frame they start.
	/// </summary>
	private IEnumerator ExecuteStep(IntroTutorialStep step)
	{
		// A null allowedUIButtons keeps whatever the overlay already permits, so an earlier
		// restriction carries into this step. Several cases below also call SetAllowedButtons
		// themselves after this point.
		if (step.allowedUIButtons != null)
		{
			overlay.SetAllowedButtons(step.allowedUIButtons);
		}

		switch (step.type)
		{
			// NeverSleep stays in force until a later reenableSleepTimeout step hands control back
			// to the system setting.
			case "preventSleepTimeout":
				Screen.sleepTimeout = SleepTimeout.NeverSleep;
				Debug.Log("Sleep Timeout Disabled");
				break;

			case "reenableSleepTimeout":
				Screen.sleepTimeout = SleepTimeout.SystemSetting;
				Debug.Log("Sleep Timeout Re-enabled");
				break;

			case "enterCheckpoint":
				// checkpointsCleared counts checkpoints entered in this run, while
				// savedIntroProgress is the count already stored. Example: with savedIntroProgress
				// 2, the first two checkpoints raise the counter to 1 and 2 and grant nothing. The
				// third raises it to 3, which exceeds 2, so GiveCheckpointKey(3) is called. A
				// replayed checkpoint therefore never grants its key again.
				checkpointsCleared++;
				if (savedIntroProgress < checkpointsCleared)
				{
					GiveCheckpointKey(checkpointsCleared);
				}

				// inCheckpoint stays true until a leaveCheckpoint step clears it.
				inCheckpoint = true;
				break;

			case "leaveCheckpoint":
				inCheckpoint = false;
				if (background != null && background.gameObject.activeInHierarchy)
				{
					background.gameObject.SetActive(false);
				}

				// This branch runs only when the checkpoint just left is the one the saved
				// progress points to and it is not the first. A cover with alpha above 0.5 is then
				// hidden, while a cover at 0.5 or below is left as it is.
				if (checkpointsCleared > 1 && savedIntroProgress == checkpointsCleared)
				{
					Color coverColor = overlay.blackCover.color;
					if (coverColor.a > 0.5f)
					{
						overlay.blackCover.gameObject.SetActive(false);
					}
				}

				break;

			case "selectUserName":
			{
				// The flag is local to this coroutine and captured by the menu's callback. The
				// loop below polls it once per frame, so the step lasts until that callback fires.
				bool nameSelected = false;
				// The top bar is switched with its first flag false while the name menu is up, and
				// the same call with true restores it afterwards. The remaining arguments are
				// identical in both calls.
				VillageManager.Instance.SetTopVisible(false, true, true, true, true, true, true, false);
				VillageManager.Instance.SetBottomVisible(false);
				VillageManager.Instance.OpenMenuAsync<menu_AccountName>(VillageManager.MenuType.Menu_AccountName,
					delegate { nameSelected = true; });
				while (!nameSelected)
				{
					yield return null;
				}

				VillageManager.Instance.SetTopVisible(true, true, true, true, true, true, true, false);
				VillageManager.Instance.SetBottomVisible(true);
				break;
			}

			case "prefab screen":
			{
				// Setup starts loading the step's prefab. The loop below holds the step until
				// isLoading drops, so labels and the fade are not shown before the prefab is
				// ready.
				tutorialPrefabScreen.Setup(step.prefab, step.prefabScale, step.texts, step.prefabTimescale);
				while (tutorialPrefabScreen.isLoading)
				{
					yield return null;
				}

				// Labels are kept in a local list so each one created for this step can be
				// destroyed once the wait ends. A label already destroyed by then compares equal
				// to null and is skipped.
				List<UITutorialLabel> labels = new List<UITutorialLabel>();
				if (step.labels != null)
				{
					foreach (var labelData in step.labels)
					{
						labels.Add(UITutorialLabel.StartTutorialLabel(overlay.labelPrefab, overlay.transform, labelData));
					}
				}

				Singleton<UITutorialStateManager>.Instance.SetEnabled(UITutorialType.Village_ButtonSummonHitbox, false, false);
				tutorialPrefabScreen.gameObject.SetActive(true);
				speech.gameObject.SetActive(false);
				// shouldFadeIn and queuedFadeInDuration are set at the end of the introBattle
				// step. The first prefab screen after it consumes the flag and fades the black
				// cover to alpha 0 over the queued time; later prefab screens skip the fade.
				if (shouldFadeIn)
				{
					shouldFadeIn = false;
					overlay.blackCover.gameObject.SetActive(true);
					yield return overlay.FadeOverlay(0f, queuedFadeInDuration);
				}

				overlay.blackCover.gameObject.SetActive(false);
				if (step.specialAction == "clearLoad")
				{
					Singleton<LoadingManager>.Instance.HideBigLoad(false);
				}

				// The audio state is keyed on the lower-cased prefab name. It also receives
				// m_wasStepSkipped, which still holds the previous prefab screen's result until it
				// is reset just below.
				Singleton<AudioManager>.Instance.SetGameState(AudioManager.GameState.INTRO, step.prefab.ToLower(),
					m_wasStepSkipped);
				float stepStartTime = Time.time;
				m_wasStepSkipped = false;
				// Both durations are multiplied by the global tutorial timescale. Example:
				// duration 6, nonSkipableDuration 2 and timescale 0.5 give a 3 second wait, of
				// which the first second is passed as the non-skippable part.
				yield return SkippableWait(step.duration * TutorialData.Instance.timescale,
					step.nonSkipableDuration * TutorialData.Instance.timescale);
				// The flag is set when the wait returned before step.duration seconds of game time
				// had passed since it began. The next prefab screen's SetGameState call reads it.
				if (Time.time - stepStartTime < step.duration)
				{
					m_wasStepSkipped = true;
				}

				foreach (UITutorialLabel label in labels)
				{
					if (label != null)
					{
						Destroy(label.gameObject);
					}
				}

				// With blackoutAfter the screen stays black going into the next step; without it
				// the cover is hidden again.
				if (step.blackoutAfter)
				{
					overlay.SetOverlayBlack();
					overlay.blackCover.gameObject.SetActive(true);
				}
				else
				{
					overlay.blackCover.gameObject.SetActive(false);
				}

				break;
			}

			case "transition":
				// When the overlay object is inactive, the cover is activated and set to black so
				// the fade below starts from a black screen.
				if (!overlay.gameObject.activeSelf)
				{
					overlay.blackCover.gameObject.SetActive(true);
					overlay.SetOverlayBlack();
				}

				tutorialPrefabScreen.gameObject.SetActive(false);
				if (sceneCam == null)
				{
					// sceneCam is cached after the first lookup of Camera.main. introBattle reuses
					// it and disables it at its end.
					sceneCam = Camera.main;
				}

				sceneCam.enabled = false;
				sceneCam.enabled = true;
				tutorialPrefabScreen.gameObject.SetActive(false);
				background.gameObject.SetActive(false);
				// The fade to alpha 0 takes half the step's duration after the timescale. Example:
				// duration 2 and timescale 1 give a 1 second fade, after which the cover is
				// hidden.
				yield return overlay.FadeOverlay(0f, step.duration * 0.5f * TutorialData.Instance.timescale);
				overlay.blackCover.gameObject.SetActive(false);
				break;

			case "load_battle":
			{
				// Readiness means only that GetAllBattles returns a non-null value. The big
				// loading screen is shown only if the data was missing on entry, and it is not
				// hidden here; introBattle later calls HideBigLoad.
				Func<bool> isBattleDataReady = () => DB.BattleDB.GetAllBattles() != null;
				if (!isBattleDataReady())
				{
					Singleton<LoadingManager>.Instance.ShowBigLoad(null, 0f, null);
				}

				while (!isBattleDataReady())
				{
					yield return null;
				}

				break;
			}

			case "introBattle":
			{
				// blockCharacterSelection is lowered only at the moments the player is meant to
				// tap a character and raised around scripted waits. It ends false when the step
				// finishes.
				isIntroBattle = true;
				tutorialPrefabScreen.UnloadTextures();
				blockCharacterSelection = true;
				overlay.blackCover.gameObject.SetActive(false);
				Singleton<LoadingManager>.Instance.HideBigLoad(false);
				// skipClicked is reset here and set by the skip button's listener. Once it is set,
				// the step shortens the wait after wave 1 and drops the whole wave 2 guidance. It
				// also stops waiting for the battle to end.
				skipClicked = false;
				overlay.skipButton.transform.ApplyRecursively(child => child.gameObject.SetActive(true));
				overlay.skipButton.onClick.AddListener(() => skipClicked = true);
				yield return WaitForBattleWave(1);
				if (!skipClicked)
				{
					yield return new WaitForSeconds(1f);
				}

				overlay.tapToAttack.SetActive(true);
				ZoopAnimation.StartZoop(overlay.zoopTapToAttack.gameObject, true, null);
				bool characterTapped = false;
				// The tap handler is a local delegate held in a variable so the same instance can
				// be removed again. The variable is reused below with a new delegate for the enemy
				// tap, and each delegate is unsubscribed before the step moves on.
				BattleManager.characterTapped onCharacterTapped = delegate { characterTapped = true; };
				BattleManager.onCharacterTapped += onCharacterTapped;
				blockCharacterSelection = false;
				while (!characterTapped)
				{
					yield return null;
				}

				BattleManager.onCharacterTapped -= onCharacterTapped;
				overlay.tapToAttack.SetActive(false);
				bool battleEnded = false;
				// The battle-over handler is subscribed here, before the wave 2 guidance. A battle
				// that ends during that guidance is therefore still recorded when the final loop
				// checks battleEnded.
				BattleManager.battleOver onBattleEnded = delegate { battleEnded = true; };
				BattleManager.onBattleOver += onBattleEnded;
				overlay.tapToAttack.SetActive(false);
				if (!skipClicked)
				{
					blockCharacterSelection = true;
					yield return WaitForBattleWave(2);
					yield return new WaitForSeconds(0.5f);
					overlay.SelectEnemiesArrows.SetActive(true);
					bool enemySelected = false;
					onCharacterTapped = delegate { enemySelected = true; };
					BattleManager.onCharacterTapped += onCharacterTapped;
					// Skill button 0 is made non-interactable and the glow goes on button 1,
					// steering the player to the second skill. The loop below re-applies
					// interactable false every frame while the guidance lasts.
					BattleUIManager.Instance().skillSelectionPanel.mSkillButtons[0].interactable = false;
					blockCharacterSelection = false;
					if (!skipClicked)
					{
						CreateGlowAndArrowHighlight(true,
							BattleUIManager.Instance().skillSelectionPanel.mSkillButtons[1].mIconMask.gameObject,
							new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f),
							new Vector2(0f, -3f), new Vector3(1.066f, 0.973f, 1f), null, true);
						if (BattleUIManager.Instance().skillSelectionPanel.mSkillButtons[0] != null)
						{
							BattleUIManager.Instance().skillSelectionPanel.mSkillButtons[0].interactable = false;
							if (BattleUIManager.Instance().skillSelectionPanel.mSelectionIndicator != null)
							{
								BattleUIManager.Instance().skillSelectionPanel.mSelectionIndicator.gameObject.SetActive(false);
							}
						}

						BattleUIManager.Instance().tutorialSkillSelect(1);
						BattleUIManager.Instance().skillSelectionPanel.tutorialSkillSelected = false;
						// The loop ends when the skill panel reports the tutorial skill chosen or
						// when skip is pressed. An enemy tap sets enemySelected, which is copied
						// into tutorialSkillSelected, so tapping an enemy also completes the
						// selection.
						while (!BattleUIManager.Instance().skillSelectionPanel.tutorialSkillSelected && !skipClicked)
						{
							BattleUIManager.Instance().skillSelectionPanel.mSkillButtons[0].interactable = false;
							if (enemySelected)
							{
								BattleUIManager.Instance().skillSelectionPanel.tutorialSkillSelected = true;
							}

							yield return null;
						}

						if (tutorialGlow != null)
						{
							Destroy(tutorialGlow);
						}
					}

					BattleManager.onCharacterTapped -= onCharacterTapped;
					overlay.SelectEnemiesArrows.SetActive(false);
					blockCharacterSelection = false;
					// This cleanup runs whether or not the glow guidance ran. It removes the enemy
					// arrows and the tap handler and restores button 0.
					BattleUIManager.Instance().skillSelectionPanel.mSkillButtons[0].interactable = true;
				}

				while (!battleEnded && !skipClicked)
				{
					yield return null;
				}

				BattleManager.onBattleOver -= onBattleEnded;
				overlay.blackCover.gameObject.SetActive(true);
				// The cover fades up to alpha 1 over half the scaled duration, and the other half
				// is queued for the fade-in of the next prefab screen. Example: duration 4 and
				// timescale 1 give 2 seconds to black now and 2 seconds back in later.
				yield return overlay.FadeOverlay(1f, step.duration * 0.5f * TutorialData.Instance.timescale);
				tutorialPrefabScreen.gameObject.SetActive(true);
				background.gameObject.SetActive(true);
				overlay.skipButton.transform.ApplyRecursively(child => child.gameObject.SetActive(false));
				overlay.skipButton.gameObject.SetActive(false);
				sceneCam.enabled = false;
				shouldFadeIn = true;
				queuedFadeInDuration = step.duration * 0.5f * TutorialData.Instance.timescale;
				blockCharacterSelection = false;
				// LoadVillage runs as a separate coroutine and is not waited on. A following
				// waitForVillage step holds the sequence until the village is ready.
				StartCoroutine(LoadVillage());
				Singleton<UITutorialStateManager>.Instance.SetEnabled(UITutorialType.Combat_HeroInfo, true, false);
				break;
			}

			case "waitForVillage":
				// The loading screen is shown only when the village is not ready. The first loop
				// waits for the active scene to be named Village. The second waits for
				// VillageManager.Instance to be non-null and report m_VillageReady.
				if (VillageManager.Instance == null || !VillageManager.Instance.m_VillageReady)
				{
					Singleton<LoadingManager>.Instance.ShowBigLoad(null, 0f, null);
				}

				while (SceneManager.GetActiveScene().name != "Village")
				{
					yield return null;
				}

				while (VillageManager.Instance == null || !VillageManager.Instance.m_VillageReady)
				{
					yield return null;
				}

				Singleton<AudioManager>.Instance.SetGameState(AudioManager.GameState.VILLAGE, string.Empty, false);
				break;

			case "waitForLevelUp":
				while (isShowingLevelUp)
				{
					yield return null;
				}

				break;

			case "queue_battle_speech":
			{
				// The queued story is built from step.storyGroup, step.storySpawnOn and the step's
				// story lines, with -1 in the other slots. The battle step later writes its
				// battleID into every queued story before loading the scene.
				DB.StoryDB.BattleStory queuedStory = new DB.StoryDB.BattleStory(-1, -1, step.storyGroup,
					step.storySpawnOn, -1, -1, step.story.ToArray());
				queuedBattleStories.Add(queuedStory);
				break;
			}

			case "dragKey":
			{
				overlay.specialActionKey.SetActive(true);
				// With no keys, the step ends early and leaves the key special
				// action visible.
				if (BlitzHelper.currentUser.GetItemCategoryCount(ItemCategory.Key) <= 0)
				{
					yield break;
				}

				// The summoner menu is searched for once per frame with no time limit, so this
				// step waits until a menu_HeroSummoner exists.
				menu_HeroSummoner summoner = null;
				while (summoner == null)
				{
					summoner = FindObjectOfType<menu_HeroSummoner>();
					yield return null;
				}

				summoner.DoTutorialWaitForDrag(true);
				// The loop runs while the summoner reports the tutorial drag in progress. It ends
				// early, leaving specialActionKey visible, if the summoner menu can no longer be
				// found or HasItems no longer finds the items in this dictionary. The overlay is
				// cleared only when the drag finishes while both checks still pass.
				Dictionary<int, int> keyItems = new Dictionary<int, int> { { 201, 1 } };
				while (summoner != null && summoner.isDoingTutorialDrag)
				{
					if (FindObjectOfType<menu_HeroSummoner>() == null)
					{
						yield break;
					}

					if (!BlitzHelper.currentUser.HasItems(keyItems))
					{
						yield break;
					}

					yield return null;
				}

				overlay.specialActionKey.SetActive(false);
				break;
			}

			case "dragKey2":
			{
				overlay.specialActionKey2.SetActive(true);
				menu_HeroSummoner centaurSummoner = null;
				while (centaurSummoner == null)
				{
					centaurSummoner = FindObjectOfType<menu_HeroSummoner>();
					yield return null;
				}

				// Unlike dragKey, this variant makes no key count check. It sets isTutorialCentuar
				// and starts the drag with false instead of true.
				centaurSummoner.isTutorialCentuar = true;
				centaurSummoner.DoTutorialWaitForDrag(false);
				while (centaurSummoner.isDoingTutorialDrag)
				{
					yield return null;
				}

				overlay.specialActionKey2.SetActive(false);
				break;
			}

			case "speech":
			{
				// A missing LoadingManager counts as not loading, so in that case the speech is
				// shown at once.
				while (Singleton<LoadingManager>.Instance != null && Singleton<LoadingManager>.Instance.IsLoading())
				{
					yield return null;
				}

				tutorialPrefabScreen.gameObject.SetActive(false);
				speech.gameObject.SetActive(true);
				DB.StoryDB.BattleStory speechStory =
					new DB.StoryDB.BattleStory(-1, -1, -1, -1, -1, -1, step.story.ToArray());
				// Without a specialAction, the step lasts until the player closes the popup. With
				// one, the popup is opened with the flag true, the SpecialAction coroutine decides
				// when the step ends, and the code then closes the popup itself.
				if (string.IsNullOrEmpty(step.specialAction))
				{
					bool speechClosed = false;
					PopupManager.Instance().NewStoryPopup(speechStory, () => speechClosed = true);
					while (!speechClosed)
					{
						yield return null;
					}
				}
				else
				{
					PopupManager.Instance().NewStoryPopup(speechStory, true);
					yield return StartCoroutine(SpecialAction(step));
					PopupManager.Instance().CloseStoryPopup();
				}

				break;
			}

			case "WaitForFirstCutscene":
			{
				bool cutscenePlaying = false;
				// When no village world-map story is returned, cutscenePlaying stays false and the
				// step completes in the same frame.
				var villageStory = DB.StoryDB.CheckForVillageStory(DB.StoryDB.storyType.villageWorldMap);
				if (villageStory != null)
				{
					cutscenePlaying = true;
					PopupManager.Instance().NewStoryPopup(villageStory, () => cutscenePlaying = false);
				}

				while (cutscenePlaying)
				{
					yield return null;
				}

				break;
			}

			case "giveFirstDefeatPotions":
				overlay.specialActionDefeatPotions.SetActive(true);
				ZoopAnimation.StartZoop(overlay.zoopDefeatPotions.gameObject, true, null);
				// The potions banner is shown for a fixed 3.3 seconds. Then it is hidden and the
				// server message is sent.
				yield return new WaitForSeconds(3.3f);
				overlay.specialActionDefeatPotions.SetActive(false);
				ServerManager.Instance.SendMSG_villageCraft(38, "tut first defeat", -10, null);
				break;

			case "waitForAction":
				tutorialPrefabScreen.gameObject.SetActive(false);
				speech.gameObject.SetActive(false);
				// Three focus names also enable their village button through the UI state helper.
				// The object is then looked up by name with GameObject.Find, which only finds
				// active objects. A name that is not found logs an error and skips the highlight,
				// but SpecialAction still runs.
				if (!string.IsNullOrEmpty(step.glowFocus))
				{
					if (step.glowFocus == "Butt_World")
					{
						UIStateHelper_SetActiveForStep(UITutorialType.Village_ButtonWorld);
					}

					if (step.glowFocus == "Heroes")
					{
						UIStateHelper_SetActiveForStep(UITutorialType.Village_ButtonHeroes);
					}

					if (step.glowFocus == "Butt_Shop")
					{
						UIStateHelper_SetActiveForStep(UITutorialType.Village_ButtonShop);
					}

					GameObject focusObject = GameObject.Find(step.glowFocus);
					if (focusObject != null)
					{
						overlay.arrowGeneralTextBox.gameObject.SetActive(false);
						// The first call places the glow on the focus object. Each branch then
						// makes a second call with the first argument false and zero vectors,
						// passing step.tipArrowData. A focus name that no branch matches keeps the
						// glow with no second call, and arrowGeneral is shown for any focus found.
						CreateGlowAndArrowHighlight(true, focusObject.gameObject, new Vector2(0.5f, 0.5f),
							new Vector2(0.5f, 0.5f), new Vector2(2.2f, -1.5f), new Vector2(0f, -3f),
							new Vector3(1.38f, 1.26f, 1f), null, true);
						// tutorialGlow is assumed to be set by the highlight call just above. The
						// per-button tweaks adjust its position and scale.
						RectTransform glowRect = tutorialGlow.GetComponent<RectTransform>();
						if (step.glowFocus == "Butt_World")
						{
							CreateGlowAndArrowHighlight(false, null, Vector2.zero, Vector2.zero, Vector2.zero,
								Vector2.zero, Vector2.zero, step.tipArrowData, true);
						}
						else if (step.glowFocus == "Heroes")
						{
							glowRect.anchoredPosition = new Vector2(-16f, 20.7f);
							glowRect.localScale = new Vector3(1.15f, 1.08f, 1f);
							CreateGlowAndArrowHighlight(false, null, Vector2.zero, Vector2.zero, Vector2.zero,
								Vector2.zero, Vector2.zero, step.tipArrowData, true);
						}
						else if (step.glowFocus == "Panel_ShopList")
						{
							// Scaling the glow to zero hides it while the tip arrow from the
							// second call still points at the shop list.
							glowRect.localScale = new Vector3(0f, 0f);
							CreateGlowAndArrowHighlight(false, null, Vector2.zero, Vector2.zero, Vector2.zero,
								Vector2.zero, Vector2.zero, step.tipArrowData, true);
						}
						else if (step.glowFocus == "Butt_Shop")
						{
							glowRect.anchoredPosition = new Vector2(7.5f, -6.8f);
							CreateGlowAndArrowHighlight(false, null, Vector2.zero, Vector2.zero, Vector2.zero,
								Vector2.zero, Vector2.zero, step.tipArrowData, true);
						}

						overlay.arrowGeneral.gameObject.SetActive(true);
					}
					else
					{
						Debug.LogError("[TUTORIAL ERROR] Gameobject not found for tutorial step: " + step.id +
						               " glowfocus object: " + step.glowFocus);
					}
				}

				// SpecialAction decides how long the step waits. The glow and arrow created above
				// are removed only after it completes.
				yield return StartCoroutine(SpecialAction(step));
				if (tutorialGlow != null)
				{
					Destroy(tutorialGlow);
					tutorialGlow = null;
				}

				overlay.arrowGeneral.gameObject.SetActive(false);
				break;

			case "summon":
			{
				menu_HeroSummoner heroSummoner = null;
				// The summoner is searched for for about 3 seconds of frame time. If it never
				// appears, the key overlay is hidden and the step ends without summoning or adding
				// a class.
				float summonTimeout = 3f;
				while (heroSummoner == null)
				{
					heroSummoner = FindObjectOfType<menu_HeroSummoner>();
					summonTimeout -= Time.deltaTime;
					if (summonTimeout < 0f)
					{
						overlay.specialActionKey.SetActive(false);
						yield break;
					}

					yield return null;
				}

				tutorialPrefabScreen.gameObject.SetActive(false);
				speech.gameObject.SetActive(false);
				// After the summon, the step waits a fixed 5 seconds and then adds the character's
				// class to availableClasses. A later battle step without the hero picker uses that
				// set to choose the player's heroes.
				heroSummoner.SummonHero(step.character, step.heroPieceQuantity);
				yield return new WaitForSeconds(5f);
				availableClasses.Add(step.character.classID);
				break;
			}

			case "summonReal":
				Debug.LogWarning("summoning");
				// The step polls until the current user owns a unit of class 41. It then waits
				// step.duration seconds, which here is not multiplied by the tutorial timescale.
				while (BlitzHelper.currentUser.GetUnitByClassID(41) == null)
				{
					yield return null;
				}

				yield return new WaitForSeconds(step.duration);
				break;

			case "WaitForSummonerClose":
			{
				GameObject summonResult = null;
				// The result menu is looked for for only about half a second. If it has not
				// appeared by then, summonResult stays null and the wait for it to close is
				// skipped.
				float resultTimeout = 0.5f;
				while (summonResult == null && resultTimeout >= 0f)
				{
					subMenu_SummonResult resultMenu = FindObjectOfType<subMenu_SummonResult>();
					summonResult = resultMenu != null ? resultMenu.gameObject : null;
					resultTimeout -= Time.deltaTime;
					yield return null;
				}

				UIStateHelper_SetActiveForStep(UITutorialType.Back_Button);
				while (summonResult != null && summonResult.activeInHierarchy)
				{
					yield return null;
				}

				if (FindObjectOfType<menu_HeroSummoner>() != null)
				{
					VillageManager.Instance.CloseMenu(VillageManager.MenuType.Menu_HeroSummoner);
				}

				Singleton<UITutorialStateManager>.Instance.SetEnabled(UITutorialType.Village_ButtonSummonHitbox, false, false);
				break;
			}

			case "leaveSummoner":
				tutorialPrefabScreen.gameObject.SetActive(false);
				speech.gameObject.SetActive(false);
				// Here the summoner's whole object is destroyed directly instead of being closed
				// through VillageManager.CloseMenu as in WaitForSummonerClose.
				if (FindObjectOfType<menu_HeroSummoner>() != null)
				{
					Destroy(FindObjectOfType<menu_HeroSummoner>().gameObject);
				}

				Singleton<UITutorialStateManager>.Instance.SetEnabled(UITutorialType.Village_ButtonSummonHitbox, false, false);
				// The three leave steps share one shape: they close something, then wait the
				// scaled duration. They pass 0 where the prefab screen passes nonSkipableDuration.
				yield return SkippableWait(step.duration * TutorialData.Instance.timescale, 0f);
				break;

			case "leaveMap":
				tutorialPrefabScreen.gameObject.SetActive(false);
				speech.gameObject.SetActive(false);
				VillageManager.Instance.CloseMenu(VillageManager.MenuType.Menu_Map);
				yield return SkippableWait(step.duration * TutorialData.Instance.timescale, 0f);
				break;

			case "leaveHeroCollection":
				tutorialPrefabScreen.gameObject.SetActive(false);
				PopupManager.Instance().CloseStoryPopup();
				VillageManager.Instance.CloseMenu(VillageManager.MenuType.Menu_HeroCollection);
				yield return SkippableWait(step.duration * TutorialData.Instance.timescale, 0f);
				break;

			case "battle":
			{
				// The big loading screen is shown with -1, and the step waits for its fade to
				// finish before it clears the tutorial screens and fills BattleInitData.
				Singleton<LoadingManager>.Instance.ShowBigLoad(null, -1f, null);
				while (Singleton<LoadingManager>.Instance.isFading)
				{
					yield return null;
				}

				tutorialPrefabScreen.gameObject.SetActive(false);
				PopupManager.Instance().CloseStoryPopup();
				background.gameObject.SetActive(false);
				BattleInitData.mapID = step.mapID;
				BattleInitData.SetBattleID(step.battleID);
				var battle = DB.BattleDB.GetAllBattles()[step.battleID];
				BattleInitData.levelName = battle.localizedDisplayName;
				// The battle's display name and its zone's localized name come from BattleDB. The
				// zone is looked up in s_BattleZones by the battle's zoneID.
				BattleInitData.areaName = DB.BattleDB.s_BattleZones[battle.zoneID].localizedName;
				foreach (DB.StoryDB.BattleStory queuedStory in queuedBattleStories)
				{
					queuedStory.battleID = step.battleID;
				}

				// With the hero picker, the heroes already in BattleInitData are kept and only
				// null slots are removed. Otherwise every owned unit whose class a summon step
				// added is sent into battle.
				if (step.useHeroPicker)
				{
					BattleInitData.heroes = BattleInitData.heroes.Where(hero => hero != null).ToArray();
				}
				else
				{
					IEnumerable<Character> availableHeroes = BlitzHelper.currentUser.units.Values
						.Where(unit => availableClasses.Contains(unit.classID));
					BattleInitData.heroes = availableHeroes.ToArray();
				}

				// Each enemy wave from GetBattleEnemies becomes one array in the list, in the
				// order the enumeration yields them.
				List<Character[]> enemyWaves = new List<Character[]>();
				foreach (var wave in DB.BattleDB.GetBattleEnemies(step.battleID))
				{
					enemyWaves.Add(wave.Value.ToArray());
				}

				BattleInitData.enemies = enemyWaves;
				// Each hero is matched to an owned unit by class ID; when several units share the
				// class, the last one wins. Heroes with no owned match get IDs counting down from
				// 0. Example: heroes of classes A, B and C, where only A is owned as unit 12, end
				// with unitIDs 12, 0 and -1.
				int placeholderUnitID = 0;
				foreach (Character hero in BattleInitData.heroes)
				{
					bool ownedHero = false;
					foreach (var unit in BlitzHelper.currentUser.units)
					{
						if (hero.classID == unit.Value.classID)
						{
							hero.unitID = unit.Key;
							ownedHero = true;
						}
					}

					if (!ownedHero)
					{
						hero.unitID = placeholderUnitID--;
					}
				}

				// The auto-battle preference is written as 0 before the scene load.
				PlayerPrefs.SetInt(menu_BattleOptions.GAME_AUTOBATTLE_KEY, 0);
				SceneManager.LoadScene("Battle");
				// The step first waits for the active scene to be Battle and then for
				// BattleManager.Instance to be non-null. The time scale and the tutorial flags are
				// set only after both waits.
				while (SceneManager.GetActiveScene().name != "Battle")
				{
					yield return null;
				}

				while (BattleManager.Instance() == null)
				{
					yield return null;
				}

				Core.TimeScaleManager.SetBaseTimeScale(1f);
				// delayStart is true only for a step whose specialAction is delayEnemies. A later
				// startWave step sets it back to false.
				BattleManager.Instance().delayStart = step.specialAction == "delayEnemies";
				BattleManager.Instance().isTutorialBattle = true;

				// Each battle-specific block below guards its waits with
				// CombatHelper_IsBattleScene. Leaving the Battle scene therefore ends a wait
				// early, and the step falls through to the final wait for the scene to change.
				if (battle.ID == 105)
				{
					DialogueManager.s_Enabled = false;
					// Dialogue is turned off while the battle start is authenticated with the
					// heroes' unit IDs. It is turned back on after the optional property dialog
					// below has closed.
					BattleStart.BattleStartAuthentication(step.battleID,
						BattleInitData.heroes.Select(hero => hero.unitID).ToList(), null, null);
					while (!BattleUIManager.Instance().skillSelectionPanel.isActiveAndEnabled)
					{
						if (!CombatHelper_IsBattleScene())
						{
							break;
						}

						yield return null;
					}

					CombatHelper_DisableHeroCrits();
					CombatHelper_SetForcedHeroFriendshipChance(0f);
					int propertyClassID = 33;
					// The property dialog is shown only if an enemy of class 33 is present. It
					// closes on the first release of mouse button 0 after it opens.
					if (BattleManager.Instance().GetEnemyTeam().Any(enemy => enemy.character.classID == propertyClassID))
					{
						overlay.Focus(new Vector2(295f, 168f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f),
							new Vector2(0.5f, 0.5f), new Vector3(0.5f, 0.5f, 1f), null);
						overlay.ShowSpecialActionPropertyDialog(true, false);
						while (!Input.GetMouseButtonUp(0))
						{
							yield return null;
						}

						overlay.ShowSpecialActionPropertyDialog(false, false);
						overlay.HideFocus();
					}

					DialogueManager.s_Enabled = true;
					// After wave 2 the step waits, in order, for open popups to close, for the
					// class 183 character's turn, and for currentGroup to reach at least 1. Only
					// then is the second dialog shown.
					yield return WaitForBattleWave(2);
					yield return new WaitForSeconds(0.2f);
					while (PopupManager.Instance().IsPopupActive())
					{
						if (!CombatHelper_IsBattleScene())
						{
							break;
						}

						yield return null;
					}

					while (BattleManager.Instance().characterTurnManager.activeCharacter.character.classID != 183)
					{
						if (!CombatHelper_IsBattleScene())
						{
							break;
						}

						yield return null;
					}

					while (BattleManager.Instance().currentGroup < 1)
					{
						if (!CombatHelper_IsBattleScene())
						{
							break;
						}

						Debug.LogWarning("starting group: " + BattleManager.Instance().currentGroup);
						yield return null;
					}

					yield return new WaitForSeconds(0.1f);
					overlay.overlayButtonPressed = false;
					overlay.overlayButton.gameObject.SetActive(true);
					overlay.ShowSpecialActionPropertyDialog(false, true);
					overlay.Focus(new Vector2(296f, 170f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f),
						new Vector2(0.5f, 0.5f), new Vector3(0.5f, 0.5f, 1f), null);
					while (!overlay.overlayButtonPressed)
					{
						yield return null;
					}

					overlay.ShowSpecialActionPropertyDialog(false, false);
					overlay.HideFocus();
					overlay.overlayButton.gameObject.SetActive(false);
					// tutorialTrueStrike is raised once the overlay button is pressed and stays
					// set. The step then waits for the class 183 character's turn to pass.
					tutorialTrueStrike = true;
					while (BattleManager.Instance().characterTurnManager.activeCharacter.character.classID == 183)
					{
						if (!CombatHelper_IsBattleScene())
						{
							break;
						}

						yield return null;
					}

					Debug.LogWarning("step ended");
				}

				if (battle.ID == 106)
				{
					while (!BattleUIManager.Instance().skillSelectionPanel.isActiveAndEnabled)
					{
						if (!CombatHelper_IsBattleScene())
						{
							break;
						}

						yield return null;
					}

					// Battle 106 sends three analytics steps, one per wave, with IDs 101061 to
					// 101063 alongside their names.
					Singleton<AnalyticsManager>.Instance.DoTutorialStep("battle 106, wave 1", 101061);
					CombatHelper_DisableHeroCrits();
					CombatHelper_SetForcedHeroFriendshipChance(0f);
					hideAutoSkillDescription = true;
					while (BattleManager.Instance().characterTurnManager.activeCharacter.character.classID != 155)
					{
						if (!CombatHelper_IsBattleScene())
						{
							break;
						}

						yield return null;
					}

					// The focus frames the skill area while Battle_ForceSkillSelect makes the
					// player pick skill 1. Battle_TapToAttackWait is then given class ID 183 for
					// both of its ID parameters, and the tap prompt is hidden once it returns.
					overlay.Focus(new Vector2(183.5f, 63f), Vector2.zero, Vector2.zero, Vector2.one * 0.5f,
						Vector3.one * 2.5f, null);
					yield return Battle_ForceSkillSelect(1, ScriptLocalization.TXT_SCRIPTS_Tutorial_UseYourHeal,
						string.Empty);
					overlay.HideFocus();
					yield return Battle_TapToAttackWait(new Vector2(-767f, 291f),
						ScriptLocalization.TXT_SCRIPTS_Tutorial_HealNatalia, 183, 183, false, false);
					overlay.tapToAttack.SetActive(false);
					yield return new WaitForSeconds(3f);
					hideAutoSkillDescription = false;
					// After the forced skill use, skill button 1 has its greyscale removed through
					// its UIDesaturater.
					BattleUIManager.Instance().skillSelectionPanel.mSkillButtons[1]
						.GetComponentInChildren<UIDesaturater>().SetGreyscaled(false);
					Singleton<AnalyticsManager>.Instance.DoTutorialStep("battle 106, wave 2", 101062);
					while (BattleManager.Instance().currentGroup < 2)
					{
						if (!CombatHelper_IsBattleScene())
						{
							break;
						}

						yield return null;
					}

					yield return new WaitForSeconds(6f);
					while (BattleManager.Instance().isHeroesTurn)
					{
						if (!CombatHelper_IsBattleScene())
						{
							break;
						}

						yield return null;
					}

					// These two loops look at group 2's characters. The first waits until at least
					// one of them has hp above 0, and the second waits until none does. Example:
					// while group 2 is empty, Any returns false and the first loop keeps waiting;
					// once all its members reach 0 hp, the second loop ends.
					while (!BattleManager.Instance().characterManager.getChars(2).Any(enemy => enemy.hp > 0))
					{
						if (!CombatHelper_IsBattleScene())
						{
							break;
						}

						yield return null;
					}

					Singleton<AnalyticsManager>.Instance.DoTutorialStep("battle 106, wave 3", 101063);
					while (BattleManager.Instance().characterManager.getChars(2).Any(enemy => enemy.hp > 0))
					{
						if (!CombatHelper_IsBattleScene())
						{
							break;
						}

						yield return null;
					}

					// Friendship chance is forced to 1 for the rest of battle 106. After the scene
					// changes, it is set to float.MinValue below.
					CombatHelper_SetForcedHeroFriendshipChance(1f);
				}

				if (battle.ID == 107)
				{
					// The first battle 107 analytics call is sent at once. The other two are sent
					// when currentGroup reaches 1 and then 2.
					Singleton<AnalyticsManager>.Instance.DoTutorialStep("battle 107, wave 1", 101071);
					while (BattleManager.Instance().currentGroup < 1)
					{
						if (!CombatHelper_IsBattleScene())
						{
							break;
						}

						yield return null;
					}

					Singleton<AnalyticsManager>.Instance.DoTutorialStep("battle 107, wave 2", 101072);
					while (BattleManager.Instance().currentGroup < 2)
					{
						if (!CombatHelper_IsBattleScene())
						{
							break;
						}

						yield return null;
					}

					Singleton<AnalyticsManager>.Instance.DoTutorialStep("battle 107, wave 3", 101073);
				}

				// For the easy battle, the combat options button is enabled and the step waits for
				// the skill panel. Then, like every battle, it waits for the scene to change.
				if (battle.ID == DB.BattleDB.EASY_BATTLE_ID_CAERNHOLME_1)
				{
					Singleton<UITutorialStateManager>.Instance.SetEnabled(UITutorialType.Combat_Options, true, true);
					while (!BattleUIManager.Instance().skillSelectionPanel.isActiveAndEnabled)
					{
						if (!CombatHelper_IsBattleScene())
						{
							break;
						}

						yield return null;
					}
				}

				// Every battle step ends here: it lasts until the Battle scene is replaced, and
				// the forced friendship chance is then set to float.MinValue.
				while (SceneManager.GetActiveScene().name == "Battle")
				{
					yield return null;
				}

				CombatHelper_SetForcedHeroFriendshipChance(float.MinValue);
				break;
			}

			case "startWave":
				// This clears delayStart on the BattleManager found in the scene, so a battle
				// started with delayEnemies can proceed. It also closes any story popup.
				FindObjectOfType<BattleManager>().delayStart = false;
				PopupManager.Instance().CloseStoryPopup();
				break;

			case "hideSpeech":
				PopupManager.Instance().CloseStoryPopup();
				break;

			case "tracking":
				// The analytics step name comes from specialAction and its number from stepNumber.
				Singleton<AnalyticsManager>.Instance.DoTutorialStep(step.specialAction, step.stepNumber);
				break;

			case "rankupTutorial":
			{
				if (introTutorialCamera != null)
				{
					// The tutorial's own camera is destroyed before the hero collection menu
					// opens.
					Destroy(introTutorialCamera.gameObject);
				}

				VillageManager.Instance.OpenMenuAsync<menu_HeroCollections>(VillageManager.MenuType.Menu_HeroCollection,
					delegate { });
				menu_HeroCollections heroCollections = null;
				while (heroCollections == null)
				{
					heroCollections = FindObjectOfType<menu_HeroCollections>();
					yield return null;
				}

				UITutorialType[] rankupButtons = new[] { UITutorialType.Village_HeroRankupButton };
				Singleton<UITutorialStateManager>.Instance.SetEnabled(UITutorialType.Village_HeroRankupButton, true, true);
				overlay.SetAllowedButtons(rankupButtons);
				CreateGlowAndArrowHighlight(true, heroCollections.m_ButtonRankup.gameObject, new Vector2(0.5f, 0.5f),
					new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(-1.9f, -35.4f),
					new Vector3(0.86f, 0.67f, 1f), step.tipArrowData, true);
				// The glow's Spine skin is switched to Rectangle and the SkeletonGraphic is
				// re-initialized so the skin is applied. The same pair of lines follows most
				// highlight calls below.
				tutorialGlow.GetComponent<SkeletonGraphic>().initialSkinName = "Rectangle";
				tutorialGlow.GetComponent<SkeletonGraphic>().Initialize(true);
				while (!heroCollections.rankupTutDone)
				{
					yield return null;
				}

				overlay.arrowGeneral.gameObject.SetActive(false);
				if (tutorialGlow != null)
				{
					Destroy(tutorialGlow);
					tutorialGlow = null;
				}

				// After the rank-up finishes, the step waits a fixed 5 seconds before clearing the
				// required target.
				yield return new WaitForSeconds(5f);
				overlay.ClearUITutorialRequiredTarget();
				break;
			}

			case "ARENASTART_unlockArenaButton":
				yield return new WaitForSeconds(0.1f);
				Singleton<UITutorialStateManager>.Instance.SetEnabled(UITutorialType.Village_ButtonArena, true, true);
				// The arena button is hidden, set to half scale and passed to StartZoop. A short
				// wait comes before and after.
				VillageManager.Instance.m_ButtonArena.gameObject.SetActive(false);
				VillageManager.Instance.m_ButtonArena.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
				ZoopAnimation.StartZoop(VillageManager.Instance.m_ButtonArena.gameObject, true, null);
				yield return new WaitForSeconds(0.5f);
				break;

			case "ARENASTART_forceClickArena":
			{
				// For each pvp slot, a remembered unit ID is read from PlayerPrefs. If the current
				// user does not own that unit, the strongest owned unit not already chosen
				// replaces it and is saved. Example: units with displayPower 500, 800 and 300 and
				// no saved IDs give slot 0 the 800 unit and slot 1 the 500 unit. A valid saved ID
				// is kept and is also excluded from later picks.
				List<int> selectedUnitIDs = new List<int>();
				for (int slot = 0; slot < subMenu_HeroPicker.MAX_SELECTABLE_UNITS; slot++)
				{
					int unitID = PlayerPrefs.GetInt(string.Format(SubMenu_PvpTeamSelect.REMEMBER_SELECTED_UNIT_KEY, slot),
						subMenu_HeroPicker.INVALID_ID);
					if (!BlitzHelper.currentUser.units.ContainsKey(unitID))
					{
						foreach (Character unit in BlitzHelper.currentUser.units.Values)
						{
							if (selectedUnitIDs.Contains(unit.unitID))
							{
								continue;
							}

							// The first unchosen unit is taken, because the unowned ID fails
							// ContainsKey. After that, a unit replaces the pick only if its
							// displayPower is strictly higher.
							if (BlitzHelper.currentUser.units.ContainsKey(unitID) &&
							    BlitzHelper.currentUser.units[unitID].displayPower >= unit.displayPower)
							{
								continue;
							}

							unitID = unit.unitID;
						}

						// If every unit is already chosen, the inner loop changes nothing and the
						// unowned ID is written back as it was.
						PlayerPrefs.SetInt(string.Format(SubMenu_PvpTeamSelect.REMEMBER_SELECTED_UNIT_KEY, slot), unitID);
					}

					selectedUnitIDs.Add(unitID);
				}

				UITutorialType[] arenaButtons = new[] { UITutorialType.Village_ButtonArena };
				Singleton<UITutorialStateManager>.Instance.SetEnabled(UITutorialType.Village_ButtonArena, true, true);
				overlay.SetAllowedButtons(arenaButtons);
				CreateGlowAndArrowHighlight(true, VillageManager.Instance.m_ButtonArena.gameObject,
					new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(5.7f, 0f),
					new Vector3(0.64f, 1.03f, 1f), step.tipArrowData, true);
				tutorialGlow.GetComponent<SkeletonGraphic>().initialSkinName = "Rectangle";
				tutorialGlow.GetComponent<SkeletonGraphic>().Initialize(true);
				// The step ends as soon as a menu_Pvp exists, however it was opened.
				menu_Pvp pvpMenu = null;
				while (pvpMenu == null)
				{
					pvpMenu = FindObjectOfType<menu_Pvp>();
					yield return null;
				}

				overlay.arrowGeneral.gameObject.SetActive(false);
				overlay.ClearUITutorialRequiredTarget();
				if (tutorialGlow != null)
				{
					Destroy(tutorialGlow);
					tutorialGlow = null;
				}

				break;
			}

			case "ARENASTART_forceClickFight":
			{
				menu_Pvp fightMenu = null;
				// The pvp menu is looked for for about 2 seconds. If it never appears, the step
				// ends without highlighting the fight button.
				float fightTimeout = 2f;
				while (fightMenu == null)
				{
					fightMenu = FindObjectOfType<menu_Pvp>();
					fightTimeout -= Time.deltaTime;
					if (fightTimeout < 0f)
					{
						yield break;
					}

					yield return null;
				}

				UITutorialType[] fightButtons = new[] { UITutorialType.Arena_Fight };
				Singleton<UITutorialStateManager>.Instance.SetEnabled(UITutorialType.Arena_Fight, true, true);
				overlay.SetAllowedButtons(fightButtons);
				CreateGlowAndArrowHighlight(true, fightMenu.fightButton.gameObject, new Vector2(0.5f, 0.5f),
					new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.8f, -1.6f),
					new Vector3(1.18f, 0.97f, 1f), step.tipArrowData, true);
				tutorialGlow.GetComponent<SkeletonGraphic>().initialSkinName = "Rectangle";
				tutorialGlow.GetComponent<SkeletonGraphic>().Initialize(true);
				// The fight button highlight stays until a menu_PvpVersusMenu appears.
				menu_PvpVersusMenu versusMenu = null;
				while (versusMenu == null)
				{
					versusMenu = FindObjectOfType<menu_PvpVersusMenu>();
					yield return null;
				}

				if (tutorialGlow != null)
				{
					Destroy(tutorialGlow);
					tutorialGlow = null;
				}

				overlay.arrowGeneral.gameObject.SetActive(false);
				overlay.ClearUITutorialRequiredTarget();
				break;
			}

			case "ARENASTART_forceClickMatchFoundFight":
			{
				menu_PvpMatchFound matchFound = null;
				while (matchFound == null)
				{
					matchFound = FindObjectOfType<menu_PvpMatchFound>();
					yield return null;
				}

				listItem_PvpOpponent opponent = null;
				while (opponent == null)
				{
					opponent = FindObjectOfType<listItem_PvpOpponent>();
					yield return null;
				}

				UITutorialType[] matchFoundButtons = new[] { UITutorialType.Arena_MatchFoundFight };
				Singleton<UITutorialStateManager>.Instance.SetEnabled(UITutorialType.Arena_MatchFoundFight, true, true);
				overlay.SetAllowedButtons(matchFoundButtons);
				CreateGlowAndArrowHighlight(true, opponent.GetFightButton().gameObject, new Vector2(0.5f, 0.5f),
					new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(1.9f, -155.4f),
					new Vector3(0.97f, 0.8f, 1f), step.tipArrowData, true);
				tutorialGlow.GetComponent<SkeletonGraphic>().initialSkinName = "Rectangle";
				tutorialGlow.GetComponent<SkeletonGraphic>().Initialize(true);
				// A LayoutElement with ignoreLayout set keeps any layout group on the glow's
				// parent from positioning it.
				tutorialGlow.AddComponent<LayoutElement>().ignoreLayout = true;
				// The step waits until the opponent list item is destroyed or disabled, and then
				// removes the highlight.
				while (opponent != null && opponent.isActiveAndEnabled)
				{
					yield return null;
				}

				if (tutorialGlow != null)
				{
					Destroy(tutorialGlow);
					tutorialGlow = null;
				}

				overlay.arrowGeneral.gameObject.SetActive(false);
				overlay.ClearUITutorialRequiredTarget();
				break;
			}

			case "ARENASTART_forceClickTeamSelectFight":
			{
				SubMenu_PvpTeamSelect teamSelect = null;
				while (teamSelect == null)
				{
					teamSelect = FindObjectOfType<SubMenu_PvpTeamSelect>();
					yield return null;
				}

				UITutorialType[] teamSelectButtons = new[] { UITutorialType.Arena_Fight };
				Singleton<UITutorialStateManager>.Instance.SetEnabled(UITutorialType.Arena_Fight, true, true);
				overlay.SetAllowedButtons(teamSelectButtons);
				CreateGlowAndArrowHighlight(true, teamSelect.m_StartGameButton.gameObject, new Vector2(0.5f, 0.5f),
					new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.8f, -1.6f),
					new Vector3(0.98f, 0.82f, 1f), step.tipArrowData, true);
				tutorialGlow.GetComponent<SkeletonGraphic>().initialSkinName = "Rectangle";
				tutorialGlow.GetComponent<SkeletonGraphic>().Initialize(true);
				// The auto-battle preference is written as 0 before the player starts the arena
				// fight. The step then waits for the Battle scene and a further 3 seconds.
				PlayerPrefs.SetInt(menu_BattleOptions.GAME_AUTOBATTLE_KEY, 0);
				while (SceneManager.GetActiveScene().name != "Battle")
				{
					yield return null;
				}

				overlay.arrowGeneral.gameObject.SetActive(false);
				overlay.ClearUITutorialRequiredTarget();
				yield return new WaitForSeconds(3f);
				break;
			}

			case "ARENASTART_storyBattle":
			{
				DB.StoryDB.BattleStory battleStory =
					new DB.StoryDB.BattleStory(-1, -1, -1, -1, -1, -1, step.story.ToArray());
				bool storyClosed = false;
				PopupManager.Instance().NewStoryPopup(battleStory, () => storyClosed = true);
				while (!storyClosed)
				{
					yield return null;
				}

				break;
			}

			case "ARENASTART_battleEnd":
				// Outside the Battle scene the step does nothing. Inside it, the step waits for
				// currentGroup to equal 1 or for the scene to change, then waits 1.5 seconds.
				if (SceneManager.GetActiveScene().name != "Battle")
				{
					break;
				}

				while (SceneManager.GetActiveScene().name == "Battle" && BattleManager.Instance().currentGroup != 1)
				{
					yield return null;
				}

				yield return new WaitForSeconds(1.5f);
				break;

			case "ARENASTART_storyBattleEnd":
			{
				DB.StoryDB.BattleStory battleEndStory =
					new DB.StoryDB.BattleStory(-1, -1, -1, -1, -1, -1, step.story.ToArray());
				bool endStoryClosed = false;
				PopupManager.Instance().NewStoryPopup(battleEndStory, () => endStoryClosed = true);
				while (!endStoryClosed)
				{
					yield return null;
				}

				overlay.ClearUITutorialRequiredTarget();
				break;
			}

			case "POSTARENA_OpenPvpAnimTrophy":
			{
				while (!VillageManager.Instance.IsReady())
				{
					yield return null;
				}

				menu_Pvp trophyPvpMenu = null;
				float openTimeout = 0.5f;
				// An already open pvp menu is looked for for about half a second. Only if none is
				// found is the menu opened, and the step then waits for it with no limit.
				while (trophyPvpMenu == null && openTimeout > 0f)
				{
					openTimeout -= Time.deltaTime;
					trophyPvpMenu = FindObjectOfType<menu_Pvp>();
					yield return null;
				}

				if (trophyPvpMenu == null)
				{
					VillageManager.Instance.OpenMenuAsync<menu_Pvp>(VillageManager.MenuType.Menu_Pvp, delegate { });
				}

				while (trophyPvpMenu == null)
				{
					trophyPvpMenu = FindObjectOfType<menu_Pvp>();
					yield return null;
				}

				yield return new WaitForSeconds(0.6f);
				break;
			}

			case "Wait_HeroPickSkill":
			{
				subMenu_HeroSkills heroSkills = null;
				while (heroSkills == null)
				{
					heroSkills = FindObjectOfType<subMenu_HeroSkills>();
					yield return null;
				}

				// The named skill is unlocked for the tutorial and its list item is highlighted.
				// The glow is not removed here; both exits of Wait_HeroUpgradeSkill destroy
				// tutorialGlow. The step ends when a SkillInfoPopup exists.
				heroSkills.TutorialUnlockSpecificSkill("protector 01");
				UITutorialType[] skillListButtons = new[] { UITutorialType.HeroMenu_SkillListItem };
				Singleton<UITutorialStateManager>.Instance.SetEnabled(UITutorialType.HeroMenu_SkillListItem, true, true);
				overlay.SetAllowedButtons(skillListButtons);
				CreateGlowAndArrowHighlight(true, heroSkills.GetLevelableSkillListItem().gameObject,
					new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(11f, -3f),
					new Vector3(1.83f, 1f, 0f), step.tipArrowData, false);
				tutorialGlow.GetComponent<SkeletonGraphic>().initialSkinName = "Rectangle";
				tutorialGlow.GetComponent<SkeletonGraphic>().Initialize(true);
				SkillInfoPopup skillInfo = null;
				while (skillInfo == null)
				{
					skillInfo = FindObjectOfType<SkillInfoPopup>();
					yield return null;
				}

				break;
			}

			case "Wait_HeroUpgradeSkill":
			{
				SkillInfoPopup upgradePopup = null;
				while (upgradePopup == null)
				{
					upgradePopup = FindObjectOfType<SkillInfoPopup>();
					yield return null;
				}

				// If the upgrade cannot be paid for, the glow and arrow from the previous step are
				// cleared and the step ends without upgrade guidance.
				if (!upgradePopup.TutorialCanAffordUpgrade())
				{
					Destroy(tutorialGlow);
					overlay.arrowGeneral.gameObject.SetActive(false);
					overlay.ClearUITutorialRequiredTarget();
					yield break;
				}

				UITutorialType[] upgradeButtons = new[] { UITutorialType.HeroMenu_SkillUpradeButton };
				Singleton<UITutorialStateManager>.Instance.SetEnabled(UITutorialType.HeroMenu_SkillUpradeButton, true, true);
				overlay.SetAllowedButtons(upgradeButtons);
				CreateGlowAndArrowHighlight(true, upgradePopup.m_Button.gameObject, new Vector2(0.5f, 0.5f),
					new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(174f, -125f),
					new Vector3(1.18f, 1.17f, 1f), step.tipArrowData, true);
				tutorialGlow.GetComponent<SkeletonGraphic>().initialSkinName = "Rectangle";
				tutorialGlow.GetComponent<SkeletonGraphic>().Initialize(true);
				// The step waits for the popup's tutSkillIsUpgraded flag. It then removes the glow
				// and waits 1.5 seconds before clearing the required target.
				while (!upgradePopup.tutSkillIsUpgraded)
				{
					yield return null;
				}

				Destroy(tutorialGlow);
				overlay.arrowGeneral.gameObject.SetActive(false);
				yield return new WaitForSeconds(1.5f);
				overlay.ClearUITutorialRequiredTarget();
				break;
			}

			case "PRECAER_ShowWheel":
			{
				while (!VillageManager.Instance.IsReady())
				{
					yield return null;
				}

				menu_Map wheelMap = null;
				while (wheelMap == null)
				{
					wheelMap = FindObjectOfType<menu_Map>();
					yield return null;
				}

				overlay.overlayButtonPressed = false;
				overlay.overlayButton.gameObject.SetActive(true);
				overlay.specialActionPropertyWheel.SetActive(true);
				// The black cover is set to half alpha behind the property wheel, and the step
				// waits for the overlay button press.
				overlay.blackCover.color = new Color(0f, 0f, 0f, 0.5f);
				overlay.blackCover.gameObject.SetActive(true);
				overlay.specialActionPropertyWheel.SetActive(true);
				while (!overlay.overlayButtonPressed)
				{
					yield return null;
				}

				overlay.blackCover.gameObject.SetActive(false);
				overlay.overlayButton.gameObject.SetActive(false);
				overlay.specialActionPropertyWheel.SetActive(false);
				break;
			}

			case "PRECAER_ClickProperties":
			{
				while (!VillageManager.Instance.IsReady())
				{
					yield return null;
				}

				subMenu_HeroPicker heroPicker = null;
				while (heroPicker == null)
				{
					heroPicker = FindObjectOfType<subMenu_HeroPicker>();
					yield return null;
				}

				overlay.arrowGeneral.gameObject.SetActive(true);
				overlay.arrowGeneralTextBox.gameObject.SetActive(false);
				// Anchors and pivot at the top-right corner make the arrow's position relative to
				// that corner. arrowParent is rotated 133.14 degrees on z here and reset to zero
				// at the end of the step.
				overlay.arrowGeneral.anchorMin = new Vector2(1f, 1f);
				overlay.arrowGeneral.anchorMax = new Vector2(1f, 1f);
				overlay.arrowGeneral.pivot = new Vector2(1f, 1f);
				overlay.arrowGeneral.anchoredPosition = new Vector2(-297f, -81f);
				overlay.arrowParent.eulerAngles = new Vector3(1f, 1f, 133.14f);
				PointText(ScriptLocalization.Tutorial_PROPERTIES_CheckOutProperties.ToUpper(), new Vector2(0f, -104f));
				overlay.Focus(new Vector2(1323f, 387f), new Vector2(1f, 1f), new Vector2(1f, 1f), new Vector2(1f, 1f),
					new Vector3(3.6f, 1f, 1f), null);
				overlay.overlayButtonPressed = false;
				UITutorialType[] propertyButtons = new[] { UITutorialType.Village_MapPropertyButton };
				overlay.SetAllowedButtons(propertyButtons);
				// The step waits for an active object named PropertyToolTip to exist. It then
				// hides that object and closes the story popup before clearing the focus.
				while (GameObject.Find("PropertyToolTip") == null)
				{
					yield return null;
				}

				GameObject.Find("PropertyToolTip").SetActive(false);
				PopupManager.Instance().CloseStoryPopup();
				yield return new WaitForSeconds(0.15f);
				overlay.HideFocus();
				overlay.ClearUITutorialRequiredTarget();
				overlay.overlayButton.gameObject.SetActive(false);
				overlay.arrowParent.eulerAngles = new Vector3(0f, 0f, 0f);
				overlay.arrowGeneral.gameObject.SetActive(false);
				break;
			}

			case "HARDMODE_OpenAndScrollMap":
			{
				while (!VillageManager.Instance.IsReady())
				{
					yield return null;
				}

				// freeMapControl stays true through the HARDMODE_WaitClickHard step, which sets it
				// back to false once hard mode is picked.
				freeMapControl = true;
				// Both saved selections are reset to 0, and the opened map is then set to location
				// 0 and mission 0.
				PlayerPrefs.SetInt(menu_Map.LAST_SELECTED_LOCATION_PREFKEY, 0);
				PlayerPrefs.SetInt(MapMissionPicker.LAST_SELECTED_MISSION_PREFKEY, 0);
				menu_Map scrollMap = null;
				VillageManager.Instance.OpenMenuAsync(VillageManager.MenuType.Menu_Map);
				while (scrollMap == null)
				{
					scrollMap = FindObjectOfType<menu_Map>();
					yield return null;
				}

				scrollMap.SetLocation(0);
				scrollMap.SetMission(0);
				yield return new WaitForSeconds(0.1f);
				break;
			}

			case "HARDMODE_WaitClickHard":
			{
				menu_Map hardModeMap = null;
				overlay.overlayButtonPressed = false;
				UITutorialType[] hardModeButtons = new[] { UITutorialType.Village_MapHardMode };
				overlay.SetAllowedButtons(hardModeButtons);
				overlay.Focus(new Vector2(101f, 368f), new Vector2(1f, 1f), new Vector2(1f, 1f), new Vector2(1f, 1f),
					Vector3.one, null);
				VillageManager.Instance.OpenMenuAsync(VillageManager.MenuType.Menu_Map);
				while (hardModeMap == null)
				{
					hardModeMap = FindObjectOfType<menu_Map>();
					yield return null;
				}

				overlay.arrowGeneral.gameObject.SetActive(true);
				overlay.arrowGeneralTextBox.gameObject.SetActive(false);
				overlay.arrowGeneral.anchorMin = new Vector2(1f, 1f);
				overlay.arrowGeneral.anchorMax = new Vector2(1f, 1f);
				overlay.arrowGeneral.pivot = new Vector2(1f, 1f);
				overlay.arrowGeneral.anchoredPosition = new Vector2(-537f, -167f);
				// Here the rotation is applied to arrowGeneral itself, not to arrowParent, and it
				// is reset on the same object at the end.
				overlay.arrowGeneral.eulerAngles = new Vector3(1f, 1f, 133.14f);
				Singleton<UITutorialStateManager>.Instance.SetEnabled(UITutorialType.Village_MapHardMode, true, true);
				DB.StoryDB.BattleStory hardModeStory =
					new DB.StoryDB.BattleStory(-1, -1, -1, -1, -1, -1, step.story.ToArray());
				PopupManager.Instance().NewStoryPopup(hardModeStory, false);
				// The step waits until the map's static selected difficulty becomes 1.
				while (menu_Map.s_SelectedDifficulty != 1)
				{
					yield return null;
				}

				overlay.HideFocus();
				overlay.ClearUITutorialRequiredTarget();
				overlay.overlayButton.gameObject.SetActive(false);
				overlay.arrowGeneral.eulerAngles = new Vector3(0f, 0f, 0f);
				overlay.arrowGeneral.gameObject.SetActive(false);
				PopupManager.Instance().CloseStoryPopup();
				freeMapControl = false;
				break;
			}

			case "slot4Unlock":
			{
				Debug.LogWarning("got here");
				MapHeroWindows heroWindows = null;
				while (heroWindows == null)
				{
					heroWindows = FindObjectOfType<MapHeroWindows>();
					yield return null;
				}

				heroWindows.m_FourthWindowLockIcon.SetActive(true);
				heroWindows.m_FourthWindowLockText.gameObject.SetActive(true);
				// The lock text joins two localized strings with a newline and appends the level
				// from GSLevelUnlock for the fourth slot. After 0.3 seconds the unlock animation
				// starts and the lock icon and text are hidden.
				heroWindows.m_FourthWindowLockText.text = ScriptLocalization.TXT_SCRIPTS_HeroPicker_UnlocksAt + "\n" +
				                                          ScriptLocalization.TXT_UI_Generic_Level + " " +
				                                          GSLevelUnlock.ByFeature("fourth slot");
				yield return new WaitForSeconds(0.3f);
				overlay.specialActionSlot4UnlockAnim.SetActive(true);
				heroWindows.m_FourthWindowLockIcon.SetActive(false);
				heroWindows.m_FourthWindowLockText.gameObject.SetActive(false);
				yield return new WaitForSeconds(1f);
				break;
			}

			case "SIDEQUEST_PART1START_forceClickSideQuest":
			{
				UITutorialType[] questButtons = new[] { UITutorialType.Village_ButtonQuests };
				Singleton<UITutorialStateManager>.Instance.SetEnabled(UITutorialType.Village_ButtonQuests, true, true);
				overlay.SetAllowedButtons(questButtons);
				CreateGlowAndArrowHighlight(true, VillageManager.Instance.m_ButtonQuests.gameObject,
					new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(2f, -3f),
					new Vector3(1.2f, 1.1f, 1f), step.tipArrowData, true);
				// This highlight uses the Square skin instead of Rectangle.
				tutorialGlow.GetComponent<SkeletonGraphic>().initialSkinName = "Square";
				tutorialGlow.GetComponent<SkeletonGraphic>().Initialize(true);
				menu_SideQuests sideQuestsMenu = null;
				while (sideQuestsMenu == null)
				{
					// GetMenu is polled each frame until the side quest menu exists.
					sideQuestsMenu = VillageManager.Instance.GetMenu<menu_SideQuests>(VillageManager.MenuType.menu_SideQuests);
					yield return null;
				}

				overlay.arrowGeneral.gameObject.SetActive(false);
				overlay.ClearUITutorialRequiredTarget();
				if (tutorialGlow != null)
				{
					Destroy(tutorialGlow);
					tutorialGlow = null;
				}

				break;
			}

			case "SIDEQUEST_PART1START_forceClickFindQuest":
			{
				menu_SideQuests findQuestMenu =
					VillageManager.Instance.GetMenu<menu_SideQuests>(VillageManager.MenuType.menu_SideQuests);
				// The step waits until the menu has at least one quest frame. With no open slot,
				// the side quest tutorial is skipped and the step ends.
				while (findQuestMenu.questFrames == null || findQuestMenu.questFrames.Count == 0)
				{
					yield return null;
				}

				int openSlot = findQuestMenu.GetOpenQuestSlot();
				if (openSlot < 0)
				{
					SkipSideQuestTutorial();
					break;
				}

				UITutorialStateHandler pickQuestHandler =
					findQuestMenu.questFrames[openSlot].pickQuestButton.GetComponent<UITutorialStateHandler>();
				if (pickQuestHandler != null)
				{
					pickQuestHandler.SetUIType(UITutorialType.Village_SideQuestPickQuestTutorial);
				}

				Singleton<UITutorialStateManager>.Instance.SetEnabled(UITutorialType.Village_SideQuestPickQuestTutorial, true, true);
				CreateGlowAndArrowHighlight(true, findQuestMenu.questFrames[openSlot].pickQuestButton.gameObject,
					new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(2f, -3f),
					new Vector3(1f, 0.84f, 1f), step.tipArrowData, true);
				tutorialGlow.GetComponent<SkeletonGraphic>().initialSkinName = "Rectangle";
				tutorialGlow.GetComponent<SkeletonGraphic>().Initialize(true);
				while (findQuestMenu.currentState != menu_SideQuests.ScreenState.questList)
				{
					yield return null;
				}

				overlay.arrowGeneral.gameObject.SetActive(false);
				if (tutorialGlow != null)
				{
					Destroy(tutorialGlow);
					tutorialGlow = null;
				}

				break;
			}

			case "SIDEQUEST_PART1START_forceClickGo":
			{
				menu_SideQuests goMenu =
					VillageManager.Instance.GetMenu<menu_SideQuests>(VillageManager.MenuType.menu_SideQuests);
				while (goMenu.questListItems.Count == 0)
				{
					yield return null;
				}

				int tutorialQuestIndex = -1;
				// Quests of type 4 get the tutorial Go type, and the first one found is moved to
				// the top. All other quests are moved to the bottom with the normal Go type.
				// Example: A (type 1), B and C (type 4) end in the order B, C, A, with B
				// highlighted.
				for (int i = 0; i < goMenu.questListItems.Count; i++)
				{
					UITutorialStateHandler goHandler =
						goMenu.questListItems[i].buttonGO.GetComponent<UITutorialStateHandler>();
					if (goMenu.questListItems[i].GetCurrentSideQuest().type == 4)
					{
						if (goHandler != null)
						{
							goHandler.SetUIType(UITutorialType.Village_SideQuestGoTutorial);
						}

						if (tutorialQuestIndex < 0)
						{
							tutorialQuestIndex = i;
							goMenu.questListItems[i].transform.SetAsFirstSibling();
						}
					}
					else
					{
						goMenu.questListItems[i].transform.SetAsLastSibling();
						if (goHandler != null)
						{
							goHandler.SetUIType(UITutorialType.Village_SideQuestGo);
						}
					}
				}

				// When no quest of type 4 exists, the side quest tutorial is skipped.
				if (tutorialQuestIndex < 0)
				{
					SkipSideQuestTutorial();
					break;
				}

				Singleton<UITutorialStateManager>.Instance.SetEnabled(UITutorialType.Village_SideQuestGoTutorial, true, true);
				CreateGlowAndArrowHighlight(true, goMenu.questListItems[tutorialQuestIndex].button.gameObject,
					new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(2f, -1f),
					new Vector3(0.76f, 0.7f, 1f), step.tipArrowData, true);
				tutorialGlow.GetComponent<SkeletonGraphic>().initialSkinName = "Rectangle";
				tutorialGlow.GetComponent<SkeletonGraphic>().Initialize(true);
				while (goMenu.currentState != menu_SideQuests.ScreenState.teamSelect)
				{
					yield return null;
				}

				overlay.arrowGeneral.gameObject.SetActive(false);
				if (tutorialGlow != null)
				{
					Destroy(tutorialGlow);
					tutorialGlow = null;
				}

				submenu_sideQuestTeamSelect goTeamSelect = goMenu.teamSelectGO.GetComponent<submenu_sideQuestTeamSelect>();
				var heroPanels = goTeamSelect.GetHeroPanels();
				// Once team select opens, only the hero panels for the user's class 183 unit stay
				// visible.
				int tutorialUnitID = BlitzHelper.currentUser.GetUnitByClassID(183).unitID;
				for (int i = 0; i < heroPanels.Length; i++)
				{
					heroPanels[i].gameObject.SetActive(heroPanels[i].GetUnitID() == tutorialUnitID);
				}

				break;
			}

			case "SIDEQUEST_PART1START_forceClickStartQuest":
			{
				menu_SideQuests startQuestMenu =
					VillageManager.Instance.GetMenu<menu_SideQuests>(VillageManager.MenuType.menu_SideQuests);
				submenu_sideQuestTeamSelect startTeamSelect =
					startQuestMenu.teamSelectGO.GetComponent<submenu_sideQuestTeamSelect>();
				CreateGlowAndArrowHighlight(true, startTeamSelect.m_StartGameButton.gameObject, new Vector2(0.5f, 0.5f),
					new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(1f, -2f),
					new Vector3(0.95f, 0.76f, 1f), step.tipArrowData, true);
				tutorialGlow.GetComponent<SkeletonGraphic>().initialSkinName = "Rectangle";
				tutorialGlow.GetComponent<SkeletonGraphic>().Initialize(true);
				bool questStarted = false;
				// The fight button callback is wrapped so the step sees the press while the menu's
				// original handler still runs. The wrapper stays on the team select after the step
				// ends.
				Action<ServerObjects.UserSideQuest> originalFightCallback = startTeamSelect.fightButtonCb;
				startTeamSelect.fightButtonCb = delegate(ServerObjects.UserSideQuest quest)
				{
					questStarted = true;
					if (originalFightCallback != null)
					{
						originalFightCallback(quest);
					}
				};
				while (!questStarted)
				{
					yield return null;
				}

				overlay.arrowGeneral.gameObject.SetActive(false);
				if (tutorialGlow != null)
				{
					Destroy(tutorialGlow);
					tutorialGlow = null;
				}

				while (startQuestMenu.currentState != menu_SideQuests.ScreenState.progress)
				{
					yield return null;
				}

				break;
			}

			case "SIDEQUEST_PART1SPEEDUP_forceClickSpeedUp":
			{
				menu_SideQuests speedUpMenu =
					VillageManager.Instance.GetMenu<menu_SideQuests>(VillageManager.MenuType.menu_SideQuests);
				// The first frame's speed-up cost is fixed at 0 and its cost text refreshed. The
				// step then waits until that quest's complete field is non-zero.
				speedUpMenu.questFrames[0].tutorialFixedcost = 0;
				speedUpMenu.questFrames[0].SetCostText();
				CreateGlowAndArrowHighlight(true, speedUpMenu.questFrames[0].speedUpButton.gameObject,
					new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(2f, -3f),
					new Vector3(1f, 0.84f, 1f), step.tipArrowData, true);
				tutorialGlow.GetComponent<SkeletonGraphic>().initialSkinName = "Rectangle";
				tutorialGlow.GetComponent<SkeletonGraphic>().Initialize(true);
				while (speedUpMenu.questFrames[0].currentUserSideQuest.complete == 0)
				{
					yield return null;
				}

				overlay.arrowGeneral.gameObject.SetActive(false);
				if (tutorialGlow != null)
				{
					Destroy(tutorialGlow);
					tutorialGlow = null;
				}

				break;
			}

			case "SIDEQUEST_PART1COLLECT_forceClickCollect":
			{
				menu_SideQuests collectMenu =
					VillageManager.Instance.GetMenu<menu_SideQuests>(VillageManager.MenuType.menu_SideQuests);
				Singleton<UITutorialStateManager>.Instance.SetEnabled(UITutorialType.Village_SideQuestCollect, true, true);
				Singleton<UITutorialStateManager>.Instance.SetGlowing(UITutorialType.Village_SideQuestCollect, true);
				CreateGlowAndArrowHighlight(false, null, Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero,
					Vector2.zero, step.tipArrowData, true);
				bool chestOpened = false;
				// The listener is kept in a variable so the same instance can be removed after the
				// chest button is pressed. The step then waits for the reward sequence's
				// completion event.
				UnityAction onChestOpened = () => chestOpened = true;
				collectMenu.questFrames[0].openChestButton.onClick.AddListener(onChestOpened);
				while (!chestOpened)
				{
					yield return null;
				}

				collectMenu.questFrames[0].openChestButton.onClick.RemoveListener(onChestOpened);
				Singleton<UITutorialStateManager>.Instance.SetGlowing(UITutorialType.Village_SideQuestCollect, false);
				overlay.arrowGeneral.gameObject.SetActive(false);
				bool rewardsCollected = false;
				RewardSequenceScreen.RewardSquenceCompleted onRewardsCollected = delegate { rewardsCollected = true; };
				RewardSequenceScreen.OnRewardSquenceCompleted += onRewardsCollected;
				while (!rewardsCollected)
				{
					yield return null;
				}

				RewardSequenceScreen.OnRewardSquenceCompleted -= onRewardsCollected;
				break;
			}

			case "SIDEQUEST_PART2START_waitClickGo":
			{
				menu_SideQuests waitGoMenu =
					VillageManager.Instance.GetMenu<menu_SideQuests>(VillageManager.MenuType.menu_SideQuests);
				while (waitGoMenu.questListItems.Count == 0)
				{
					yield return null;
				}

				// This repeats the ordering used by SIDEQUEST_PART1START_forceClickGo but shows no
				// glow. The step only enables the tutorial Go type and waits for team select.
				int waitQuestIndex = -1;
				for (int i = 0; i < waitGoMenu.questListItems.Count; i++)
				{
					UITutorialStateHandler waitGoHandler =
						waitGoMenu.questListItems[i].buttonGO.GetComponent<UITutorialStateHandler>();
					if (waitGoMenu.questListItems[i].GetCurrentSideQuest().type == 4)
					{
						if (waitGoHandler != null)
						{
							waitGoHandler.SetUIType(UITutorialType.Village_SideQuestGoTutorial);
						}

						if (waitQuestIndex < 0)
						{
							waitQuestIndex = i;
							waitGoMenu.questListItems[i].transform.SetAsFirstSibling();
						}
					}
					else
					{
						if (waitGoHandler != null)
						{
							waitGoHandler.SetUIType(UITutorialType.Village_SideQuestGo);
						}

						waitGoMenu.questListItems[i].transform.SetAsLastSibling();
					}
				}

				if (waitQuestIndex < 0)
				{
					SkipSideQuestTutorial();
					break;
				}

				Singleton<UITutorialStateManager>.Instance.SetEnabled(UITutorialType.Village_SideQuestGoTutorial, true, true);
				while (waitGoMenu.currentState != menu_SideQuests.ScreenState.teamSelect)
				{
					yield return null;
				}

				break;
			}

			case "SIDEQUEST_PART2START_waitClickStartQuest":
			{
				menu_SideQuests waitStartMenu =
					VillageManager.Instance.GetMenu<menu_SideQuests>(VillageManager.MenuType.menu_SideQuests);
				submenu_sideQuestTeamSelect waitTeamSelect =
					waitStartMenu.teamSelectGO.GetComponent<submenu_sideQuestTeamSelect>();
				// The team is filled automatically, and the fight, auto-team and back buttons are
				// enabled. The step ends when the menu leaves team select by any of them.
				waitTeamSelect.ButtonAutoTeam();
				Singleton<UITutorialStateManager>.Instance.SetEnabled(UITutorialType.Village_SideQuestSelectFight, true, true);
				Singleton<UITutorialStateManager>.Instance.SetEnabled(UITutorialType.Village_SideQuestAutoTeam, true, true);
				Singleton<UITutorialStateManager>.Instance.SetEnabled(UITutorialType.Back_Button, true, true);
				CreateGlowAndArrowHighlight(false, null, Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero,
					Vector2.zero, step.tipArrowData, true);
				while (waitStartMenu.currentState == menu_SideQuests.ScreenState.teamSelect)
				{
					yield return null;
				}

				overlay.arrowGeneral.gameObject.SetActive(false);
				break;
			}

			default:
				// An unknown type only logs an error, and the step completes at once.
				Debug.LogError("unhandled tutorial step type: " + step.type);
				break;
		}
	}
}
