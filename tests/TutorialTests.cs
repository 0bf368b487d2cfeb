/*
 * Tests the intro tutorial and the conditional tutorials by driving a GameWorld with text commands
 * such as show, press, click, type and wait, then checking the returned screen dump, the active
 * scene and the stored player data. Read and Fight are shared steps: Read taps through story
 * popups, and Fight plays a battle until the scene leaves Battle. Each test owns its world in a
 * using block. Many tests reshape the stored user with Restart first, and some call Boot again to
 * check that a finished tutorial, marked by a key in GameWorld.Stored.keys, does not come back.
 */
using System.IO;
using System.Linq;
using Host;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

// The intro tutorial and the conditional tutorials as a new player meets them.
public class TutorialTests {
	/// <summary>
	/// The helpers match these paths only in "[button] " lines of a dump, so a popup whose button
	/// is missing or not a button counts as closed.
	/// </summary>
	const string Story = "PopupCanvas(Clone)/m_StoryPopup/m_ContinueScreenwideButton", Overlay = "IntroTutorialManager(Clone)/overlayButton";
	/// <summary>
	/// Ends in a slash because child names such as txtInputName and buttSave are appended directly.
	/// </summary>
	const string Name = "VillageManager/m_MenuParent/Menu_AccountName(Clone)/";

	// Reads the story through, tap by tap.
	internal static string Read(GameWorld world) {
		// Starts from a fresh dump so the loop condition tests the current screen; if no continue
		// button is shown, nothing is pressed and this dump is returned.
		string shown = world.Do("show");
		// The cap of 10 stops a popup that never closes from hanging the test. For example, a
		// three-page story takes three presses, and the dump after the third press, showing the
		// screen beneath, is returned.
		for (int i = 0; i < 10 && shown.Contains("[button] " + Story); i++) shown = world.Do("press " + Story);
		return shown;
	}

	// Plays a battle as the tutorial asks: the story read, the prompts answered, the skill it names
	// picked, then a tap on the first target the hero's skill can reach.
	static void Fight(GameWorld world) {
		// The cap of 300 steps ends a stuck battle; the assertion after the loop then fails.
		for (int i = 0; i < 300 && GameHost.ActiveScene == "Battle"; i++) {
			string shown = world.Do("show");
			// The checks run in priority order: story, overlay, heal prompt, then normal play, so
			// a tutorial prompt always blocks play.
			if (shown.Contains("[button] " + Story)) world.Do("press " + Story);
			else if (shown.Contains("[button] " + Overlay)) world.Do("press " + Overlay);
			else if (shown.Contains("zoopUseAoeTextHead: TXT_SCRIPTS_Tutorial_UseYourHeal")) world.Do("press BattleUIManager/skillSelectionPanel/mSkillButtons[1]/mButton");
			else {
				// Null when no character is active or it has no skill chosen, so the else branch
				// only waits.
				BattleCharacter actor = BattleManager.Instance().characterTurnManager.activeCharacter;
				// OrderBy on a bool puts false first, so enemies (isHeroTeam false) come before
				// allies, and the first target the skill can reach is taken.
				BattleCharacter target = actor == null || actor.selectedSkill == null ? null
					: BattleManager.Instance().setupTargetIndicators(actor.character, actor.selectedSkill).OrderBy(c => c.isHeroTeam).FirstOrDefault();
				// Clicks only on a hero's turn; on enemy turns or with no target it waits a second
				// for the game to move on.
				world.Do(target != null && actor.isHeroTeam ? "click " + GameHost.PathOf(target.transform) : "wait 1");
			}
		}
		// Fails if the step cap ran out while still in Battle.
		Assert.NotEqual("Battle", GameHost.ActiveScene);
	}

