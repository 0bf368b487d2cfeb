/*
 * Plays the arena against other users written straight into the server's store as JSON files.
 * OpenArena sets up the signed-in user with the placement keys, trophies and coins, copies it into
 * each named rival and writes all of them with Store. Enter then boots the game so the client
 * loads the written users and opens the arena. Fight picks heroes and starts the battle. User
 * always reads afresh from GameHost.Server, so each assert sees what the server holds after the
 * step before it.
 */
using System.IO;
using System.Linq;
using Host;
using Newtonsoft.Json;
using Xunit;

// The arena as a player past the placement matches drives it, against other stored players.
public class PvpTests {
	/// <summary>
	/// Path prefixes of the arena menu and of its team select.
	/// </summary>
	const string Arena = "VillageManager/m_MenuParent/Menu_Pvp(Clone)/", Team = "VillageManager/m_MenuParent/menu_PvpVersusMenu(Clone)/teamSelect/";
	const string Result = "rewardSequencePVP/";
	// The new player's heroes: units 1 Cleric, 2 Mage, 3 Rogue; the roster lists them strongest first.
	const int ROGUE = 0, MAGE = 1, CLERIC = 2;

	/// <summary>
	/// Id 0 stands for the signed-in player; any other id reads that stored user.
	/// </summary>
	static GameServer.User User(int id = 0) { return GameHost.Server.GetUser(id == 0 ? BlitzHelper.currentUser.ID : id); }

	/// <summary>
	/// Panel 0 has no index suffix; panel n adds [n].
	/// </summary>
	static string Hero(int panel) { return Team + "m_ScrollRect/m_Content/m_UnitPanelPrefab(Clone)" + (panel == 0 ? "" : "[" + panel + "]") + "/m_Button"; }

	// The game starts again; the player closes the pack preview and any level-up popup and opens the arena.
	static string Enter(GameWorld world) {
		// Booting first makes the client load whatever Store has just written.
		world.Boot();
		world.Do("press VillageManager/m_PopupParent/Menu_ShopPackPreview(Clone)/CloseMenu");
		world.Do("press VillageManager/m_PopupParent/Menu_UserLevelPopup(Clone)/ButtonClose");
		return world.Do("press VillageManager/m_ButtonArena");
	}

	// The player has played the placement matches and holds these trophies; each other player (users
	// 2, 3...) has the new player's heroes, its trophies and these of its units as defenders. Then the
	// game starts again and the player opens the arena.
	static string OpenArena(GameWorld world, int trophies, int coins, params (string name, int trophies, int[] defenders)[] others) {
		GameServer.User user = User();
		GameWorld.Reach(user, 5);
		// Every placement key is set to 1, so the arena opens past the placement matches.
		foreach (int key in DB.PvpDB.s_PlacementMatchkeys) user.keys[key] = 1;
		user.numTrophies = trophies;
		user.currency[CurrencyManager.SOFT_CURRENCY_TYPE] = coins;
		Store(world, user);
		for (int i = 0; i < others.Length; i++) {
			// A JSON round trip makes a separate copy, so editing a rival never changes the
			// player's own object.
			GameServer.User other = JsonConvert.DeserializeObject<GameServer.User>(JsonConvert.SerializeObject(user));
			other.userID = user.userID + 1 + i;
			other.username = others[i].name;
			other.numTrophies = others[i].trophies;
			other.pvpDefenders = others[i].defenders;
			Store(world, other);
		}
		return Enter(world);
	}

	static void Store(GameWorld world, GameServer.User user) {
		// One file per user ID in the server directory; storing the same ID again replaces that
		// user.
		File.WriteAllText(Path.Combine(world.ServerDir, "user_" + user.userID + ".json"), JsonConvert.SerializeObject(user));
	}

	// Fight, the picked heroes, Start: the battle.
	static void Fight(GameWorld world, params int[] heroes) {
		world.Do("press " + Arena + "fightButton");
		foreach (int hero in heroes) world.Do("press " + Hero(hero));
		world.Do("press " + Team + "m_StartGameButton");
		Assert.Equal("Battle", GameHost.ActiveScene);
	}

