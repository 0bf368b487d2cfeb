using System.Linq;
using Host;
using Xunit;

public class SideQuestTests {
	const string Menu = "VillageManager/m_MenuParent/menu_SideQuests(Clone)/";
	const string Frame = Menu + "progressGO/QuestFrameSpawn/questFramePrefab(Clone)/";
	const string Team = Menu + "teamSelectGO/";

	static string Hero(int panel) { return Team + "m_ScrollRect/m_Content/m_UnitPanelPrefab(Clone)" + (panel == 0 ? "" : "[" + panel + "]") + "/m_Button"; }

	// The player reaches the side quests' level (3), starts again and closes the level-up popup.
	public static void Reach(GameWorld world) {
		world.Restart(u => GameWorld.Reach(u, 3));
		world.Do("press VillageManager/m_PopupParent/Menu_UserLevelPopup(Clone)/ButtonClose");
	}

	// Opens side quests, the list for the first slot and picks the quest of that name: its team select shows.
	static string Pick(GameWorld world, string quest) {
		Reach(world);
		world.Do("press VillageManager/m_ButtonQuests");
		return Choose(world, world.Do("press " + Frame + "empty/pickQuestButton"), quest);
	}

	// Presses the item of the quest of that name in the list that shown lists.
	static string Choose(GameWorld world, string shown, string quest) {
		string item = shown.Split('\n').First(l => l.EndsWith("/questName: " + quest)).Split(new[] { "/questName" }, System.StringSplitOptions.None)[0];
		return world.Do("press " + item + "/button");
	}

	[Fact]
	public void QuestSentWithATeamEndsAfterItsDurationAndItsChestGivesTheReward() {
		using (var world = new GameWorld()) {
			Assert.Contains(Team + "m_QuestTitleText: The Lost Caravan", Pick(world, "The Lost Caravan"));
			string shown = world.Do("press " + Team + "ButtonAutoTeam");
			Assert.Contains(Team + "m_PowerText: 932", shown);
			Assert.Contains(Team + "m_SuccessRateText: 100%", shown);
			shown = world.Do("press " + Team + "m_StartGameButton");
			Assert.Contains(Frame + "inProgress/questTitleText: The Lost Caravan", shown);
			Assert.Contains("listItem_PvpMainHorizontalReward(Clone)[1]/quantityText: x20", world.Do("press " + Frame + "inProgress/rewardChestButton"));
			Assert.Contains("[button] " + Frame + "ready/openChestButton", world.Do("wait 900"));
			shown = world.Do("press " + Frame + "ready/openChestButton");
			Assert.Contains("Menu_RewardSequence(Clone)/titleText: SILVER VAULT KEY", shown);
			Assert.Equal(1, GameWorld.Stored.items[204]);
			Assert.Equal(300 + 20L, GameWorld.Stored.exp);
			Assert.Contains("Menu_RewardSequence(Clone)/titleText: XP", world.Do("press Menu_RewardSequence(Clone)/backgroundButton"));
			// Each card waits for its own tap: the XP card's tap leads to the summary, not past it.
			Assert.Contains("[button] Menu_RewardSequence(Clone)/backgroundButton", world.Do("press Menu_RewardSequence(Clone)/backgroundButton"));
			shown = world.Do("press Menu_RewardSequence(Clone)/backgroundButton");
			Assert.Contains("[button] " + Frame + "empty/pickQuestButton", shown);
			Assert.Empty(GameWorld.Stored.sideQuests);
			Assert.Equal(300 + 20L, BlitzHelper.currentUser.exp);
		}
	}