	[Fact]
	public void ANewPlayerIsWalkedThroughTheIntroToTheVillage() {
		using (var world = new GameWorld(intro: true)) {
			// The first two clicks step through the opening intro screens before the welcome
			// story.
			string shown = world.Do("click");
			Assert.Contains("labelPrefab(Clone)/m_Text: TXT_TUTORIAL_Intro02Label", shown);
			world.Do("click");
			Assert.Contains("m_StoryPopup/m_MessageText: TXT_TUTORIAL_Welcome", world.Do("show"));
			// The map button must still be locked while the intro holds the player in the village.
			Assert.Contains("[button] VillageManager/Butt_World (not interactable)", Read(world));
			world.Do("press VillageManager/Button_Summoner");
			Assert.Equal("Battle", GameHost.ActiveScene);
			// The intro battle's hero lineup is fixed, so the class IDs are checked in order.
			Assert.Equal(new[] { 183, 155 }, BattleInitData.heroes.Select(h => h.classID).ToArray());
			Fight(world);
			// Gives the post-battle return to the village time to finish before the name menu is
			// used.
			world.Do("wait 10");

			world.Do("type " + Name + "txtInputName Natalie");
			shown = world.Do("press " + Name + "buttSave");
			Assert.Contains("m_MessageText: TXT_TUTORIAL_BuyAKey", shown);
			// Checks that the typed name reached stored data, not only the screen.
			Assert.Equal("Natalie", GameWorld.Stored.username);
			Read(world);
			shown = world.Do("press VillageManager/Butt_Shop");
			Assert.Contains("arrowGeneralText: TXT_TUTORIAL_BuySilverKey", shown);
			// Index [1] is the second listing in the shop.
			world.Do("press VillageManager/m_MenuParent/Menu_Shop(Clone)/purchasesList/m_Content/listItem_Shop(Clone)[1]/Button_buy");
			world.Do("press VillageManager/m_MenuParent/Menu_Shop(Clone)/menuConfirmBuy/m_ButtonBuy");
			world.Do("press Menu_RewardSequence(Clone)/backgroundButton");
			world.Do("press VillageManager/m_MenuParent/Menu_Shop(Clone)/CloseMenu");
			world.Do("press VillageManager/Button_Summoner");
			world.Do("press VillageManager/m_MenuParent/Menu_HeroSummoner(Clone)/m_KeyParent/Key_Silver(Clone)");
			world.Do("press VillageManager/m_MenuParent/Menu_HeroSummoner(Clone)/KeyDropped");
			world.Do("wait 5");
			shown = world.Do("press VillageManager/m_MenuParent/Menu_HeroSummoner(Clone)/m_SummonResult/m_CloseButton");
			Assert.Contains("m_MessageText: TXT_TUTORIAL_ToTheMap", shown);
			// Item 204 must no longer be held once the summon has finished.
			Assert.False(GameWorld.Stored.items.ContainsKey(204));

			Read(world);
			world.Do("press VillageManager/Butt_World");
			var thrown = new System.Collections.Generic.List<string>();
			// Collects only exception-level log messages raised during the second battle. The
			// handler is removed before asserting, because logMessageReceived is static and would
			// otherwise outlive this world.
			Application.LogCallback log = (text, trace, type) => { if (type == LogType.Exception) thrown.Add(text); };
			Application.logMessageReceived += log;
			Fight(world);
			world.Do("wait 10");
			Application.logMessageReceived -= log;
			Assert.Empty(thrown);
			Assert.Contains("m_MessageText: TXT_STORY_IntroDone", world.Do("show"));
			// The trailing newline matches only the interactable line, not one ending in "(not
			// interactable)".
			Assert.Contains("[button] VillageManager/Butt_World\n", Read(world));
			Assert.True(GameWorld.Stored.keys.ContainsKey(IntroTutorialManager.KEY_TUTORIAL_END_1));
			Assert.False(IntroTutorialManager.isTutorial);
		}
	}