	[Fact]
	public void AWonMatchRaisesTrophiesAndDailyWinsAndItsFullChestBarIsCollected() {
		using (var world = new GameWorld()) {
			// The player starts at 0 trophies and 1000 coins; the one rival has 40 trophies and
			// defends with unit 3.
			OpenArena(world, 0, 1000, ("Rival", 40, new[] { 3 }));
			Assert.Contains(Team + "m_OpponentName: Rival", world.Do("press " + Arena + "fightButton"));
			world.Do("press " + Hero(ROGUE));
			world.Do("press " + Hero(MAGE));
			Assert.Contains("[character] BattleUIManager/bm/Enemy_0_58 hp 1000/1000", world.Do("press " + Team + "m_StartGameButton"));
			// Pressing Rogue then Mage stores units 3 and 2, in that order, as the player's own
			// defenders.
			Assert.Equal(new[] { 3, 2 }, User().pvpDefenders);
			string shown = "";
			// Clicks the enemy up to 40 times, stopping once the result screen shows a trophy
			// change.
			for (int i = 0; i < 40 && !shown.Contains(Result + "m_PlayerTrophyChangeText"); i++) shown = world.Do("click BattleUIManager/bm/Enemy_0_58");
			Assert.Contains(Result + "m_PlayerTrophyChangeText: +30", shown);
			Assert.Contains(Result + "m_PlayerRankText: 1", shown);
			Assert.Contains(Result + "m_OpponentRankText: 2", shown);
			Assert.Contains(Result + "m_TokenFillMenu/txtProgress: 1/1", shown);
			// The win moves the player from 0 to 30 trophies with one daily win, and the rival
			// from 40 to 20.
			Assert.Equal((30, 1, 20), (User().numTrophies, User().pvpDailyWins, User(2).numTrophies));

			shown = world.Do("press " + Result + "m_OkayButton");
			Assert.Contains(Arena + "trophyCountText: 30", shown);
			Assert.Contains(Arena + "progressBarText: 0/2", shown);
			// Coins already stand at 1100 after the okay; the chest button then opens a reward of
			// x100 and disappears once it closes.
			Assert.Equal(1100, User().currency[CurrencyManager.SOFT_CURRENCY_TYPE]);
			shown = world.Do("press " + Arena + "gauntletChestButton");
			Assert.Contains("Menu_RewardSequence(Clone)/rewardCardItem/zoopText: x100", shown);
			Assert.DoesNotContain("gauntletChestButton", world.Do("press Menu_RewardSequence(Clone)/backgroundButton"));
		}
	}

	[Fact]
	public void ANewPlayersWonMatchAgainstThePlacementTeamCountsAsAPlacementMatch() {
		using (var world = new GameWorld()) {
			GameServer.User user = User();
			// Every starting hero gets 30000 exp, and no placement key is set, so the arena shows
			// placement progress 0/3.
			foreach (GameServer.Unit unit in user.units.Values) unit.exp = 30000;
			GameWorld.Reach(user, 5);
			Store(world, user);
			Assert.Contains(Arena + "placementMatchMenu/progressText: 0/3", Enter(world));
			string shown = world.Do("press " + Arena + "fightButton");
			// Placement matches offer no button to refresh the opponent.
			Assert.DoesNotContain("m_NewEnemyButton", shown);
			world.Do("press " + Hero(0));
			world.Do("press " + Hero(1));
			world.Do("press " + Team + "m_StartGameButton");
			// The placement opponent is the fixed team of classes 58, 183 and 33.
			Assert.Equal(new[] { 58, 183, 33 }, BattleInitData.enemies[0].Select(e => e.classID).ToArray());
			BattleTests.Options(world, "m_AutoBattleToggle");
			// Waits of 15 repeat up to 20 times until the result screen appears.
			for (int i = 0; i < 20 && !shown.Contains(Result + "m_PlayerTrophyChangeText"); i++) shown = world.Do("wait 15");
			Assert.Contains(Result + "m_PlayerTrophyChangeText: +30", shown);
			Assert.Contains(Arena + "placementMatchMenu/progressText: 1/3", world.Do("press " + Result + "m_OkayButton"));
			// The placement win is stored as key 11.
			Assert.Equal(1, User().keys[11]);
		}
	}

