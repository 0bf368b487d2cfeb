/*
 * Drives the battle screen's UI. It registers itself as a static singleton in Awake and, while
 * enabled, listens for battle-over, turn-update and skill-selection events to keep overhead
 * panels, the bottom team panel and the skill menu in step with the battle. When a skill is picked
 * it chooses a default target, then previews damage, heals and buffs by spawning effects between
 * StartPreview and EndPreview calls on the caster and targets. Overhead panels are sorted by
 * camera distance and pushed upward so they don't cover each other. At battle end it clears the
 * panels, builds friendship and unit-state data, and takes a test, PvP or PvE path; the PvP and
 * PvE paths raise onBattleComplete from the server reply.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Beebyte.Obfuscator;
using Core;
using ServerObjects;

[Skip]
public class BattleUIManager : MonoBehaviour
{
	public delegate void battleComplete(bool playerWin, bool isPvp, List<BattleCharacter> defeatedEnemies);
	/// <summary>
	/// Raised only inside battleOver's server callbacks: with isPvp true after the PvP end-match
	/// reply, and with false after a successful PvE battle-over reply. Battle tests, intro battles
	/// and PvE losses never raise it. OnDestroy sets it to null, which drops every subscriber.
	/// </summary>
	public static event battleComplete onBattleComplete;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy or ClearInstance, so Instance() returns null before
	/// Awake and after destruction.
	/// </summary>
	private static BattleUIManager s_Singleton = null;
	/// <summary>
	/// Seconds taken to fade out combatUITint when the battle ends.
	/// </summary>
	static readonly float FADE_DURATION = 0.25f;

	public RewardSequencePVE rewardSequencePVE = null;
	public RewardSequencePVP2 rewardSequencePVP;
	public UITintable combatUITint;
	public RectTransform battleLostPanel = null;
	public Button battleLostPanelButton;
	public DMCharacterUIHandler[] playerCharacterUIHandlers;
	public DMCharacterUIHandler[] opponentCharacterUIHandlers;
	public DMCharacterUIHandler bossCharacterUIHandler;
	public SkillSelectionPanelBehaviour skillSelectionPanel;
	public BattleManager bm;
	public Text progressText;
	public WaveIndicatorPanelBehaviour waveIndicatorPanel = null;
	public SkillActivationPanelBehaviour skillActivationPanel = null;

	public menu_BattleOptions battleOptionsMenu;

	/// <summary>
	/// Remembered target of the last non-ally skill; skillSelected reuses it when a newly picked
	/// skill can still reach that unit, so the enemy choice survives switching skills.
	/// </summary>
	public BattleCharacter lastEnemyTarget;

	public Text combatInfoError;
	public TeamPanel bottomPanel;

	public GameObject tapoutsideDetector;

	public GameObject PvpEnemyInfo;
	public Text PvpEnemyLevel;
	public Text PvpEnemyName;
	public Text PvpEnemyTrophies;

	/// <summary>
	/// Target from the last SetTarget call; UpdateOverheadPanels deselects the bottom panel only
	/// when this is set.
	/// </summary>
	private BattleCharacter target;
	private BattleCharacter selectedTarget;

	/// <summary>
	/// Running fade of combatInfoError, kept so a new message can stop the old animation before
	/// starting its own.
	/// </summary>
	private Coroutine combatInfoErrorAnimationCoroutine;

	public static BattleUIManager Instance()
	{
		return s_Singleton;
	}

	public static void ClearInstance()
	{
		s_Singleton = null;
	}

	/// <summary>
	/// Each subscription here is paired with an unsubscription in OnDisable, so these events reach
	/// this object only while it is enabled; skillSelectionPanel must already be assigned.
	/// </summary>
	void OnEnable()
	{
		BattleManager.onBattleOver += this.battleOver;
		QuestManager.Instance.WatchBattle();


		CharTurnManager.onCharTurnUpdate += this.charTurnUpdate;
		skillSelectionPanel.onSkillSelected += this.skillSelected;
	}

    public void TappedOutside()
    {
        skillSelectionPanel.dismissTooltip();
    }

    void OnDisable()
    {
		BattleManager.onBattleOver -= this.battleOver;

		CharTurnManager.onCharTurnUpdate -= this.charTurnUpdate;
		skillSelectionPanel.onSkillSelected -= this.skillSelected;
	}

	/// <summary>
	/// Registers the singleton before any Start can call Instance(); the boss panel stays hidden
	/// until UpdateOverheadPanels sees a boss entry.
	/// </summary>
	void Awake()
	{
		s_Singleton = this;
		skillSelectionPanel.hide();
		hideBottomBar();
		bossCharacterUIHandler.gameObject.SetActive(false);
	}

	/// <summary>
	/// Clearing the static event and singleton keeps handlers from this battle from outliving the
	/// destroyed object.
	/// </summary>
	void OnDestroy()
	{
		rewardSequencePVE = null;
		rewardSequencePVP = null;
		onBattleComplete = null;
		s_Singleton = null;
	}

	/// <summary>
	/// Both reward sequences and the lost panel start hidden and are only shown by battleOver's
	/// paths.
	/// </summary>
	void Start()
	{
		battleLostPanel.gameObject.SetActive(false);
		rewardSequencePVE.gameObject.SetActive(false);
		rewardSequencePVP.gameObject.SetActive(false);
		if (PvpEnemyInfo != null)
		{
			// A nonzero pvpID marks a PvP battle; only then is the opponent's level, name and
			// trophy count filled in and shown.
			if(BattleInitData.pvpID != 0)
			{
				PvpEnemyInfo.SetActive(true);

				PvpEnemyLevel.text = BattleInitData.pvpOpponentData.level.ToString();

				// An empty username falls back to the localized unknown-user label.
				if(BattleInitData.pvpOpponentData.username != string.Empty)
					PvpEnemyName.text = BattleInitData.pvpOpponentData.username ;
				else
					PvpEnemyName.text = ScriptLocalization.TXT_SCRIPTS_Generic_UnknownUser;

				PvpEnemyTrophies.text = Core.Util.FormatNumber(BattleInitData.pvpOpponentData.numTrophies);
			}
			else
			{
				PvpEnemyInfo.SetActive(false);
			}
		}
	}

	/// <summary>
	/// currentWave is zero-based and the total is the number of enemy teams, so wave 0 with three
	/// teams reads as wave 1 of 3.
	/// </summary>
	public void updateProgressText(int currentWave)
	{
		LocUtil.LocalizeAndAssignText(this.progressText, "TXT_SCRIPTS_BattleUI_Wave",
			new object[] { currentWave + 1, BattleInitData.enemies.Count });
	}

	public void ShowCombatInfoError(string message)
	{
		combatInfoError.text = message;
		combatInfoError.GetComponent<CanvasRenderer>().SetAlpha(1);

		// If an earlier message is still animating, its coroutine is stopped, its zoop halted and
		// the object deactivated, so two coroutines never fight over the same alpha.
		if (combatInfoErrorAnimationCoroutine != null)
		{
			StopCoroutine(combatInfoErrorAnimationCoroutine);
			combatInfoErrorAnimationCoroutine = null;
			
			if (combatInfoError.GetComponent<ZoopAnimation>().IsZooping())
			{
				ZoopAnimation.StopZooping(combatInfoError.gameObject);
			}
			combatInfoError.gameObject.SetActive(false);
		}

		combatInfoErrorAnimationCoroutine = StartCoroutine(CombatInfoErrorAnimation());
	}

	/// <summary>
	/// Zooms the message in, waits for the zoop to finish, holds it for 2 seconds, then fades it
	/// linearly over 0.5 seconds and deactivates it.
	/// </summary>
	public IEnumerator CombatInfoErrorAnimation()
	{
		SetCombatInfoErrorAlpha(1);
		ZoopAnimation.StartZoop(combatInfoError.gameObject);

		while (combatInfoError.GetComponent<ZoopAnimation>().IsZooping())
		{
			yield return null;
		}

		yield return new WaitForSeconds(2f);

		float fadeDuration = 0.5f;
		float alpha = 1;
		float fadeEnd = Time.time + fadeDuration;
		while (alpha > 0) 
		{
			// Alpha is the share of fade time left, clamped at zero: 0.25 seconds before fadeEnd
			// it is 0.5, and once Time.time passes fadeEnd it becomes 0, so the loop ends after
			// one fully transparent frame.
			alpha = Mathf.Max(0, (fadeEnd - Time.time) / fadeDuration);
			SetCombatInfoErrorAlpha(alpha);
			yield return null;
		}
		combatInfoError.gameObject.SetActive(false);
	}

	/// <summary>
	/// Outline and shadow alpha follow half the text alpha, so at alpha 1 they sit at 0.5; the text
	/// object needs CanvasRenderer, Outline and Shadow components.
	/// </summary>
	public void SetCombatInfoErrorAlpha(float alpha)
	{
		combatInfoError.GetComponent<CanvasRenderer>().SetAlpha(alpha);
		var outlineColor = combatInfoError.GetComponent<Outline>().effectColor;
		outlineColor.a = alpha * 0.5f;
		combatInfoError.GetComponent<Outline>().effectColor = outlineColor;
		var shadowColor = combatInfoError.GetComponent<Shadow>().effectColor;
		shadowColor.a = alpha * 0.5f;
		combatInfoError.GetComponent<Shadow>().effectColor = shadowColor;
	}

	/// <summary>
	/// Handler for BattleManager.onBattleOver, also called directly by ButtonBackToVillage. The
	/// panel teardown and tint fade always run; intro battles return after that, and other battles
	/// build friendship and state data and then take at most one of the test, PvP or PvE paths.
	/// </summary>
	private void battleOver(bool playerWin, List<BattleCharacter> defeatedEnemies)
	{
		// clear the UI on battle end so people can't click in the window bounds.
		bossCharacterUIHandler.ClearBattleCharacter();
		for (int i = 0; i < playerCharacterUIHandlers.Length; ++i)
		{
			playerCharacterUIHandlers[i].ClearBattleCharacter();
		}
		for (int i = 0; i < opponentCharacterUIHandlers.Length; ++i)
		{
			opponentCharacterUIHandlers[i].ClearBattleCharacter();
		}
		// Puts the base time scale back to 1 before any reward screen plays.
		Core.TimeScaleManager.SetBaseTimeScale(1);

		// clear out live battle data
		BattleOverData.Clear();

		// Persistant Saving for pvp & other enter battle call
		if (PlayerPrefs.HasKey (BattleStart.SAVED_KEY)) {
			PlayerPrefs.DeleteKey (BattleStart.SAVED_KEY);
		}

        // Only a non-PvP loss shows the lost panel after the tint fades; wins and every PvP result
        // just fade the tint.
        if (BattleInitData.pvpID == 0 && playerWin == false)
        {
            combatUITint.StartFadeOut(FADE_DURATION, () => {
                combatUITint.gameObject.SetActive(false);
                ZoopAnimation.StartZoop(battleLostPanel.gameObject);

                if (BattleInitData.pvpID > 0)
                {
                    battleLostPanelButton.gameObject.SetActive(false);
                }
            });
        }
        else
        {
            combatUITint.StartFadeOut(FADE_DURATION, () => {
                combatUITint.gameObject.SetActive(false);
            });
        }

        if (IntroTutorialManager.isIntroBattle)
        {
            return;
        }

        // Reset for each battle so the winning screen shows only this battle's gains, keyed first
        // by one class ID, then by the other.
        BattleOverData.classFriendshipGained = new Dictionary<int, Dictionary<int, int>>();

		List<FriendshipObj> friendshipObjs = new List<FriendshipObj>();

		List<object> heroStates = new List<object>();
		List<object> enemyStates = new List<object>();

		// Add friendships... |P|A|R|T|Y|:)
		foreach (var hero1 in BattleInitData.heroes) {
			foreach (var hero2 in BattleInitData.heroes) {
				var friendshipObj = new FriendshipObj();
				if (hero1.unitID != hero2.unitID) {
					friendshipObj.classID1 = hero1.classID;
					friendshipObj.classID2 = hero2.classID;
					friendshipObj.exp = 50 + DevCheats.devFriendBoost;
					friendshipObjs.Add(friendshipObj);
				}
			}

			// Each hero and enemy is recorded as class ID, level, health ratio and rounded display
			// power; these lists are only sent with the PvP end-match request.
			var healthRatio = hero1.hp / hero1.maxHP;
			heroStates.Add(new xy<int, int, float, int>(hero1.classID, hero1.level, healthRatio, Mathf.RoundToInt(hero1.displayPower)));
		}

		// enemies holds one list per team, so every unit of every team is recorded.
		foreach (var team in BattleInitData.enemies) {
			foreach (var enemy in team) {
				var healthRatio = enemy.hp / enemy.maxHP;
				enemyStates.Add(new xy<int, int, float, int>(enemy.classID, enemy.level, healthRatio, Mathf.RoundToInt(enemy.displayPower)));
			}
		}

		// not quite PvE, but also not PvP.
		if (BattleInitData.isBattleTest == false) {
			// An empty list, which happens with fewer than two heroes, sends nothing.
			if (friendshipObjs.Count > 0) {
				BlitzHelper.currentUser.AddFriendShip(friendshipObjs);
			}
		}

		// Add each friendship change into the winning screen ui.
		for (int i = 0; i < friendshipObjs.Count; ++i)
		{
			// Entries for a repeated class pair are summed. With no dev boost, two class-3 heroes
			// and one class-5 hero give [3][3] = 100, [3][5] = 100 and [5][3] = 100.
			int main = friendshipObjs[i].classID1;
			int other = friendshipObjs[i].classID2;
			int exp = friendshipObjs[i].exp;

			if (BattleOverData.classFriendshipGained.ContainsKey(main))
			{
				if (BattleOverData.classFriendshipGained[main].ContainsKey(other))
				{
					BattleOverData.classFriendshipGained[main][other] += exp;
				}
				else
				{
					BattleOverData.classFriendshipGained[main][other] = exp;
				}
			}
			else 
			{
				Dictionary<int, int> entry = new Dictionary<int, int> { {other, exp} };
				BattleOverData.classFriendshipGained.Add(main, entry);
			}
		}

		// Recorded for every non-intro battle, before any server reply arrives.
		BattleInitData.lastBattleWon = playerWin;

        // Battle tests skip all server calls and go straight to the post-battle scene behind a
        // loading screen.
        if (BattleInitData.isBattleTest)
        {
			LoadingManager.Instance.ShowBigLoad(null, -1, () => {
				UnityEngine.SceneManagement.SceneManager.LoadScene("PostBattleClear");
			});
        }
		// PVP
		else if (BattleInitData.pvpID != 0)
		{
			// if this was a fake battle to earn a free win, yatch
			if (BattleInitData.pvpFaked && playerWin == true) 
			{
				// Grants the first placement-match key the user doesn't hold yet, in
				// s_PlacementMatchkeys order, and at most one per faked win.
				for (int i = 0; i < DB.PvpDB.s_PlacementMatchkeys.Length; ++i)
				{
					if (BlitzHelper.currentUser.keys.ContainsKey(DB.PvpDB.s_PlacementMatchkeys[i]) == false)
					{
						ServerManager.Instance.SendMSG_addKey(DB.PvpDB.s_PlacementMatchkeys[i], true);
						break;
					}
				}
			}

			// Reward display, daily-win count, score reporting and onBattleComplete all run inside
			// this callback, so none of them happen until the server replies.
			ServerManager.Instance.SendMSG_pvpEndMatch(BattleInitData.pvpID, BattleInitData.pvpOpponentData.userID, playerWin, heroStates, enemyStates, null, (ServerObjects.ServerObj_Response resp) =>
				{
					BattleOverData.AddItemsFromResponse(resp);
					// Currency gained is only set when the response carries it.
					if (resp.curAdded != null) {
						BattleOverData.currencyGained = resp.curAdded;
					}

					// The raw response is saved whenever it added items, keys or currency, under
					// menu_Pvp's uncollected-rewards key.
					if(resp.itemsAdded != null || resp.keysAdded != null || resp.curAdded != null){
						PlayerPrefs.SetString(menu_Pvp.UNCOLLECTED_REWARDS_JSON_KEY, resp.rawJson);
					}


                    if (playerWin) {
                        BattleManager.RewardsReceived(resp, playerWin);
                    }
					BlitzHelper.currentUser.pvpDailyWins = resp.pvpDayWins;

                    // fetch brawl data and setup reward screen using brawl and response data
                    Singleton<BrawlManager>.Instance.GetBrawl((Brawl brawl) => {

                        // Fades this object's own UITintable, adding one if missing, as the PvP
                        // reward sequence starts.
                        UITintable tintable = this.GetComponent<UITintable>();
                        if (tintable == null) {
							tintable = this.gameObject.AddComponent<UITintable>();
                        }
						tintable.StartFadeOut(0.65f, () => {
							tintable.gameObject.SetActive(false);
						});
                        rewardSequencePVP.PlaySequence(resp, brawl,playerWin);
                    }, true);


					SocialManager.Instance.ReportPVPScore();

					if (BattleUIManager.onBattleComplete != null) {
						BattleUIManager.onBattleComplete(playerWin, true, defeatedEnemies);
					}

					Singleton<AnalyticsManager>.Instance.DoBattleEnd(resp, playerWin, null);

				});
		}
		// normal pve battle
		else if (BattleInitData.GetBattleID() != 0)
		{
			// pnIDToClear is 1 while the EASY_BATTLE_ID_REAVER_CLEAVER battle is still unbeaten
			// after this result, else 2 while the EASY_BATTLE_ID_HOUND_MISTRESS one is, else 0;
			// winning that exact battle counts as beating it. Losing any battle with the first
			// unbeaten gives 1, and winning the first with the second unbeaten gives 2.
			int pnIDToClear = 0;
			if (DB.BattleDB.BattleIsBeaten (DB.BattleDB.EASY_BATTLE_ID_REAVER_CLEAVER) == false
				&& (playerWin == false || BattleInitData.GetBattleID() != DB.BattleDB.EASY_BATTLE_ID_REAVER_CLEAVER)) {
				pnIDToClear = 1;
			}
			else if (DB.BattleDB.BattleIsBeaten (DB.BattleDB.EASY_BATTLE_ID_HOUND_MISTRESS) == false
				&& (playerWin == false || BattleInitData.GetBattleID() != DB.BattleDB.EASY_BATTLE_ID_HOUND_MISTRESS)) {
				pnIDToClear = 2;
			}

			// All six inactivity notifications are scheduled at the end of every PvE battle with a
			// battle ID, win or lose, with the same pnIDToClear.
			Singleton<PushNotificationManager>.Instance.ScheduleNotification(RichIOSNotificationType.Inactive01, pnIDToClear);
			Singleton<PushNotificationManager>.Instance.ScheduleNotification(RichIOSNotificationType.Inactive02, pnIDToClear);
			Singleton<PushNotificationManager>.Instance.ScheduleNotification(RichIOSNotificationType.Inactive03, pnIDToClear);
			Singleton<PushNotificationManager>.Instance.ScheduleNotification(RichIOSNotificationType.Inactive04, pnIDToClear);
			Singleton<PushNotificationManager>.Instance.ScheduleNotification(RichIOSNotificationType.Inactive05, pnIDToClear);
			Singleton<PushNotificationManager>.Instance.ScheduleNotification(RichIOSNotificationType.Inactive06, pnIDToClear);

			if (playerWin) {
				// The win key is stored only for a battle listed in s_Battles that had not been
				// beaten before, so replays don't set it again.
				if (DB.BattleDB.s_Battles.ContainsKey(BattleInitData.GetBattleID()) && BattleInitData.battleHasBeenBeatenBefore == false)
				{
					PlayerPrefs.SetInt(MapMissionPanel.RECENT_BATTLE_WIN_KEY, DB.BattleDB.s_Battles[BattleInitData.GetBattleID()].winKey);
				}

				// Only wins are reported to the server here; a loss just logs analytics without a
				// response.
				ServerManager.Instance.SendMSG_battleOver(friendshipObjs.ToArray(), (ServerObjects.ServerObj_Response resp) => {
					BattleOverData.AddItemsFromResponse(resp);

					if (resp != null && resp.curAdded != null) {
						BattleOverData.currencyGained = resp.curAdded;
					}

					// A null or failed response shows an error popup whose button leaves through
					// the options menu's flee path, or loads the Village scene when no options
					// menu exists.
					if (resp != null && resp.success) {
						rewardSequencePVE.Setup(resp);
						if (BattleUIManager.onBattleComplete != null) {
							BattleUIManager.onBattleComplete(playerWin, false, defeatedEnemies);
						}
						Singleton<AnalyticsManager>.Instance.DoBattleEnd(resp, playerWin, null);
					}
					else {
						PopupManager.Instance().NewOkayPopup("Error Completing Battle",
							"There was an issue finalizing this battle.  Please try again later."+
							"  We apologize for this inconvenience.", () => {

							menu_BattleOptions batOptions = FindObjectOfType<menu_BattleOptions>();
							if (batOptions != null) {
								batOptions.FleeNoQuestionsAsked ();
							} else {// just in case
								UnityEngine.SceneManagement.SceneManager.LoadScene("Village");
							}
						});
					}
				});
			}
			else {
				Singleton<AnalyticsManager>.Instance.DoBattleEnd(null, playerWin, null);
			}
		}
	}

	/// <summary>
	/// Each turn update rebinds and re-lays out every overhead panel.
	/// </summary>
	private void charTurnUpdate(List<TurnOrderData> data)
	{
		UpdateOverheadPanels(data, true);
	}

	/// <summary>
	/// Unhides all panels, then binds each turn-order entry's character to its panel, skipping null
	/// entries. A boss entry shows and fills the boss panel and hides the wave progress text, which
	/// stays visible otherwise. Each side's panels are then sorted and nudged apart.
	/// </summary>
	private void UpdateOverheadPanels(List<TurnOrderData> data, bool isTurnStart = false)
	{
		showAllOverheadPanels();

		bool foundBoss = false;
		foreach (TurnOrderData d in data)
		{
			if (d == null) continue;

			DMCharacterUIHandler characterUIHandler = GetCharacterUIHandler(d.battleCharacter);
			if (d.isBoss)
			{
				bossCharacterUIHandler.gameObject.SetActive(true);
				bossCharacterUIHandler.SetBattleCharacter(d.battleCharacter);
				foundBoss = true;
			}
			else
			{
				characterUIHandler.SetBattleCharacter(d.battleCharacter);
			}
		}

		if (!foundBoss)
		{
			progressText.transform.parent.gameObject.SetActive(true);
		}
		else
		{
			progressText.transform.parent.gameObject.SetActive(false);
		}

		CorrectOverheadPanelOverlap(playerCharacterUIHandlers);
		CorrectOverheadPanelOverlap(opponentCharacterUIHandlers);
		
		//Deselect ALL targets....
		if (target != null) bottomPanel.Deselect();
	}

	/// <summary>
	/// Needs an active character with a selected skill. It records the target, keeps the skill
	/// manager's current target as lastEnemyTarget for non-ally skills, refreshes the target
	/// indicators, clears old previews and then previews the skill on each possible target.
	/// </summary>
	public void SetTarget(BattleCharacter targetedCharacter, bool userInitiated = false)
	{
		target = targetedCharacter;
		var battleCharacter = bm.characterTurnManager.activeCharacter;
		var selectedSkill = battleCharacter.selectedSkill;

		if (selectedSkill.targetType != SkillTargetType.Allies)
			lastEnemyTarget = BattleManager.Instance().skillManager.m_TargetedCharacter;

		var possibleTargets = bm.setupTargetIndicators(battleCharacter.character, selectedSkill);

		// Characters may change stats mid-turn.
		// Permanently update with the last chosen target.
		if (BattleManager.GetCurrentState () == BattleManager.BattleState.PLAYER_SKILL_SELECTION) {
			bottomPanel.Select (targetedCharacter);
		}

		// Old bonus-damage and health-change previews are cleared first so the new target's or
		// skill's previews don't stack on them.
		for (int i = 0; i < playerCharacterUIHandlers.Length; ++i) {
			playerCharacterUIHandlers[i].ClearBonusDamageEffects();
			playerCharacterUIHandlers[i].ClearPotentialHealthChanges();
		}
		for (int i = 0; i < opponentCharacterUIHandlers.Length; ++i) {
			opponentCharacterUIHandlers[i].ClearBonusDamageEffects();
			opponentCharacterUIHandlers[i].ClearPotentialHealthChanges();
		}
		bossCharacterUIHandler.ClearPotentialHealthChanges();
		bossCharacterUIHandler.ClearBonusDamageEffects();

		// start the preview
		battleCharacter.character.StartPreview();

		// for each target
		for (int i = 0; i < possibleTargets.Count; ++i) {
			// Every StartPreview here is matched by an EndPreview below, for the caster and each
			// target, after all previews including the one-off effects.
			possibleTargets[i].character.StartPreview();

			// depending on targeting and damage type, preview damage
			var handler = GetCharacterUIHandler(possibleTargets[i]);
			// Every possible target of a damaging skill shows the caster's damage modifier, even
			// when a single-target skill will hit only the chosen one.
			if (selectedSkill.doesDamage) {
				// elemental and environmental advantage.
				float modifier = battleCharacter.character.GetDamageModifier(possibleTargets[i].character);

				handler.ShowBonusDamageEffect(modifier);
			}

			// + if skill has just one target, double check there is one
			if (selectedSkill.numTargets != 1 || possibleTargets[i] == target)
				this.PreviewSkill(battleCharacter, possibleTargets[i], selectedSkill);
		}
		// spawn effects not localized to 1 target, eg heals by %, self buffs, revives or other
		this.PreviewOneOffEffects(battleCharacter, target, selectedSkill);

		// end preview
		battleCharacter.character.EndPreview();
		for (int i = 0; i < possibleTargets.Count; ++i) {
			possibleTargets[i].character.EndPreview();
		}
	}
	// for applied effects (e.g. wound)
	private void PreviewEffect(BattleCharacter battleCharacter, BattleCharacter target, Effect effect)
	{
        if (effect == null) return;
		// Only effects sure to happen are previewed: a chance clearly below 1, such as 0.5,
		// returns before anything is shown.
		if (effect.chance < 1 - Util.EPSILON) return;

		//  show buffs or debuffs being applied
		if (effect.isBuffOrDebuff) {
            effect.InitializeBuffOrDebuff();
			effect.applyTo.character.AddPreviewEffect(effect);
		}

		float damage = 0;
		// A ChargeUp effect previews the skill it charges, recursing through PreviewSkill against
		// the same target.
		if (effect.type == EffectType.ChargeUp) {
			var skill = ((ChargeUpEffect)effect).chargeUpSkill;
			this.PreviewSkill(battleCharacter, target, skill);
		}
		else if (effect.type == EffectType.Corruption) {
			DMCharacterUIHandler handler = GetCharacterUIHandler(effect.applyTo);
			var corruptions = effect.applyTo.character.GetEffectsOfType(EffectType.Corruption);
			// Walks the affected character's corruption effects in order; one adds its amount once
			// the effects since the last counted one reach its stacksRequired. With three effects
			// needing 2 stacks each: index 0 gives 1 - 0 = 1, not counted; index 1 gives 2 - 0 =
			// 2, counted, lastStacksRequired becomes 2; index 2 gives 3 - 2 = 1, not counted; so
			// one amount is added.
			int lastStacksRequired = 0;
			for (int i = 0; i < corruptions.Count; ++i) {
				if (corruptions[i].stacksRequired <= i + 1 - lastStacksRequired) {
					damage += corruptions[i].amount;
					lastStacksRequired = i + 1;
				}
			}
			damage = handler.AddPotentialDamage(damage);
		}
		else if (effect.doesDamage) {
			DMCharacterUIHandler handler = GetCharacterUIHandler(effect.applyTo);
			damage = handler.AddPotentialDamage(effect.damagePreviewWithoutSequence);
		}
        else if (effect.isHeal && !target.character.HasEffect(EffectType.Wound))
        {
            // The heal shows on effect.applyTo's panel, but only when target, the skill's chosen
            // target, has no Wound effect.
            DMCharacterUIHandler handler = GetCharacterUIHandler(effect.applyTo);
		    damage = handler.AddPotentialHeal(effect.healPreview);
        }
		// damage holds what the handler returned, or 0 when no branch set it, and a chained
		// sequence effect receives it as previousAmount.
		if (effect.sequenceEffect != null) {
			effect.sequenceEffect.previousAmount = damage;
		}
	}
	// One Off Effect Preview
	private void PreviewOneOffEffects(BattleCharacter battleCharacter, BattleCharacter target, Skill skill)
	{
		// Effects spawned on the caster side, not tied to each target; a null list is tolerated
		// here. Each effect's breakdown, if present, goes to the debug log tagged as a preview.
		List<Effect> effectObjects = skill.SpawnCasterEffects(battleCharacter, target);
		if (effectObjects != null) {
			for (int i = 0, l = effectObjects.Count; i < l; ++i) {
				PreviewEffect(battleCharacter, target, effectObjects[i]);
				if (effectObjects[i] != null && !Str.IsEmpty(effectObjects[i].breakdown)) {
					Debug.Log("(Preview)" + effectObjects[i].breakdown);
				}
			}
		}
	}

	// Skill/Effect Preview
	private void PreviewSkill(BattleCharacter battleCharacter, BattleCharacter target, Skill skill)
	{
		// Runs once per previewed target; nested ChargeUp effects call back in here through
		// PreviewEffect.
		List<Effect> effectObjects = skill.SpawnEffects(battleCharacter, target);

		for (int i = 0, l = effectObjects.Count; i < l; ++i) {
			PreviewEffect(battleCharacter, target, effectObjects[i]);
			if (effectObjects[i] != null && !Str.IsEmpty(effectObjects[i].breakdown)) {
				Debug.Log("(Preview)" + effectObjects[i].breakdown);
			}
		}
	}

	/// <summary>
	/// Bosses map to the boss panel; others map by teamIndex into their side's array. An index past
	/// the array logs an error and falls back to slot 0, so teamIndex 5 with five hero panels logs
	/// "Have 5 need 6" and returns the first panel.
	/// </summary>
	private DMCharacterUIHandler GetCharacterUIHandler(BattleCharacter battleCharacter)
	{
		if (battleCharacter.character.isBoss) {
			return bossCharacterUIHandler;
		}
		else if (battleCharacter.isHeroTeam) {
			if (battleCharacter.teamIndex < playerCharacterUIHandlers.Length) {
				return playerCharacterUIHandlers[battleCharacter.teamIndex];
			}
			Debug.LogError("BattleUIManager.GetCharacterUIHandler: Need more player character ui handlers. Have " +
				playerCharacterUIHandlers.Length + " need " + (battleCharacter.teamIndex + 1) + ".");
			return playerCharacterUIHandlers[0];
		}
		else {
			if (battleCharacter.teamIndex < opponentCharacterUIHandlers.Length) {
				return opponentCharacterUIHandlers[battleCharacter.teamIndex];
			}
			Debug.LogError("BattleUIManager.GetCharacterUIHandler: Need more opponent character ui handlers. Have " +
				opponentCharacterUIHandlers.Length + " need " + (battleCharacter.teamIndex + 1) + ".");
			return opponentCharacterUIHandlers[0];
		}
	}

	private bool Overlaps(Rect rect, Rect otherRect)
	{
		return rect.Overlaps(otherRect);
    }

	/// <summary>
	/// True when rect overlaps none of the first count rects, skipping the one at index.
	/// </summary>
	private bool OverlapsNone(int index, int count, Rect rect, Rect[] rects)
	{
		for (int i = 0; i < count; ++i) {
			if (i == index) continue;
			if (rects[i].Overlaps(rect)) return false;
		}
		return true;
	}

	/// <summary>
	/// Turns an upward screen shift into world height: rays through the panel centre and through a
	/// point screenYOffsetIncrease pixels away hit a plane through the character that faces the
	/// camera, and the world Y difference of the two hits is added to overheadOffset. Needs
	/// Camera.main.
	/// </summary>
	private void IncreaseOverheadOffset(BattleChar battleChar, Vector2 center, float screenYOffsetIncrease)
	{
		var ray = Camera.main.ScreenPointToRay(center);
		var otherRay = Camera.main.ScreenPointToRay(center + Vector2.up * screenYOffsetIncrease);

		var dir = Camera.main.transform.position - battleChar.transform.position;
		// Zeroing y keeps the plane vertical, so the two hits differ only by the height the panel
		// must move.
		dir.y = 0;
		var positionPlane = new Plane(dir.normalized, battleChar.transform.position);

		float enter;
		bool raycast = positionPlane.Raycast(ray, out enter);

		float otherEnter;
		bool otherRaycast = positionPlane.Raycast(otherRay, out otherEnter);

		var point = ray.GetPoint(enter);
		var otherPoint = otherRay.GetPoint(otherEnter);

		battleChar.overheadOffset += otherPoint.y - point.y;
	}

	/// <summary>
	/// True when panel's character is strictly nearer the camera than otherPanel's.
	/// </summary>
	private bool SortsBefore(DMCharacterUIHandler panel, DMCharacterUIHandler otherPanel)
	{
		return Vector3.Distance(panel.GetBattleCharacter().transform.position, Camera.main.transform.position) <
			Vector3.Distance(otherPanel.GetBattleCharacter().transform.position, Camera.main.transform.position);
	}

	/// <summary>
	/// Expects panels nearest-first. Each is made first sibling, so the farthest ends up drawn
	/// first and the nearest on top. Each rect is widened by its own width, rightward for heroes
	/// and leftward for opponents, then pushed past every earlier panel it overlaps; a panel is
	/// repositioned only if it moved.
	/// </summary>
	private void CorrectOverlap(List<DMCharacterUIHandler> panels)
	{
		var rects = new Rect[panels.Count];
		for (int i = 0; i < panels.Count; ++i) {
			var battleCharacter = panels[i].GetBattleCharacter();
			var battleChar = battleCharacter.battleChar;
			panels[i].SetAsFirstSibling();
			rects[i] = panels[i].GetComponent<RectTransform>().ScreenRectForRectTransform();
			if (panels[i].GetBattleCharacter().isHeroTeam) {
				rects[i].xMax += rects[i].width;
			} else {
				rects[i].xMin -= rects[i].width;
			}

			bool didChange = false;
			for (int j = 0; j < i; ++j) {
				if (Overlaps(rects[i], rects[j])) {
					didChange = true;
					// The shift closes the overlap with the earlier rect: yMax 300 against yMin
					// 250 raises this rect by 50 pixels, and later checks in the loop use the
					// moved rect.
					float yOffsetIncrease = rects[j].yMax - rects[i].yMin;
					IncreaseOverheadOffset(battleChar, rects[i].center, yOffsetIncrease);
					rects[i].center += Vector2.up * yOffsetIncrease;
				}
			}

			if (didChange) {
				panels[i].PositionUI();
			}
		}
	}

	/// <summary>
	/// Takes only panels in use, positions each, and insertion-sorts them by camera distance,
	/// nearest first, before CorrectOverlap; equal distances keep array order.
	/// </summary>
	private void CorrectOverheadPanelOverlap(DMCharacterUIHandler[] panels)
	{
		List<DMCharacterUIHandler> panelList = new List<DMCharacterUIHandler>(subMenu_HeroPicker.MAX_UNITS); // just in case max units changes...
		for (int i = 0; i < panels.Length; ++i) {
			if (panels[i].IsInUse() == false) continue;

			panels[i].PositionUI();

			bool panelSortsBefore = false;
			for (int j = 0; j < panelList.Count; ++j) {
				if (SortsBefore(panels[i], panelList[j])) {
					panelSortsBefore = true;
					panelList.Insert(j, panels[i]);
					break;
				}
			}
			if (panelSortsBefore == false) {
				panelList.Add(panels[i]);
			}
		}

		CorrectOverlap(panelList);
	}

	/// <summary>
	/// Treated as user-initiated, so selecting the skill that is already selected counts as a
	/// double tap.
	/// </summary>
	public void tutorialSkillSelect(int skillIndex) {
		skillSelected(skillIndex, true);
	}

	private void skillSelected(int skillIndex, bool userInitiated)
	{
		BattleCharacter activeCharacter = bm.characterTurnManager.activeCharacter;

		// Must be worked out before the next line overwrites selectedSkill, or a double tap could
		// never be seen.
		bool doubleTapped = userInitiated && activeCharacter.selectedSkill == activeCharacter.activeSkills[skillIndex];
			
		activeCharacter.selectedSkill = activeCharacter.activeSkills[skillIndex];

		Skill skill = bm.characterTurnManager.activeCharacter.activeSkills[skillIndex];
		
		List<BattleCharacter> possibleTargets = SkillTargetManager.SkillTarget.ToCharacterList(SkillTargetManager.GetAllPossibleTargets(bm.characterTurnManager.activeCharacter, 
			bm.characterTurnManager.activeCharacter.selectedSkill));

		//If our target exists from a previous skill selection, and our newly selected skill
		//allows that target, we should preserve the target destination
		if (BattleManager.Instance ().skillManager.m_TargetedCharacter != null
		   && possibleTargets.Any (x => x.character.unitID == BattleManager.Instance ().skillManager.m_TargetedCharacter.character.unitID)) {
			//Do nothing, we will preserve this across skills

		} 
		else //Ok, we need to set a new target
		{ 

			// Ally skills target the caster when it is a legal target or when there are no targets
			// at all, otherwise the first possible target.
			if (skill.targetType == SkillTargetType.Allies)
			{
				if(possibleTargets.Any(x => x == activeCharacter) || possibleTargets.Count == 0)
				{
					// if possible, target self
					BattleManager.Instance ().skillManager.m_TargetedCharacter = activeCharacter;
				}else{
					// or just first target
					BattleManager.Instance ().skillManager.m_TargetedCharacter = possibleTargets.First ();
				}
			}
			else if (lastEnemyTarget != null 
				&&  possibleTargets.Any(x=>x.character.unitID == lastEnemyTarget.character.unitID)) {
				BattleManager.Instance ().skillManager.m_TargetedCharacter = lastEnemyTarget;
			}else if (possibleTargets.Count > 0) {
				// Picks the target with the highest previewed damage. A killing hit scores the
				// target's hp times one plus the kill-shot bonus, so with a 0.5 bonus a 40-damage
				// hit on 30 hp scores 45 and beats 44 damage on a healthier target. Ties keep the
				// earlier target, and if all scores are 0 the first target stays.
				if (skill.doesDamage) {
					float greatestDamageFound = 0;
					BattleCharacter quickPreviewTarget = possibleTargets [0];
					// iterate targets and apply the damage skill to each one evaluating the damage that it does
					// target the one with greatest damage
					foreach(BattleCharacter comparisonCharacter in possibleTargets){

						List<Effect> effectObjects = skill.SpawnEffects(activeCharacter, comparisonCharacter);
						float damage = effectObjects.Sum (x => x.damagePreviewWithoutSequence);

						if(damage >= comparisonCharacter.character.hp){
							damage = comparisonCharacter.character.hp * (1f + GSProperties.ByIdAsFloat("kill shot default target bonus"));
						}
						if (damage > greatestDamageFound) {
							greatestDamageFound = damage;
							quickPreviewTarget = comparisonCharacter;
						}
						                                                                                  	
					}
					BattleManager.Instance ().skillManager.m_TargetedCharacter = quickPreviewTarget;

				} else {
					// With an int upper bound Random.Range excludes it, so any index from 0 to
					// Count - 1 can be picked. With no possible targets the earlier target is left
					// as it was.
					BattleManager.Instance ().skillManager.m_TargetedCharacter = possibleTargets [UnityEngine.Random.Range (0, possibleTargets.Count)];
				}
			}
		}


		// Runs after every selection, previewing whatever target was kept or chosen.
		SetTarget(BattleManager.Instance ().skillManager.m_TargetedCharacter, userInitiated);

		// A double tap confirms at once by clicking the chosen target, or shows the no-targets
		// message when there is none.
		if (doubleTapped)
		{
			if (possibleTargets.Count == 0 ||
				BattleManager.Instance().skillManager.m_TargetedCharacter == null)
			{
				Instance().ShowCombatInfoError(ScriptLocalization.TXT_SCRIPTS_CombatInfo_NoPossibleTargets);
			}
			else
			{
				BattleManager.Instance().charClicked(BattleManager.Instance().skillManager.m_TargetedCharacter);
			}

		}
	}

	public void initSkillMenu(List<Skill> data, Character character)
	{
		skillSelectionPanel.init(data);
	}

	/// <summary>
	/// Also clears every panel's previews, which SetTarget would otherwise leave showing.
	/// </summary>
	public void hideSkillMenu()
	{
		skillSelectionPanel.hide();
		
		for (int i = 0; i < playerCharacterUIHandlers.Length; ++i) {
			playerCharacterUIHandlers[i].ClearPotentialHealthChanges();
			playerCharacterUIHandlers[i].ClearBonusDamageEffects();
		}
		for (int i = 0; i < opponentCharacterUIHandlers.Length; ++i) {
			opponentCharacterUIHandlers[i].ClearPotentialHealthChanges();
			opponentCharacterUIHandlers[i].ClearBonusDamageEffects();
		}
		bossCharacterUIHandler.ClearPotentialHealthChanges();
		bossCharacterUIHandler.ClearBonusDamageEffects();
	}
	public void minimizeOverheadPanels(){
	
	}
	/// <summary>
	/// Shows the bar only while a character is bound; after clearBottomBar it stays hidden until
	/// one is set again.
	/// </summary>
	public void showBottomBar()
	{
		if (bottomPanel.battleCharacter != null) {
			bottomPanel.mainPanel.gameObject.SetActive (true);
		}
	}
    public void clearBottomBar()
	{
		bottomPanel.mainPanel.gameObject.SetActive(false);
		bottomPanel.battleCharacter = null;
	}

	public void hideBottomBar()
	{
		bottomPanel.mainPanel.gameObject.SetActive(false);
	}

	/// <summary>
	/// Sets the hide flag off on every panel, the boss panel included; UpdateOverheadPanels calls
	/// this at the start of each update.
	/// </summary>
	public void showAllOverheadPanels()
	{
		for (int i = 0; i < playerCharacterUIHandlers.Length; ++i) {
			playerCharacterUIHandlers[i].m_Hide = false;
		}
		for (int i = 0; i < opponentCharacterUIHandlers.Length; ++i) {
			opponentCharacterUIHandlers[i].m_Hide = false;
		}
		bossCharacterUIHandler.m_Hide = false;
	}

	public void hideAllOverheadPanels()
	{
		for (int i = 0; i < playerCharacterUIHandlers.Length; ++i) {
			playerCharacterUIHandlers[i].m_Hide = true;
		}
		for (int i = 0; i < opponentCharacterUIHandlers.Length; ++i) {
			opponentCharacterUIHandlers[i].m_Hide = true;
		}
		bossCharacterUIHandler.m_Hide = true;
	}

	/// <summary>
	/// In PvP, with pvpID above zero, runs the full battle-over path as a loss, reporting the match
	/// to the server; otherwise loads PostBattleClear directly with no server call.
	/// </summary>
	public void ButtonBackToVillage()
	{
		if(BattleInitData.pvpID > 0)
		{
			battleOver(false, null);
		}
		else
			UnityEngine.SceneManagement.SceneManager.LoadScene("PostBattleClear");
	}
	
	// COROUTINES & ASYNC ACTIONS ==================================================

	public IEnumerator ShowWaveIndicator(string areaName, string levelName, int wave, int maxWaves)
	{
		// Yields until the wave banner's sequence stops playing; intro battles skip the banner and
		// wait a fixed 0.6 seconds, so callers can always yield on this.
		if (!IntroTutorialManager.isIntroBattle) {
			waveIndicatorPanel.ShowWaveMessage (areaName, levelName, wave, maxWaves);
			waveIndicatorPanel.gameObject.SetActive (true);
			while (waveIndicatorPanel.sequence.IsPlaying ()) {
				yield return null;
			}
		} else {
			yield return new WaitForSeconds(0.6f);
		}
	}
	public void ShowSkillActivation(Skill skill)
	{
		skillActivationPanel.ShowSkill(skill);
	}


	// DEBUG ====================================================================================================================


	public void DevResetCooldowns()
	{
		// Zeroes every hero's skill cooldowns, then rebuilds the skill menu for the active
		// character so its buttons show the reset.
		foreach (var hero in bm.characterManager.heroes.Values)
		{
			foreach (var skill in hero.activeSkills) 
			{
				skill.currentCooldown = 0;
			}
		}
		var turnManager = bm.characterTurnManager;
		var activeCharacter = turnManager.activeCharacter;
		initSkillMenu(activeCharacter.activeSkills, activeCharacter.character);
	}
}
