using System.Linq;
using Host;
using Xunit;

// The intro tutorial and the conditional tutorials as a new player meets them.
public class TutorialTests {
	const string Story = "PopupCanvas(Clone)/m_StoryPopup/m_ContinueScreenwideButton", Overlay = "IntroTutorialManager(Clone)/overlayButton";
	const string Name = "VillageManager/m_MenuParent/Menu_AccountName(Clone)/";

	static GameServer.User Stored { get { return GameHost.Server.GetUser(BlitzHelper.currentUser.ID); } }

	// Reads the story through, tap by tap.
	static string Read(GameWorld world) {
		string shown = world.Do("show");
		for (int i = 0; i < 10 && shown.Contains("[button] " + Story); i++) shown = world.Do("press " + Story);
		return shown;
	}

	// Plays a battle as the tutorial asks: the story read, the prompts answered, the skill it names
	// picked, then a tap on the first target the hero's skill can reach.
	static void Fight(GameWorld world) {
		for (int i = 0; i < 300 && GameHost.ActiveScene == "Battle"; i++) {
			string shown = world.Do("show");
			if (shown.Contains("[button] " + Story)) world.Do("press " + Story);
			else if (shown.Contains("[button] " + Overlay)) world.Do("press " + Overlay);
			else if (shown.Contains("zoopUseAoeTextHead: TXT_SCRIPTS_Tutorial_UseYourHeal")) world.Do("press BattleUIManager/skillSelectionPanel/mSkillButtons[1]/mButton");
			else {
				BattleCharacter actor = BattleManager.Instance().characterTurnManager.activeCharacter;
				BattleCharacter target = actor == null || actor.selectedSkill == null ? null
					: BattleManager.Instance().setupTargetIndicators(actor.character, actor.selectedSkill).OrderBy(c => c.isHeroTeam).FirstOrDefault();
				world.Do(target != null && actor.isHeroTeam ? "click " + GameHost.PathOf(target.transform) : "wait 1");
			}
		}
		Assert.NotEqual("Battle", GameHost.ActiveScene);
	}

	// From the first start to the name entry: the slides, the heroes the summoner gives, the intro battle.
	static void ToTheName(GameWorld world) {
		world.Do("click");
		world.Do("click");
		Read(world);
		world.Do("press VillageManager/Button_Summoner");
		Fight(world);
		world.Do("wait 10");
	}

	[Fact]
	public void ANewPlayerIsWalkedThroughTheIntroToTheVillage() {
		using (var world = new GameWorld(intro: true)) {
			string shown = world.Do("click");
			Assert.Contains("labelPrefab(Clone)/m_Text: TXT_TUTORIAL_Intro02Label", shown);
			world.Do("click");
			Assert.Contains("m_StoryPopup/m_MessageText: TXT_TUTORIAL_Welcome", world.Do("show"));
			Assert.Contains("[button] VillageManager/Butt_World (not interactable)", Read(world));
			world.Do("press VillageManager/Button_Summoner");
			Assert.Equal("Battle", GameHost.ActiveScene);
			Assert.Equal(new[] { 183, 155 }, BattleInitData.heroes.Select(h => h.classID).ToArray());
			Fight(world);
			world.Do("wait 10");

			world.Do("type " + Name + "txtInputName Natalie");
			shown = world.Do("press " + Name + "buttSave");
			Assert.Contains("m_MessageText: TXT_TUTORIAL_BuyAKey", shown);
			Assert.Equal("Natalie", Stored.username);
			Read(world);
			shown = world.Do("press VillageManager/Butt_Shop");
			Assert.Contains("arrowGeneralText: TXT_TUTORIAL_BuySilverKey", shown);
			world.Do("tap VillageManager/m_MenuParent/Menu_Shop(Clone)/purchasesList/m_Content/listItem_Shop(Clone)[1]/listItem_Shop.Button_buy");
			world.Do("tap menu_ShopBuyConfirm.ButtonOk");
			world.Do("press Menu_RewardSequence(Clone)/backgroundButton");
			world.Do("tap menu_Shop.CloseMenu");
			world.Do("press VillageManager/Button_Summoner");
			world.Do("tap menu_HeroSummoner.KeyDropped");
			world.Do("wait 5");
			shown = world.Do("tap subMenu_SummonResult.CloseMenu");
			Assert.Contains("m_MessageText: TXT_TUTORIAL_ToTheMap", shown);
			Assert.False(Stored.items.ContainsKey(204));

			Read(world);
			world.Do("press VillageManager/Butt_World");
			Fight(world);
			world.Do("wait 10");
			Assert.Contains("m_MessageText: TXT_STORY_IntroDone", world.Do("show"));
			Assert.Contains("[button] VillageManager/Butt_World\n", Read(world));
			Assert.True(Stored.keys.ContainsKey(IntroTutorialManager.KEY_TUTORIAL_END_1));
			Assert.False(IntroTutorialManager.isTutorial);
		}
	}
}