	[Fact]
	public void TheArenaFirstWinTutorialLeadsFromFightToStartAndEndsAfterTheMatch() {
		using (var world = new GameWorld()) {
			GameServer.User user = User();
			foreach (GameServer.Unit unit in user.units.Values) unit.exp = 30000;
			GameWorld.Reach(user, 5);
			// Without key 7212 and with key 11 set, the arena shows the first-win tutorial; the
			// match's end stores 7212, so the next entry shows no arrow.
			user.keys.Remove(7212);
			user.keys[11] = 1;
			Store(world, user);
			Assert.Contains("arrowGeneralText: TXT_TUTORIAL_TapFight", Enter(world));
			world.Do("press " + Arena + "fightButton");
			world.Do("press " + Team + "m_StartGameButton");
			BattleTests.Options(world, "m_AutoBattleToggle");
			BattleTests.WaitFor(world, "m_MessageText: TXT_TUTORIAL_ArenaWinMore");
			TutorialTests.Read(world);
			Assert.Contains("[button] VillageManager/Butt_World\n", world.Do("press " + Result + "m_OkayButton"));
			Assert.True(User().keys.ContainsKey(7212));
			Assert.DoesNotContain("arrowGeneralText", Enter(world));
		}
	}

	[Fact]
	public void AFledMatchIsALossThatLowersTrophiesAndIsLoggedWithItsStats() {
		using (var world = new GameWorld()) {
			// The player at 100 trophies flees against a rival at 120; the loss gives 80 and the
			// rival 150.
			OpenArena(world, 100, 1000, ("Rival", 120, new[] { 1, 2 }));
			Fight(world, CLERIC);
			BattleTests.Options(world, "ButtonFlee");
			Assert.Contains(Result + "m_PlayerTrophyChangeText: -20", world.Do("show"));
			Assert.Equal((80, 0, 150), (User().numTrophies, User().pvpDailyWins, User(2).numTrophies));

			Assert.Contains(Arena + "trophyCountText: 80", world.Do("press " + Result + "m_OkayButton"));
			const string Log = "VillageManager/m_MenuParent/Menu_PvpBattleLogs(Clone)/scrollBox/m_Content/listItem_PvpBattleLog(Clone)/";
			string shown = world.Do("press " + Arena + "battleLogsButton");
			Assert.Contains(Log + "usernameText: Rival", shown);
			Assert.Contains(Log + "resultText: DEFEAT", shown);
			Assert.Contains(Log + "trophyChangeText: -20", shown);
			shown = world.Do("press " + Log + "statsButton");
			Assert.Contains("Menu_PvpBattleStats(Clone)/player/powerText: 854", shown);
			Assert.Contains("Menu_PvpBattleStats(Clone)/opponent/trophyChangeText: +30", shown);
			// The rival gets exactly one log entry of its own.
			Assert.Equal(1, User(2).pvpLogs.Single().status);
		}
	}

	[Fact]
	public void TheLeaderboardRanksTheStoredPlayersOfTheLeagueByTrophies() {
		using (var world = new GameWorld()) {
			// Only players of the player's league are ranked: Champion at 900 is left out, and the
			// rest sort Rival 250, Player1 100, Novice 20, putting the player second.
			OpenArena(world, 100, 1000, ("Rival", 250, new int[0]), ("Champion", 900, new int[0]), ("Novice", 20, new int[0]));
			const string Row = "VillageManager/m_MenuParent/Menu_PvpLeaderboard(Clone)/scrollBox/m_Content/listItem_PvpLeaderboardEnd(Clone)";
			string shown = world.Do("press " + Arena + "leaderboardButton");
			Assert.Contains(Row + "/usernameText: Rival", shown);
			Assert.Contains(Row + "[1]/rankText: 2", shown);
			Assert.Contains(Row + "[1]/usernameText: Player1", shown);
			Assert.Contains(Row + "[2]/usernameText: Novice", shown);
			Assert.DoesNotContain("Champion", shown);
			Assert.Contains(Arena + "rankNumberText: 2", shown);
		}
	}