	[Fact]
	public void ARestartMidIntroResumesAtItsLastCheckpoint() {
		using (var world = new GameWorld(intro: true)) {
			world.Do("click");
			world.Do("click");
			Read(world);
			world.Do("press VillageManager/Button_Summoner");
			Assert.Equal("Battle", GameHost.ActiveScene);
			// Boots again while in the battle to check where the intro resumes.
			world.Boot();
			Assert.Equal(3, IntroTutorialManager.GetIntroTutorialProgress());
			Assert.Equal("Battle", GameHost.ActiveScene);
			Assert.Equal(new[] { 183, 155 }, BattleInitData.heroes.Select(h => h.classID).ToArray());
			// Five units must be stored after resuming, with the same two heroes in the battle.
			Assert.Equal(5, GameWorld.Stored.units.Count);
			Assert.DoesNotContain("m_TxtName", world.Do("show"));
		}
	}

	[Fact]
	public void TheDevPanelsProgressIsWhereTheIntroStarts() {
		// Starts in the DevStart scene rather than the village.
		using (var world = new GameWorld("DevStart", intro: true)) {
			world.Do("press DevTutorialProgress/OpenDevPanel");
			world.Do("press PopupCanvas(Clone)/m_GenericPopup/m_YesButtonParent/m_YesButton");
			// Enters 4 as the tutorial progress after confirming the dev panel's popup.
			world.Do("type DevTutorialProgress/m_DevPanel/m_DevProgressInputField 4");
			Assert.Contains("[toggle] DevStartManager/newUserToggle off", world.Do("show"));
			world.Do("press DevStartManager/startGame");
			// The first click lands on the account-name menu, matching stored progress 4.
			Assert.Contains("(menu_AccountName)", world.Do("click"));
			Assert.Equal(4, IntroTutorialManager.GetIntroTutorialProgress());
		}
	}

	[Fact]
	public void AtLevelTenTheArenaThenTheSideQuestTutorialsRunOnce() {
		const string Quests = "VillageManager/m_MenuParent/menu_SideQuests(Clone)/", Frame = Quests + "progressGO/QuestFrameSpawn/questFramePrefab(Clone)/";
		using (var world = new GameWorld()) {
			// Sets exp to 4500 to level the player up and adds unit 4 of class 183, which the side
			// quest later sends alone.
			world.Restart(u => { u.exp = 4500; u.units[4] = new GameServer.Unit { unitID = 4, classID = 183 }; });
			// Closes the level-up popup that the exp gain brings up.
			world.Do("press VillageManager/m_PopupParent/Menu_UserLevelPopup(Clone)/ButtonClose");
			string shown = world.Do("show");
			Assert.Contains("m_MessageText: TXT_TUTORIAL_ArenaUnlocked", shown);
			Assert.Contains("[button] VillageManager/Butt_World (not interactable)", shown);
			Read(world);
			world.Do("press VillageManager/m_ButtonArena");
			Assert.Contains("m_MessageText: TXT_TUTORIAL_ArenaFirstBattle", world.Do("show"));
			Read(world);

			// After the arena story the arena button is locked again, leaving only the quest path
			// open.
			Assert.Contains("[button] VillageManager/m_ButtonArena (not interactable)", Read(world));
			world.Do("press VillageManager/m_ButtonQuests");
			world.Do("press " + Frame + "empty/pickQuestButton");
			Assert.Contains("QuestListItemPrefab(Clone)/questName: Natalia's Patrol", world.Do("show"));
			world.Do("press " + Quests + "questListGO/QuestListItemSpawn/QuestListItemPrefab(Clone)/button");
			// Natalia's panel, the one the tutorial leaves in the list (strongest first, the later of a tie first).
			int natalia = BlitzHelper.currentUser.units.Values.OrderBy(u => u.displayPower).Reverse().ToList().FindIndex(u => u.classID == 183);
			// The first clone's path has no index suffix, so index 0 adds nothing.
			world.Do("press " + Quests + "teamSelectGO/m_ScrollRect/m_Content/m_UnitPanelPrefab(Clone)" + (natalia == 0 ? "" : "[" + natalia + "]") + "/m_Button");
			world.Do("press " + Quests + "teamSelectGO/m_StartGameButton");
			// Exactly one side quest exists, and only unit 4 was sent on it.
			Assert.Equal(new[] { 4 }, GameWorld.Stored.sideQuests.Single().units);
			Read(world);
			world.Do("press " + Frame + "inProgress/speedUpButton");
			// Hard currency must stand at 50 after the speed-up.
			Assert.Equal(50, GameWorld.Stored.currency[CurrencyManager.HARD_CURRENCY_TYPE]);
			world.Do("press " + Frame + "ready/openChestButton");
			world.Do("press Menu_RewardSequence(Clone)/backgroundButton");
			world.Do("press Menu_RewardSequence(Clone)/backgroundButton");
			// The third tap through the reward sequence brings up the next tutorial message.
			Assert.Contains("m_MessageText: TXT_TUTORIAL_SideQuestsMore", world.Do("press Menu_RewardSequence(Clone)/backgroundButton"));
			Assert.Contains("[button] VillageManager/Butt_World\n", Read(world));
			Assert.Equal(1, GameWorld.Stored.items[201]);
			Assert.All(new[] { 7204, 7213, 7214, 7215, 7216 }, key => Assert.True(GameWorld.Stored.keys.ContainsKey(key)));

			// Boots again, closes the pack preview a returning player is shown, and checks that no
			// story popup returns.
			world.Boot();
			world.Do("press VillageManager/m_PopupParent/Menu_ShopPackPreview(Clone)/CloseMenu");
			Assert.DoesNotContain("m_StoryPopup", world.Do("wait 5"));
		}
	}

