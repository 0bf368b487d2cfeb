/*
 * Exercises the village's goals, daily reward, event, mail, notification and options flows through
 * GameWorld. Each test checks both the menu text and the server's copy in GameWorld.Stored or the
 * client's BlitzHelper.currentUser. Defeated builds the kill lists handed to
 * QuestManager.BattleComplete, and QuestDot reads the goals button's notification dot. Several
 * tests call world.Boot or world.Restart to start the game again over the same stored data, which
 * is how they prove a state survives a new session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class GoalsTests {
	/// <summary>
	/// Path prefix of the rows inside the open goals menu, used to reach a row's claim button.
	/// </summary>
	const string Goals = "VillageManager/m_MenuParent/Menu_DailyQuests(Clone)/m_ListParent/";

	// Goblins of the first road battle, as a won battle hands them to QuestManager.
	static List<Character> Defeated(int count) {
		// One Character per count, all built from class 58; a count of 0 gives an empty list.
		return Enumerable.Range(0, count).Select(i => Character.FromCharacter(GSCharacter.ByClassID(58), 0, 0)).ToList();
	}

	/// <summary>
	/// activeSelf reads the dot object's own flag, so a hidden parent menu does not turn it off
	/// here.
	/// </summary>
	static bool QuestDot() { return GameHost.FindPath("QuestCheckImage/imgNotification").activeSelf; }

	[Fact]
	public void WonBattleMovesTheDailyGoalAndTheAchievementOnTheServerAndInTheGoalsMenu() {
		using (var world = new GameWorld()) {
			// The first road battle, two goblins, won with auto battle; then back to the village.
			BattleTests.StartBattle(world, 0, BattleTests.Mission, BattleTests.ROGUE, BattleTests.MAGE, BattleTests.CLERIC);
			BattleTests.Options(world, "m_AutoBattleToggle");
			BattleTests.WaitFor(world, BattleTests.Continue);
			world.Do("press " + BattleTests.Continue);
			// Progress is kept as a fraction: the two goblins give 0.2 on goal 1, whose menu row
			// shows 2/10, and 0.02 on the achievement; both compare to 3 decimals.
			Assert.Equal(0.2f, GameWorld.Stored.dailyGoals.Single(g => g.questID == 1).progress, 3);
			Assert.Equal(0.02f, GameWorld.Stored.achievements["monster_slayer"], 3);
			string shown = world.Do("press VillageManager/m_ButtonGoals");
			// txtCount is the number of listed daily goals; claiming one later drops it from 3 to
			// 2.
			Assert.Contains("txtCount: 3", shown);
			Assert.Contains("txtName: Monster Hunter", shown);
			Assert.Contains("txtProgress: 2/10", shown);
		}
	}

	[Fact]
	public void FinishedGoalIsRewardedOnceAndClaimedFromTheMenuWhileTheDotFollowsNewAndFinishedGoals() {
		using (var world = new GameWorld()) {
			// A fresh player's goals are unseen, so the dot is on until the menu has been opened
			// once.
			Assert.True(QuestDot());
			world.Do("press VillageManager/m_ButtonGoals");
			Assert.False(QuestDot());
			// Twelve kills already pass goal 1's 10; the second call with two more checks the
			// finished goal is not rewarded again, so item 201 stays at 1.
			QuestManager.Instance.BattleComplete(true, false, Defeated(12));
			// Each wait lets the work BattleComplete starts finish before the next step reads
			// stored state.
			world.Do("wait 1");
			QuestManager.Instance.BattleComplete(true, false, Defeated(2));
			world.Do("wait 1");
			Assert.Equal(1, GameWorld.Stored.items[201]);
			Assert.Equal(1, BlitzHelper.currentUser.items[201]);
			// The rewarded goal is gone from the stored daily goals, yet the menu still lists it
			// at 10/10 until it is claimed.
			Assert.DoesNotContain(GameWorld.Stored.dailyGoals, g => g.questID == 1);
			Assert.True(QuestDot());
			// Closing the menu makes the next press rebuild the list from current data.
			world.Do("press VillageManager/ButtonContextualBack");
			Assert.Contains("listItem_DailyQuest(Clone)/txtProgress: 10/10", world.Do("press VillageManager/m_ButtonGoals"));
			string shown = world.Do("press " + Goals + "listItem_DailyQuest(Clone)/buttClaim");
			Assert.Contains("txtCount: 2", shown);
			Assert.DoesNotContain("Monster Hunter", shown);
			Assert.False(QuestDot());
		}
	}

	[Fact]
	public void GoalsMenuFetchesTheDaysGoalsWhenItsOwnHaveExpired() {
		using (var world = new GameWorld()) {
			// Expiry timestamp 0 lies in the past, so opening the menu must ask the server for new
			// goals.
			foreach (ActiveQuest quest in BlitzHelper.currentUser.activeQuests) quest.expireTs = 0;
			Assert.Contains("txtCount: 3", world.Do("press VillageManager/m_ButtonGoals"));
			Assert.Contains("getDailyQuests", GameHost.Server.Commands);
			// Every fetched goal expires in the future.
			Assert.All(BlitzHelper.currentUser.activeQuests, q => Assert.True(DBTimeHelper.SecondsUntilTimestamp(q.expireTs) > 0));
		}
	}

	[Fact]
	public void DailyRewardOpensOnTheDaysFirstVisitGrantsItsRewardAndStaysShutOnTheNext() {
		using (var world = new GameWorld()) {
			Assert.DoesNotContain("(menu_DailyRewards)", world.Do("show"));
			// Only once the win key of the first easy battle is stored does the next boot open the
			// daily reward.
			ServerManager.Instance.SendMSG_addKey(DB.BattleDB.s_Battles[DB.BattleDB.EASY_BATTLE_ID_CAERNHOLME_1].winKey, true);
			world.Boot();
			string shown = world.Do("show");
			Assert.Contains("Menu_DailyRewards(Clone)/m_ListParent/listItem_DailyRewards(Clone)/txtName: basic vault key", shown);
			// Row [6] is the seventh, so the reward list holds at least seven days, the last one a
			// Knight.
			Assert.Contains("listItem_DailyRewards(Clone)[6]/txtName: Knight", shown);
			// Claiming closes every menu, stores item 201 once and records day 1 as claimed.
			Assert.Contains("menus: (none)", world.Do("press VillageManager/m_MenuParent/Menu_DailyRewards(Clone)/m_ButtonClaim"));
			Assert.Equal(1, GameWorld.Stored.items[201]);
			Assert.Equal(1, GameWorld.Stored.dailyReward.dayClaimed);
			// A second boot with day 1 claimed leaves the menu shut.
			world.Boot();
			Assert.DoesNotContain("(menu_DailyRewards)", world.Do("show"));
		}
	}

	[Fact]
	public void CurrentChallengeEventOpensOnceAndItsBadgeOpensItAgain() {
		using (var world = new GameWorld()) {
			string shown = world.Do("show");
			Assert.Contains("Menu_EventChallenge(Clone)/txtTitle: Trials of the Moon", shown);
			Assert.Contains("m_TrackingBadgeParent/listItem_TrackerBadge(Clone)/m_BarText: Ends in ", shown);
			// After a boot the event menu does not open by itself; pressing the tracker badge is
			// the way back to it.
			world.Boot();
			Assert.DoesNotContain("(menu_EventChallenge)", world.Do("show"));
			Assert.Contains("txtTitle: Trials of the Moon", world.Do("press VillageManager/m_TrackingBadgeList/m_TrackingBadgeParent/listItem_TrackerBadge(Clone)/ButtonPressed"));
		}
	}

	// The player's account is stamped with the server's clock, however long the start takes on the wall clock.
	[Fact]
	public void ANewPlayersFirstVillageShowsTheEventHoweverSlowTheStart() {
		using (var world = new GameWorld("UIAnimatorTest")) {
			System.Threading.Thread.Sleep(7000);
			Assert.Contains("listItem_TrackerBadge(Clone)/m_BarText: Ends in ", world.Do("scene real_start_scene"));
		}
	}

	[Fact]
	public void StoredMailIsListed() {
		using (var world = new GameWorld()) {
			// The mail is written straight into stored data, and reloading the Village scene makes
			// the client read it; the pack preview that opens on entry is closed first.
			GameWorld.Stored.mail.Add(JObject.FromObject(new { ID = 1, title = "Welcome", message = "Thanks for playing!" }));
			world.Do("scene Village");
			world.Do("press VillageManager/m_PopupParent/Menu_ShopPackPreview(Clone)/CloseMenu");
			string shown = world.Do("press VillageManager/ButtonMail");
			Assert.Contains("Menu_Mail(Clone)/txtCount: 1", shown);
			Assert.Contains("Menu_Mail(Clone)/m_ListParent/txtMailTemplate(Clone): Welcome: Thanks for playing!", shown);
		}
	}

	[Fact]
	public void LeavingTheGameQueuesTheLocalNotifications() {
		using (var world = new GameWorld()) {
			Assert.Null(world.Do("quit"));
			// the no-login reminders, the first after 3 days
			Assert.Equal(7, LocalNotification.Recorded.Count(l => l.Contains("LocalNotifications_NoLogin")));
			Assert.Contains(LocalNotification.Recorded, l => l.StartsWith("SendNotification") && l.Contains(" 259200000 "));
			// Leaving also writes the droidNotifyPref player preference.
			Assert.True(PlayerPrefs.HasKey("droidNotifyPref"));
		}
	}

	[Fact]
	public void RichPushScheduledOutsideTheQuietHoursIsStoredAndCancelledAtTheNextLogin() {
		using (var world = new GameWorld()) {
			// lands at noon the day after tomorrow with the row's day of delay
			int period = (int)(DateTime.Today.AddDays(2).AddHours(12) - DateTime.Now).TotalSeconds - 86400;
			Singleton<PushNotificationManager>.Instance.ScheduleNotification(RichIOSNotificationType.Inactive01, 0, period);
			world.Do("wait 1");
			Assert.Equal("Your heroes are waiting for you!", (string)GameWorld.Stored.richNotifications.Values.Single()["text"]);
			// The next boot counts as the login that clears every stored rich notification.
			world.Boot();
			Assert.Empty(GameWorld.Stored.richNotifications);
		}
	}

	[Fact]
	public void OptionsVolumeIsSavedAndHeardBySoundStandIn() {
		using (var world = new GameWorld()) {
			world.Do("press VillageManager/ButtonOptions");
			world.Do("press VillageManager/m_MenuParent/Menu_Options(Clone)/SetSFXEnabled");
			float volume;
			Assert.True(MasterAudio.GroupBuses[0].mixerChannel.audioMixer.GetFloat("SfxVolume", out volume));
			// Turning SFX off sets the mixer's SfxVolume to VOLUMES[0].
			Assert.Equal(AudioManager.VOLUMES[0], volume);
			world.Do("press VillageManager/m_MenuParent/Menu_Options(Clone)/CloseMenu");
			Assert.Contains("Menu_Options(Clone)/SetSFXEnabled off", world.Do("press VillageManager/ButtonOptions"));
			// Restart with an empty edit starts again over the saved settings: SFX must come back
			// at VOLUMES[0] while music stays at VOLUMES[1].
			world.Restart(u => { });
			MasterAudio.GroupBuses[0].mixerChannel.audioMixer.GetFloat("SfxVolume", out volume);
			Assert.Equal(AudioManager.VOLUMES[0], volume);
			MasterAudio.GroupBuses[0].mixerChannel.audioMixer.GetFloat("MusicVolume", out volume);
			Assert.Equal(AudioManager.VOLUMES[1], volume);
			// The reopened options show the saved setting, so one press turns the sound back on.
			Assert.Contains("Menu_Options(Clone)/SetSFXEnabled off", world.Do("press VillageManager/ButtonOptions"));
			world.Do("press VillageManager/m_MenuParent/Menu_Options(Clone)/SetSFXEnabled");
			MasterAudio.GroupBuses[0].mixerChannel.audioMixer.GetFloat("SfxVolume", out volume);
			Assert.Equal(AudioManager.VOLUMES[1], volume);
		}
	}
}