	[Fact]
	public void TheTeamSelectLeavesOutHeroesAwayOnQuestsAndARefreshCostsCoinsUnlessTheyAreShort() {
		using (var world = new GameWorld()) {
			// The side quest ends at int.MaxValue, so unit 3 stays away for the whole test and
			// pressing the first panel adds no power.
			User().sideQuests.Add(new GameServer.UserSideQuest { ID = 1, sideQuestID = 1, endTS = int.MaxValue, complete = 0, slot = 0, units = new[] { 3 } });
			OpenArena(world, 100, 415, ("Rival", 120, new[] { 1 }), ("Other", 60, new[] { 2 }));
			world.Do("press " + Arena + "fightButton");
			string shown = world.Do("press " + Hero(ROGUE));
			Assert.Contains(Team + "m_PlayerPowerTotal: 0", shown);
			Assert.Contains(Team + "m_OpponentName: Rival", shown);
			// Coins 415 cover the first refresh at 410, leaving 5; the next costs 451, so it opens
			// the out-of-resources shop popup instead. Only one pvpRefreshOpponents reaches the
			// server, and coins stay 5.
			Assert.Contains(Team + "m_NewEnemyButtonFrame/m_NewEnemyCost: 410", shown);

			shown = world.Do("press " + Team + "m_NewEnemyButtonFrame/m_NewEnemyButton");
			Assert.Contains(Team + "m_OpponentName: Other", shown);
			Assert.Contains(Team + "m_NewEnemyButtonFrame/m_NewEnemyCost: 451", shown);
			Assert.Equal(5, User().currency[CurrencyManager.SOFT_CURRENCY_TYPE]);
			shown = world.Do("press " + Team + "m_NewEnemyButtonFrame/m_NewEnemyButton");
			Assert.Contains("(menu_ShopOOR)", shown);
			Assert.Equal(1, GameHost.Server.Commands.Count(c => c == "pvpRefreshOpponents"));
			Assert.Equal(5, User().currency[CurrencyManager.SOFT_CURRENCY_TYPE]);
		}
	}

	[Fact]
	public void AnEndedTournamentShowsItsStandingsGrantsTheRankRewardsAndIsShownOnce() {
		using (var world = new GameWorld()) {
			OpenArena(world, 100, 1000, ("Rival", 50, new int[0]));
			GameServer.User user = User();
			// Storing a pvpBrawl end of 1000 makes the next Enter show the tournament's end
			// screen.
			user.pvpBrawl["end"] = 1000;
			Store(world, user);
			string shown = Enter(world);
			Assert.Contains(Arena + "subMenuTournamentEnd/rankNumberText: 1", shown);
			Assert.Contains(Arena + "subMenuTournamentEnd/scrollBox/m_Content/listItem_PvpLeaderboardEnd(Clone)[1]/usernameText: Rival", shown);
			// The rank rewards are already stored when the end screen shows: hard currency 80 and
			// one item 202.
			Assert.Equal((80L, 1), (User().currency[CurrencyManager.HARD_CURRENCY_TYPE], User().items[202]));

			shown = world.Do("press " + Arena + "subMenuTournamentEnd/collectRewardsButton");
			Assert.Contains("Menu_RewardSequence(Clone)/rewardCardItem/zoopText: x10", shown);
			// Presses through up to five reward cards while the reward screen remains.
			for (int i = 0; i < 5 && shown.Contains("(RewardSequenceScreen)"); i++) shown = world.Do("press Menu_RewardSequence(Clone)/backgroundButton");
			Assert.DoesNotContain("subMenuTournamentEnd", shown);
			Assert.DoesNotContain("subMenuTournamentEnd", Enter(world));
			// Collecting leaves hard currency at 80, so the rewards are not paid twice.
			Assert.Equal(80L, User().currency[CurrencyManager.HARD_CURRENCY_TYPE]);
		}
	}
}