	[Fact]
	public void AFirstDefeatGivesThePotionsOnce() {
		const string Map = "VillageManager/m_MenuParent/Menu_Map(Clone)";
		using (var world = new GameWorld()) {
			// Enters the map, starts a fight with the first hero in the picker and flees through
			// the battle options.
			System.Action flee = () => {
				world.Do("press VillageManager/Butt_World");
				world.Do("press " + Map + "/m_FightButton");
				world.Do("press " + Map + "/m_HeroPicker/m_ScrollRect/m_Content/m_UnitPanelPrefab(Clone)/m_Button");
				world.Do("press " + Map + "/m_HeroPicker/m_StartGameButton");
				BattleTests.Options(world, "ButtonFlee");
			};
			flee();
			Assert.Equal(26f, Singleton<StaminaManager>.Instance.GetStamina());
			Assert.Contains("m_MessageText: TXT_TUTORIAL_FirstDefeat", world.Do("show"));
			Read(world);
			world.Do("wait 5");
			// Stamina rises from 26 to 58, 32 more, once the defeat tutorial has been read.
			Assert.Equal(58f, Singleton<StaminaManager>.Instance.GetStamina());
			Assert.True(GameWorld.Stored.keys.ContainsKey(7202));
			// A second defeat must not show the tutorial again.
			flee();
			Assert.DoesNotContain("m_StoryPopup", world.Do("show"));
		}
	}

	[Fact]
	public void TheRankUpTutorialRanksUpItsHeroAndLeavesTheLevelLocks() {
		using (var world = new GameWorld()) {
			// Holding 10 of item 5086 is what starts the rank-up tutorial on restart.
			world.Restart(u => u.items[5086] = 10);
			Assert.Contains("m_MessageText: TXT_TUTORIAL_Rankup", world.Do("show"));
			Read(world);
			world.Do("press VillageManager/Heroes");
			Assert.Contains("Menu_HeroCollection(Clone)/txtRank: 2", world.Do("press VillageManager/m_MenuParent/Menu_HeroCollection(Clone)/m_ButtonRankup"));
			// The hero of class 86 is stored at rank 2.
			Assert.Equal(2, GameWorld.Stored.units.Values.Single(u => u.classID == 86).rank);
			string shown = world.Do("wait 10");
			Assert.Contains("[button] VillageManager/Heroes\n", shown);
			// The arena button stays locked after the tutorial ends.
			Assert.Contains("[button] VillageManager/m_ButtonArena (not interactable)", shown);
		}
	}

