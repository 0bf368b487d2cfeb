/*
 * Drives the development scenes through GameWorld's text commands. Each test checks what GameHost
 * reports: the active scene, the scenes loaded so far and the server's commands. It also checks
 * the battle set-up left in the static BattleInitData, or the messages Unity's log event receives.
 * Every test opens a world on its own starting scene and disposes it when done.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class DevSceneTests {
	[Fact]
	public void LauncherTestBattleOpensTheSettingsSceneOnceAndItsStartReachesTheVillage() {
		using (var world = new GameWorld("DevStart")) {
			world.Do("press DevStartManager/testBattlePressed");
			Assert.Equal("CustomSettings", GameHost.ActiveScene);
			world.Do("press SettingsSceneManager/startGame");
			Assert.Equal("Village", GameHost.ActiveScene);
			// Counting loads, not just checking presence, catches a second load of the settings
			// scene on the way to the village.
			Assert.Equal(1, GameHost.ScenesLoaded.Count(s => s == "CustomSettings"));
		}
	}

	[Fact]
	public void BattleTesterEditsAHeroAndFightsATestBattleWithoutAUserThenReturns() {
		using (var world = new GameWorld("BattleTester")) {
			const string Info = "BattleTesterSceneManager/battleTester/heroInfo/";
			string shown = world.Do("press BattleTesterSceneManager/battleTester/heroSlots[1]");
			Assert.Contains(Info + "title: Archer", shown);
			// The hp line is captured before the level edit so the next assert can show the level
			// change altered the displayed hp.
			string hp = shown.Split('\n').Single(l => l.StartsWith(Info + "hp/value: "));
			Assert.DoesNotContain(hp, world.Do("type " + Info + "level/input 30"));
			Assert.Contains("heroSlots[1]/powerText: 5000", world.Do("type " + Info + "powerOverride/input 5000"));

			world.Do("press BattleTesterSceneManager/battleTester/ButtonFight");
			Assert.Equal("Battle", GameHost.ActiveScene);
			Assert.True(BattleInitData.isBattleTest);
			// Only the edited second slot is at level 30; the other three heroes keep level 1.
			Assert.Equal(new[] { 1, 30, 1, 1 }, BattleInitData.heroes.Select(h => h.level));
			Assert.Equal(DB.BattleDB.GetBattleEnemies(101).Count, BattleInitData.enemies.Count);
			// No user is signed in for this battle, and the empty command list at the end confirms
			// nothing reached the server.
			Assert.Null(BlitzHelper.currentUser);

			// Auto battle fights it to its end, which returns to the tester.
			BattleTests.Options(world, "m_AutoBattleToggle");
			// At most 20 waits of 30 are tried, stopping once the tester scene is back, so a
			// battle that never ends fails the next assert instead of hanging.
			for (int i = 0; i < 20 && GameHost.ActiveScene != "BattleTester"; i++) world.Do("wait 30");
			Assert.Equal("BattleTester", GameHost.ActiveScene);
			Assert.Contains("PostBattleClear", GameHost.ScenesLoaded);
			Assert.Empty(GameHost.Server.Commands);
		}
	}

	[Fact]
	public void SpeedSimPrintsTheTurnOrderOfTheScenesPeople() {
		using (var world = new GameWorld("SpeedSim")) {
			var logs = new List<string>();
			Application.LogCallback log = (text, trace, type) => logs.Add(text);
			Application.logMessageReceived += log;
			// The handler is removed in finally so a throwing press cannot leave it attached to
			// Unity's static log event for later tests.
			try { world.Do("press SpeedSim/RunSim"); } finally { Application.logMessageReceived -= log; }
			// Single demands exactly one RESULT line among all logged messages.
			string result = logs.Single(l => l.StartsWith("RESULT"));
			Assert.Contains("ROUND 1: Rogue Mage Knight Archer", result);
			Assert.Contains("ROUND 3: Rogue Mage Knight Archer", result);
			Assert.Contains("Mage average wait 4 turns taken 3", logs);
		}
	}
}