	[Fact]
	public void SpeedUpChargesCrownsByTheTimeLeftAndEndsTheQuestAtOnce() {
		using (var world = new GameWorld()) {
			Pick(world, "The Lost Caravan");
			world.Do("press " + Team + "ButtonAutoTeam");
			Assert.Contains(Frame + "inProgress/speedUpCostText: 9", world.Do("press " + Team + "m_StartGameButton"));
			string shown = world.Do("press " + Frame + "inProgress/speedUpButton");
			Assert.Contains("txtCrowns: 41", shown);
			Assert.Contains("[button] " + Frame + "ready/openChestButton", shown);
			Assert.Equal(41L, GameWorld.Stored.currency[CurrencyManager.HARD_CURRENCY_TYPE]);
			Assert.DoesNotContain("completeSideQuest", GameHost.Server.Commands);
		}
	}

	[Fact]
	public void TeamMustMeetTheRequirementAndATooWeakOneFailsAndItsFrameClears() {
		using (var world = new GameWorld()) {
			// The free summon was just taken: the restart at level 3 gives no daily summon key.
			GameWorld.Stored.resetTimers[GameServer.Server.FREE_SUMMON] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			Pick(world, "Shadows in the Fen");
			// The first slot asks for a Dark hero: the Cleric goes to the free second slot instead.
			string shown = world.Do("press " + Hero(2));
			Assert.Contains(Team + "m_PlayerUnits[1]/m_HeroPowerPanel", shown);
			Assert.DoesNotContain(Team + "m_PlayerUnits/m_HeroPowerPanel", shown);
			// Back in the list, the quest picked again starts empty: the Rogue alone has 62%.
			Choose(world, world.Do("press " + Menu + "backButton"), "Shadows in the Fen");
			shown = world.Do("press " + Hero(0));
			Assert.Contains(Team + "m_SuccessRateText: 62%", shown);
			Assert.Contains("[button] " + Team + "m_StartGameButton", shown);
			Assert.Contains("[button] " + Hero(1), shown);
			world.Do("press " + Team + "m_StartGameButton");
			Assert.Contains("[button] " + Frame + "failed/failedButton", world.Do("press " + Frame + "inProgress/speedUpButton"));
			shown = world.Do("press " + Frame + "failed/failedButton");
			Assert.Contains(Menu + "questListGO/QuestListItemSpawn/QuestListItemPrefab(Clone)/questName", shown);
			Assert.Empty(GameWorld.Stored.sideQuests);
			Assert.Empty(GameWorld.Stored.items);
			Assert.Equal(300L, GameWorld.Stored.exp);
		}
	}

	[Fact]
	public void RefreshGivesANewListThenWaitsForItsInterval() {
		using (var world = new GameWorld()) {
			Reach(world);
			world.Do("press VillageManager/m_ButtonQuests");
			world.Do("press " + Frame + "empty/pickQuestButton");
			int[] before = GameWorld.Stored.sideQuestsToPickFrom.Select(q => q.ID).ToArray();
			world.Do("press " + Menu + "questListGO/refreshQuestButton");
			string shown = world.Do("press PopupCanvas(Clone)/m_GenericPopup/m_YesButtonParent/m_YesButton");
			Assert.Contains("questName: The Mage's Errand", shown);
			Assert.DoesNotContain("questName: Knight's Vigil", shown);
			Assert.Contains(Menu + "refreshTimeGO/refreshTimeText: 59TXT_SCRIPTS_Time_Minute", shown);
			Assert.Empty(GameWorld.Stored.sideQuestsToPickFrom.Select(q => q.ID).Intersect(before));
			Assert.Contains("is not interactable", world.Do("press " + Menu + "questListGO/refreshQuestButton"));
		}
	}

	[Fact]
	public void TheHeroChosenIsTheOneSentWhenTwoShareAClass() {
		using (var world = new GameWorld()) {
			// A second Cleric, stored by Pick's restart.
			GameServer.User user = GameWorld.Stored;
			user.units[4] = new GameServer.Unit { unitID = 4, classID = 86 };
			Pick(world, "The Lost Caravan");
			// Strongest first: the Rogue, the Mage, then the two Clerics (the later one first).
			world.Do("press " + Hero(2));
			world.Do("press " + Team + "m_StartGameButton");
			Assert.Equal(new[] { 4 }, GameWorld.Stored.sideQuests.Single().units);
		}
	}
}