	[Fact]
	public void AtTheFourthSlotsLevelAHeroPickedOnTheMapPlaysTheSlotUnlock() {
		const string Picker = "VillageManager/m_MenuParent/Menu_Map(Clone)/m_HeroPicker/";
		using (var world = new GameWorld()) {
			// Brings the stored user to level 10 before restarting.
			world.Restart(u => GameWorld.Reach(u, 10));
			world.Do("press VillageManager/m_PopupParent/Menu_UserLevelPopup(Clone)/ButtonClose");
			world.Do("press VillageManager/Butt_World");
			world.Do("press VillageManager/m_MenuParent/Menu_Map(Clone)/m_FightButton");
			string shown = world.Do("press " + Picker + "m_ScrollRect/m_Content/m_UnitPanelPrefab(Clone)/m_Button");
			Assert.True(GameWorld.Stored.keys.ContainsKey(7210));
			// Slot index 3 is the fourth hero slot, now a button.
			Assert.Contains("[button] " + Picker + "m_PlayerUnits[3]/m_Button", shown);
			Assert.Contains("[button] VillageManager/Butt_World\n", shown);
		}
	}

	[Fact]
	public void TheSkillGemTutorialUpgradesASkillOnce() {
		const string Skills = "VillageManager/m_MenuParent/Menu_HeroCollection(Clone)/m_Skills/";
		using (var world = new GameWorld()) {
			// Holding 5 of item 341 starts the skill gem tutorial.
			world.Restart(u => u.items[341] = 5);
			Assert.Contains("m_MessageText: TXT_TUTORIAL_SkillGems", world.Do("show"));
			Read(world);
			world.Do("press VillageManager/Heroes");
			Assert.Contains("arrowGeneralText: TXT_TUTORIAL_TapSkill", world.Do("press VillageManager/m_MenuParent/Menu_HeroGrid(Clone)/m_GridParent/listItem_Unit(Clone)"));
			world.Do("press " + Skills + "listItem_Skill(Clone)/m_Button");
			world.Do("press " + Skills + "m_SkillInfo/m_Button");
			Assert.Contains("[button] VillageManager/Heroes\n", world.Do("wait 5"));
			Assert.True(GameWorld.Stored.keys.ContainsKey(7207));
			// Restart with an empty change keeps the stored keys, so the tutorial must not run
			// again.
			world.Restart(u => { });
			Assert.DoesNotContain("m_StoryPopup", world.Do("wait 5"));
		}
	}

	[Fact]
	public void ThePreCaernholmeTutorialShowsTheMissionsEnemyPropertiesOnce() {
		const string Panel = BattleTests.Picker + "/m_OpponentPropertiesPanel/";
		using (var world = new GameWorld()) {
			// Keys 20101 and 20107 are set so this mission is reachable and its tutorial triggers.
			world.Restart(u => { u.keys[20101] = 1; u.keys[20107] = 1; });
			// Presses Next twice on the location carousel, selects the mission and returns the
			// dump after the fight button.
			System.Func<string> pick = () => {
				world.Do("press VillageManager/Butt_World");
				world.Do("press " + BattleTests.Map + "/m_LocationCarousel/ButtonNext");
				world.Do("press " + BattleTests.Map + "/m_LocationCarousel/ButtonNext");
				world.Do("press " + BattleTests.Missions + BattleTests.Mission + "/m_SelectButton");
				return world.Do("press " + BattleTests.Map + "/m_FightButton");
			};
			Assert.Contains("[button] " + Overlay, pick());
			Assert.Contains("arrowGeneralText: TUTORIAL_PROPERTIES_CHECKOUTPROPERTIES", world.Do("press " + Overlay));
			world.Do("press " + Panel + "ButtonProperties");
			Assert.Contains("[button] VillageManager/Butt_World\n", world.Do("wait 1"));
			Assert.True(GameWorld.Stored.keys.ContainsKey(7208));
			world.Restart(u => { });
			// The second pick shows no overlay, but the properties tooltip still works.
			Assert.DoesNotContain(Overlay, pick());
			Assert.Contains(Panel + "PropertyToolTip/m_PropertiesText: Gaea", world.Do("press " + Panel + "ButtonProperties"));
		}
	}
}
