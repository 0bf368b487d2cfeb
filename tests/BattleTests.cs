/*
 * Drives the game as a player would: each GameWorld.Do command (press or click a hierarchy path,
 * wait, show) returns the screen as text. The tests check that text together with
 * GameHost.ActiveScene, the commands GameHost.Server received and the user it stores,
 * GameWorld.Stored. Restart takes an edit of that stored user (keys, stamina, side quests) before
 * the game starts again, which is how a test sets up progress. BattleRuleTests skips the UI and
 * applies effects straight to characters built from the class tables.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The map, the hero picker and battles as a player drives them.
public class BattleTests {
	/// <summary>
	/// Hierarchy paths as the screen dump prints them; Missions ends with a slash so a mission
	/// prefab name (Mission or Boss) and its button can follow.
	/// </summary>
	internal const string Map = "VillageManager/m_MenuParent/Menu_Map(Clone)", Picker = Map + "/m_HeroPicker";
	internal const string Missions = Map + "/m_MissionPicker/m_ScrollRect/m_Content/", Mission = "m_MissionPanelPrefab(Clone)", Boss = "m_MissionPanelBossPrefab(Clone)";
	internal const string Continue = "BattleUIManager/rewardSequencePVE/m_ContinueButton";
	// The picker lists the new player's heroes strongest first: the Rogue, the Mage, the Cleric.
	internal const int ROGUE = 0, MAGE = 1, CLERIC = 2;

	/// <summary>
	/// The first cloned panel carries no index and later ones carry [n], so Hero(0) ends in
	/// m_UnitPanelPrefab(Clone)/m_Button and Hero(2) in m_UnitPanelPrefab(Clone)[2]/m_Button.
	/// </summary>
	static string Hero(int panel) { return Picker + "/m_ScrollRect/m_Content/m_UnitPanelPrefab(Clone)" + (panel == 0 ? "" : "[" + panel + "]") + "/m_Button"; }

	// Map, a mission of a location, Fight, the picked heroes, Start.
	internal static string StartBattle(GameWorld world, int location, string mission, params int[] heroes) {
		world.Do("press VillageManager/Butt_World");
		// Location 0 is the carousel's first; each Next press moves one on, so location 3 takes
		// three presses.
		for (int i = 0; i < location; i++) world.Do("press " + Map + "/m_LocationCarousel/ButtonNext");
		world.Do("press " + Missions + mission + "/m_SelectButton");
		world.Do("press " + Map + "/m_FightButton");
		// With no heroes given nothing is pressed and the picker keeps the team it already has,
		// which the auto battle test's second battle relies on.
		foreach (int hero in heroes) world.Do("press " + Hero(hero));
		return world.Do("press " + Picker + "/m_StartGameButton");
	}

	// The battle options, opened from their button, then one of theirs (the auto battle toggle, the flee).
	internal static string Options(GameWorld world, string button) {
		world.Do("press BattleOptionsButton");
		return world.Do("press BattleUIManager/battleOptionsMenu/" + button);
	}

	// The battle plays on until the text shows, then the screen settles (the result's count, its Continue).
	internal static string WaitFor(GameWorld world, string text) {
		string shown = world.Do("show");
		// At most 20 waits of 15, stopping as soon as the text appears; if it never does, the
		// assert below fails the test.
		for (int i = 0; i < 20 && !shown.Contains(text); i++) shown = world.Do("wait 15");
		Assert.Contains(text, shown);
		// A last short wait lets the screen settle, and that later dump is the one returned.
		return world.Do("wait 5");
	}

	[Fact]
	public void PickedTeamFightsForTheBattlesStaminaIsKeptAndHeroesAwayOnQuestsCantBePicked() {
		using (var world = new GameWorld()) {
			// Unit 1 is put on a side quest that never ends (endTS at int.MaxValue, not complete),
			// so its hero is away.
			world.Restart(u => u.sideQuests.Add(new GameServer.UserSideQuest { ID = 1, sideQuestID = 1, endTS = int.MaxValue, complete = 0, slot = 0, units = new[] { 1 } }));
			world.Do("press VillageManager/Butt_World");
			world.Do("press " + Map + "/m_FightButton");
			// Pressing the away Cleric picks nothing: the total after the Rogue is 932, the
			// Rogue's own power, and the battle starts with only classes 58 and 41.
			world.Do("press " + Hero(CLERIC));
			string shown = world.Do("press " + Hero(ROGUE));
			Assert.Contains(Picker + "/m_PlayerPowerTotal: 932", shown);
			Assert.Contains(Picker + "/m_StaminaCost: 6", shown);
			world.Do("press " + Hero(MAGE));
			world.Do("press " + Picker + "/m_StartGameButton");
			Assert.Equal("Battle", GameHost.ActiveScene);
			Assert.Equal(new[] { 58, 41 }, BattleInitData.heroes.Select(h => h.classID).ToArray());
			// 6 used leaves 26, so the player has 32 stamina at the start, and the cost is spent
			// as the battle starts.
			Assert.Equal(6, GameWorld.Stored.stamina[StaminaManager.STAMINA_TYPE].amountUsed);
			Assert.Equal(26f, Singleton<StaminaManager>.Instance.GetStamina());

			Options(world, "ButtonFlee");
			Assert.Equal("Village", GameHost.ActiveScene);
			Assert.Equal(0, GameWorld.Stored.exp);
			TutorialTests.Read(world);
			world.Do("press VillageManager/Butt_World");
			shown = world.Do("press " + Map + "/m_FightButton");
			// The picker comes back with the fled battle's team, the Rogue (932) first and the
			// Mage (864) second.
			Assert.Contains(Picker + "/m_PlayerUnits/m_HeroPowerPanel/m_HeroPower: 932", shown);
			Assert.Contains(Picker + "/m_PlayerUnits[1]/m_HeroPowerPanel/m_HeroPower: 864", shown);
		}
	}

	[Fact]
	public void AnAutoBattleGivesThePlayerTheHandWhileItPlaysSoItCanBeFledOrTurnedOff() {
		using (var world = new GameWorld()) {
			StartBattle(world, 0, Mission, ROGUE, MAGE, CLERIC);
			Options(world, "m_AutoBattleToggle");
			Options(world, "ButtonFlee");
			Assert.Equal("Village", GameHost.ActiveScene);
			// Exp, the starting 1000 soft currency and the mission's key are unchanged: fleeing
			// under auto battle grants nothing, and no battleOver reaches the server.
			Assert.Equal((0, 1000, false), (GameWorld.Stored.exp, GameWorld.Stored.currency[CurrencyManager.SOFT_CURRENCY_TYPE], GameWorld.Stored.keys.ContainsKey(20101)));
			Assert.DoesNotContain("battleOver", GameHost.Server.Commands);

			TutorialTests.Read(world);
			string shown = StartBattle(world, 0, Mission);
			Assert.NotEqual(BattleManager.BattleState.BATTLE_OVER, BattleManager.GetCurrentState());
			Assert.Contains("[button] BattleOptionsButton", shown);
			Assert.Contains("[character] BattleUIManager/bm/Enemy_1_58 hp 1000/1000", shown);
			// The toggle press leaves the battle at PLAYER_SKILL_SELECTION with a skill button on
			// screen, so the player holds the turn.
			shown = Options(world, "m_AutoBattleToggle");
			Assert.Equal(BattleManager.BattleState.PLAYER_SKILL_SELECTION, BattleManager.GetCurrentState());
			Assert.Contains("[button] BattleUIManager/skillSelectionPanel/mSkillButtons[1]/mButton", shown);
		}
	}

	[Fact]
	public void ShortStaminaOpensTheOutOfStaminaMenuInsteadOfTheBattle() {
		using (var world = new GameWorld()) {
			// 30 stamina used, timed at now so none has come back: of the 32, only 2 are left
			// against a cost of 6.
			world.Restart(u => u.stamina[StaminaManager.STAMINA_TYPE] = new GameServer.Stamina { staminaType = StaminaManager.STAMINA_TYPE, amountUsed = 30, elapsedTime = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
			string shown = StartBattle(world, 0, Mission, ROGUE);
			Assert.Equal("Village", GameHost.ActiveScene);
			Assert.Contains("(menu_ShopOOR)", shown);
			Assert.DoesNotContain("battleStart", GameHost.Server.Commands);
			Assert.Equal(30, GameWorld.Stored.stamina[StaminaManager.STAMINA_TYPE].amountUsed);
		}
	}

	[Fact]
	public void TappingAnEnemyHitsItWithTheChosenSkillAndATapOnAnAllyIsRefused() {
		using (var world = new GameWorld()) {
			StartBattle(world, 0, Mission, ROGUE);
			Assert.Equal(BattleManager.BattleState.PLAYER_SKILL_SELECTION, BattleManager.GetCurrentState());
			BattleCharacter first = BattleManager.Instance().characterManager.enemies[0], second = BattleManager.Instance().characterManager.enemies[1];
			// Tapping the player's own hero, Hero_0_58, is refused with a no-targets error, and
			// the first enemy stays at full health.
			world.Do("click BattleUIManager/bm/Hero_0_58");
			Assert.Equal("TXT_SCRIPTS_CombatInfo_NoPossibleTargets", BattleUIManager.Instance().combatInfoError.text);
			Assert.Equal(first.character.maxHP, first.character.hp);

			// The second skill (index 1) then goes at the second enemy, Enemy_1_58: it is hurt and
			// poisoned, and that skill's cooldown is 1.
			world.Do("press BattleUIManager/skillSelectionPanel/mSkillButtons[1]/mButton");
			world.Do("click BattleUIManager/bm/Enemy_1_58");
			Assert.True(second.character.hp < second.character.maxHP);
			Assert.True(second.HasStatus(EffectType.Poison));
			Assert.Equal(1, BattleManager.Instance().characterManager.heroes[0].activeSkills[1].currentCooldown);
		}
	}

	[Fact]
	public void AWonBattleGrantsItsRewardsShowsThemAndTheMapUnlocksTheNext() {
		using (var world = new GameWorld()) {
			StartBattle(world, 0, Mission, ROGUE, MAGE, CLERIC);
			Options(world, "m_AutoBattleToggle");
			string shown = WaitFor(world, Continue);
			GameServer.User user = GameWorld.Stored;
			Assert.Equal(1, user.keys[20101]);
			Assert.Equal(10, user.exp);
			// From the starting 1000 the win adds 50 to 100 soft currency; each hero gains 10 to
			// 20 exp and the player 10.
			Assert.InRange(user.currency[CurrencyManager.SOFT_CURRENCY_TYPE], 1050, 1100);
			Assert.All(user.units.Values, u => Assert.InRange(u.exp, 10, 20));
			Assert.Single(user.items);
			Assert.Contains("rewardSequencePVE/m_ExpText: +10", shown);
			Assert.Contains("rewardSequencePVE/m_CurrencyText: " + (user.currency[CurrencyManager.SOFT_CURRENCY_TYPE] - 1000), shown);
			Assert.Contains("rewardSequencePVE/m_Currency/m_BaseCurrency: " + user.currency[CurrencyManager.SOFT_CURRENCY_TYPE], shown);
			Assert.Contains("rewardSequencePVE/m_HeroXPBars[2]/m_XPText", shown);

			shown = world.Do("press " + Continue);
			Assert.Equal("Village", GameHost.ActiveScene);
			Assert.Contains("(menu_Map)", shown);
			// Carriage returns are dropped so the check holds with either line ending, and the
			// trailing newline makes the path end at m_SelectButton: the boss mission is now
			// listed.
			Assert.Contains("[button] " + Missions + Boss + "/m_SelectButton\n", shown.Replace("\r", ""));
		}
	}

	[Fact]
	public void ALostBattleShowsTheLostPanelAndGrantsNothing() {
		using (var world = new GameWorld()) {
			world.Restart(u => u.keys[20207] = 1);
			StartBattle(world, 3, Mission, MAGE);
			Options(world, "m_AutoBattleToggle");
			WaitFor(world, "[button] BattleUIManager/battleLostPanel/battleLostPanelButton");
			// The loss sends no battleOver to the server, so exp, currency and key 20303 stay as
			// they were.
			Assert.DoesNotContain("battleOver", GameHost.Server.Commands);
			Assert.Equal(0, GameWorld.Stored.exp);
			Assert.Equal(1000, GameWorld.Stored.currency[CurrencyManager.SOFT_CURRENCY_TYPE]);
			Assert.False(GameWorld.Stored.keys.ContainsKey(20303));
			world.Do("press BattleUIManager/battleLostPanel/battleLostPanelButton");
			Assert.Equal("Village", GameHost.ActiveScene);
			Assert.False(BattleInitData.lastBattleWon);
		}
	}

	[Fact]
	public void QuickLootOfABeatenBattleSpendsItsStaminaAndGrantsItsDrop() {
		using (var world = new GameWorld()) {
			// Key 20101 is what a win of the first mission stores, and with it that mission offers
			// quick loot while the boss does not.
			world.Restart(u => u.keys[20101] = 1);
			world.Do("press VillageManager/Butt_World");
			Assert.DoesNotContain(Map + "/m_QuickLootButton", world.Do("press " + Missions + Boss + "/m_SelectButton"));
			world.Do("press " + Missions + Mission + "/m_SelectButton");
			Assert.Contains(Map + "/m_QuickLoot/m_EnergyCost: 6", world.Do("press " + Map + "/m_QuickLootButton"));
			string shown = world.Do("press " + Map + "/m_QuickLoot/m_ButtonStart");
			Assert.Contains("(RewardSequenceScreen)", shown);
			GameServer.User user = GameWorld.Stored;
			Assert.Equal(6, user.stamina[StaminaManager.STAMINA_TYPE].amountUsed);
			// The run spends 6 normal stamina and one quick loot use, after which the counter
			// shows 4; the drop includes item 5025 and 50 to 100 currency.
			Assert.Equal(1, user.stamina[QuickLootStaminaManager.STAMINA_TYPE].amountUsed);
			Assert.InRange(user.currency[CurrencyManager.SOFT_CURRENCY_TYPE], 1050, 1100);
			Assert.True(user.items[5025] > 0);
			Assert.Contains("txtQuickLoot: 4", shown);
			// Closed, the list is filled again, the old panels gone.
			for (int i = 0; i < 3 && shown.Contains("(RewardSequenceScreen)"); i++) shown = world.Do("press Menu_RewardSequence(Clone)/backgroundButton");
			Assert.Contains(Map + "/m_QuickLoot/m_ScrollingPanelParentPanel/m_ScrollingPanelParent/m_GenericItemPanel(Clone)/txtQuantity", shown);
			// A line starting with the bare panel name would be a panel left at the top of the
			// hierarchy instead of under the quick loot list.
			Assert.DoesNotContain("\nm_GenericItemPanel(Clone)", shown);
		}
	}

	// The server stand-in's rolls all at their lowest: every chance comes up.
	class LowRolls : System.Random { protected override double Sample() { return 0; } }

	[Fact]
	public void QuickLootGrantsTheAreaRowsItRollsAPetStaysWithThePlayerAndItsTutorialPlaysOnce() {
		using (var world = new GameWorld()) {
			world.Restart(u => u.keys[20101] = 1);
			GameHost.Server.Rng = new LowRolls();
			world.Do("press VillageManager/Butt_World");
			world.Do("press " + Missions + Mission + "/m_SelectButton");
			world.Do("press " + Map + "/m_QuickLootButton");
			world.Do("press " + Map + "/m_QuickLoot/m_ButtonStart");
			Assert.Equal(4, BlitzHelper.currentUser.pets.Count);
			Assert.All(new[] { 1301, 1302, 1303, 1304, 1305, 202, 204, 201, 72001 }, id => Assert.Equal(1, GameWorld.Stored.items[id]));
			// After a restart the pets are still there, loaded back in order epic, very rare,
			// rare, common.
			world.Restart(u => { });
			Assert.Equal(new[] { "pet_epic", "pet_very_rare", "pet_rare", "pet_common" }, BlitzHelper.currentUser.pets.Values.Select(p => p.id));
			// The first pet's tutorial shows at that restart; once read, the next restart shows no
			// story popup.
			Assert.Contains("m_MessageText: TXT_TUTORIAL_FirstPet", world.Do("show"));
			TutorialTests.Read(world);
			world.Restart(u => { });
			Assert.DoesNotContain("m_StoryPopup", world.Do("show"));
		}
	}

	[Fact]
	public void AutoBattleSwitchedOnMidTurnFightsThroughTheBossWave() {
		using (var world = new GameWorld()) {
			world.Restart(u => u.keys[20101] = 1);
			StartBattle(world, 0, Boss, ROGUE, MAGE, CLERIC);
			Assert.Equal(BattleManager.BattleState.PLAYER_SKILL_SELECTION, BattleManager.GetCurrentState());
			Options(world, "m_AutoBattleToggle");
			Assert.True(menu_BattleOptions.IsAutoBattle());
			WaitFor(world, Continue);
			// The win comes at group 3 with a single boss left in the enemy team, and key 20107 is
			// stored.
			Assert.Equal(3, BattleManager.Instance().currentGroup);
			Assert.True(BattleManager.Instance().GetEnemyTeam().Single().character.isBoss);
			Assert.Equal(1, GameWorld.Stored.keys[20107]);
		}
	}

	[Fact]
	public void AfterReaverCleaverTheNextZoneLeadsToSkein() {
		using (var world = new GameWorld()) {
			// With both keys set, one Next press reaches Zone 11, and difficulty [1] with its
			// first mission starts the hard Skein battle.
			world.Restart(u => { u.keys[20101] = 1; u.keys[20107] = 1; });
			world.Do("press VillageManager/Butt_World");
			Assert.Contains("m_LocationName: Zone 11", world.Do("press " + Map + "/m_LocationCarousel/ButtonNext"));
			world.Do("press " + Map + "/m_DifficultyButtons[1]/button");
			world.Do("press " + Missions + Mission + "/m_SelectButton");
			world.Do("press " + Map + "/m_FightButton");
			world.Do("press " + Hero(ROGUE));
			world.Do("press " + Picker + "/m_StartGameButton");
			Assert.Equal("Battle", GameHost.ActiveScene);
			Assert.Equal(DB.BattleDB.HARD_BATTLE_ID_SKEIN_1, GameWorld.Stored.battleInProgress);
		}
	}

	[Fact]
	public void AnEventBattleIsFoughtFromTheEventMenuAndItsRewardShowsCollectedAtTheNextStart() {
		const string Event = "VillageManager/m_MenuParent/Menu_EventChallenge(Clone)", Row = Event + "/m_ListParent/m_BattleTemplate(Clone)";
		using (var world = new GameWorld()) {
			string shown = world.Do("show");
			Assert.Contains(Row + "/txtName: Moon Trial 1", shown);
			Assert.Contains(Row + "[1]/txtState: Reward: golden vault key", shown);
			world.Do("press " + Row + "/buttFight");
			foreach (int hero in new[] { ROGUE, MAGE, CLERIC }) world.Do("press " + Hero(hero).Replace(Picker, Event + "/m_HeroPicker"));
			world.Do("press " + Event + "/m_HeroPicker/m_StartGameButton");
			Assert.Equal(9101, GameWorld.Stored.battleInProgress);
			Options(world, "m_AutoBattleToggle");
			WaitFor(world, Continue);
			// Continue returns to the event menu rather than the map, and moon_1 is marked
			// collected with one item 204 granted.
			Assert.Contains("(menu_EventChallenge)", world.Do("press " + Continue));
			Assert.Equal(new[] { "moon_1" }, GameWorld.Stored.challengeEventBattlesRewardsCollected);
			Assert.Equal(1, GameWorld.Stored.items[204]);
			world.Restart(u => { });
			// After a restart the tracking badge opens the event menu: the first row now shows its
			// reward collected, the second still offered.
			shown = world.Do("press VillageManager/m_TrackingBadgeList/m_TrackingBadgeParent/listItem_TrackerBadge(Clone)/ButtonPressed");
			Assert.Contains(Row + "/txtState: Collected: silver vault key", shown);
			Assert.Contains(Row + "[1]/txtState: Reward: golden vault key", shown);
		}
	}

	[Fact]
	public void AFailedBattleOverShowsAnErrorWhoseOkayLeavesTheBattle() {
		using (var world = new GameWorld()) {
			StartBattle(world, 0, Mission, ROGUE, MAGE, CLERIC);
			// Clearing battleInProgress on the stored user after the start makes the end of this
			// battle fail on the server.
			GameWorld.Stored.battleInProgress = 0;
			Options(world, "m_AutoBattleToggle");
			WaitFor(world, "Error Completing Battle");
			world.Do("press PopupCanvas(Clone)/m_GenericPopup/m_OkayButtonParent/m_OkayButton");
			Assert.Equal("Village", GameHost.ActiveScene);
			Assert.False(GameWorld.Stored.keys.ContainsKey(20101));
		}
	}
}

// The battle rules: damage, status effects and turn order, on characters made from the game's tables.
public class BattleRuleTests {
	/// <summary>
	/// Builds a BattleCharacter on a new GameObject from the class table; tutorialCantCrit is set
	/// so crits don't vary the exact figures asserted below.
	/// </summary>
	static BattleCharacter Fighter(int classID, bool hero = true, int slot = 0) {
		BattleCharacter bc = new GameObject("Fighter").AddComponent<BattleCharacter>();
		bc.Setup(Character.FromCharacter(GSCharacter.ByClassID(classID), 0, 100 + slot), hero, slot);
		bc.tutorialCantCrit = true;
		return bc;
	}

	static float Hit(BattleCharacter caster, BattleCharacter target, string effect, float fraction) {
		return EffectProcessor.Apply(Effect.FromStaticEffect(GSEffect.ByID(effect), null, caster, target, fraction));
	}

	[Fact]
	public void DamageFollowsAttackAffinityMarksAndDefenseAndShieldsAndReflectsTakeTheirShare() {
		using (new GameWorld()) {
			BattleCharacter rogue = Fighter(58), archer = Fighter(33, false), knight = Fighter(25, false), other = Fighter(58, false);
			Assert.Equal(103f, Hit(rogue, archer, "dmg_basic", 1f));	// 100 x 1.5 (Dark over Gaea) x 100/145
			Assert.Equal(52f, Hit(rogue, knight, "dmg_basic", 1f));	// 100 x 0.75 (Wyld over Dark) x 100/145
			// Rogue on rogue has no affinity factor; a rogue's defense is 50 (35 after the 0.3
			// defense_down below), so 100 x 100/150 gives 66.7, rounded to 67.
			Assert.Equal(67f, Hit(rogue, other, "dmg_basic", 1f));
			Hit(rogue, other, "mark_basic", 0.3f);
			// A 0.3 mark raises the same hit by 30 percent: 66.7 x 1.3 gives 86.7, rounded to 87.
			Assert.Equal(87f, Hit(rogue, other, "dmg_basic", 1f));

			Hit(archer, archer, "shield_basic", 0.2f);	// absorbs 180
			float hp = archer.character.hp;
			// The 180 shield swallows the first 103 hit, leaving 77; the next 103 hit spends those
			// 77 and 26 get through, and the shield is gone.
			Assert.Equal(0f, Hit(rogue, archer, "dmg_basic", 1f));
			Assert.Equal(26f, Hit(rogue, archer, "dmg_basic", 1f));
			Assert.Equal(hp - 26f, archer.character.hp);
			Assert.False(archer.HasStatus(EffectType.Shield));

			Hit(knight, knight, "reflect_basic", 0.5f);
			float rogueHP = rogue.character.hp;
			Assert.Equal(52f, Hit(rogue, knight, "dmg_basic", 1f));
			// The knight with a 0.5 reflect still takes the full 52, and half of it, 26, comes
			// back to the rogue.
			Assert.Equal(rogueHP - 26f, rogue.character.hp);
		}
	}

	[Fact]
	public void StatusEffectsTickBlockChangeStatsStackAndExpire() {
		using (new GameWorld()) {
			BattleCharacter rogue = Fighter(58), warlock = Fighter(155), target = Fighter(58, false);
			float max = target.character.maxHP;
			Hit(rogue, target, "poison_basic", 0.25f);
			EffectProcessor.StartTurn(target);
			// A 0.25 poison takes 25 when the target's turn starts.
			Assert.Equal(max - 25f, target.character.hp);
			Hit(rogue, target, "wound_basic", 1f);
			Assert.Equal(0f, Hit(rogue, target, "heal_basic", 0.3f));
			Hit(rogue, target, "cleanse_basic", 1f);
			Assert.False(target.HasStatus(EffectType.Poison) || target.HasStatus(EffectType.Wound));
			Hit(rogue, target, "regen_basic", 0.01f);
			EffectProcessor.StartTurn(target);
			// Regen at 0.01 gives back 10 at turn start, taking hp from max-25 to max-15.
			Assert.Equal(max - 15f, target.character.hp);

			Hit(rogue, target, "tangle_basic", 1f);
			// Tangle skips the turn until one tick of the status effects clears it.
			Assert.True(EffectProcessor.SkipsTurn(target));
			target.TickStatusEffects();
			Assert.False(EffectProcessor.SkipsTurn(target));

			Hit(rogue, target, "attack_up", 0.25f);
			Hit(rogue, target, "defense_down", 0.3f);
			// attack_up 0.25 takes attack from 100 to 125 and defense_down 0.3 takes defense from
			// 50 to 35; two ticks later attack is back at 100.
			Assert.Equal(125f, target.character.attackDamageBasic, 3);
			Assert.Equal(35f, target.character.defenseRating, 3);
			target.TickStatusEffects();
			target.TickStatusEffects();
			Assert.Equal(100f, target.character.attackDamageBasic, 3);

			for (int i = 0; i < 4; i++) Hit(rogue, target, "poison_basic", 0.25f);
			Assert.Equal(3, target.statusEffects.Count(e => e.type == EffectType.Poison));

			float hp = target.character.hp;
			Assert.Equal(0f, Hit(warlock, target, "corrupt_basic", 1f));
			Assert.Equal(0f, Hit(warlock, target, "corrupt_basic", 1f));
			// Corruption deals nothing on its first two hits and bursts for 110 on the third, then
			// is removed.
			Assert.Equal(110f, Hit(warlock, target, "corrupt_basic", 1f));
			Assert.Equal(hp - 110f, target.character.hp);
			Assert.False(target.HasStatus(EffectType.Corruption));

			target.character.hp = 0;
			Assert.Equal(max / 2, Hit(rogue, target, "revive_basic", 0.5f));
		}
	}

	[Fact]
	public void TurnsGoFastestFirstHeroesFirstOnTiesAndSkipTheFallen() {
		using (new GameWorld()) {
			BattleCharacter cleric = Fighter(86, true, 0), rogue = Fighter(58, true, 1), enemyRogue = Fighter(58, false, 0), archer = Fighter(33, false, 1);
			var all = new List<BattleCharacter> { cleric, rogue, enemyRogue, archer };
			var turns = new CharTurnManager();
			// Rogue and enemy rogue tie, the hero first, and the cleric is slowest, so one round
			// gives rogue, enemy rogue, archer, cleric.
			Assert.Equal(new[] { rogue, enemyRogue, archer, cleric }, Enumerable.Range(0, 4).Select(i => turns.NextTurn(all)).ToArray());
			enemyRogue.character.hp = 0;
			// The same CharTurnManager goes on: the next round skips the fallen enemy rogue, and
			// the fourth turn starts a new round with the rogue.
			Assert.Equal(new[] { rogue, archer, cleric, rogue }, Enumerable.Range(0, 4).Select(i => turns.NextTurn(all)).ToArray());
		}
	}
}
