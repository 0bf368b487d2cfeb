using System;
using System.Linq;
using GooglePlayGames;
using Host;
using UnityEngine;
using Xunit;

public class AccountTests {
	const string Menu = "VillageManager/m_MenuParent/Menu_AccountName(Clone)", Field = Menu + "/txtInputName", Save = Menu + "/buttSave";
	const string Popup = "PopupCanvas(Clone)/m_GenericPopup/", Okay = Popup + "m_OkayButtonParent/m_OkayButton";
	const string Yes = Popup + "m_YesButtonParent/m_YesButton", No = Popup + "m_NoButtonParent/m_NoButton";

	static string Stored(GameWorld world) { return GameHost.Server.GetUser(BlitzHelper.currentUser.ID).username; }

	// A typed name that breaks a rule shows the rule's message and leaves Save refused.
	static void Refused(GameWorld world, string name, string message) {
		string shown = world.Do("type " + Field + " " + name);
		Assert.Contains(Popup + "m_MessageText: " + message, shown);
		Assert.Contains("[button] " + Save + " (not interactable)", shown);
		Assert.Contains("is not interactable", world.Do("press " + Save));
		world.Do("press " + Okay);
	}

	[Fact]
	public void TypedNameFollowsTheRulesThenSaveRenamesAndATakenNameIsRefused() {
		using (var world = new GameWorld()) {
			string before = Stored(world);
			world.Do("press VillageManager/ButtonChangeAccountName");
			Refused(world, "Ann", "TXT_SCRIPTS_AccountName_NameTooShort");
			Refused(world, "Annabelle Lee X", "TXT_SCRIPTS_AccountName_NameTooLong");
			Refused(world, "Ann#Lee", "TXT_SCRIPTS_AccountName_NameHasInvalid");
			Refused(world, "Sir Shitalot", "TXT_SCRIPTS_AccountName_NameContainsProfanity");
			Assert.Equal(before, Stored(world));
			world.Do("type " + Field + " Hero Anna");
			string shown = world.Do("press " + Save);
			Assert.DoesNotContain("(menu_AccountName)", shown);
			Assert.Contains("txtUsername: Hero Anna", shown);
			Assert.Equal("Hero Anna", Stored(world));

			// A second account on another device asks for the same name: the server refuses it.
			PlayerPrefs.DeleteAll();
			world.Boot();
			before = Stored(world);
			world.Do("press VillageManager/ButtonChangeAccountName");
			world.Do("type " + Field + " hero anna");
			shown = world.Do("press " + Save);
			Assert.Contains(Popup + "m_TitleText: TXT_SCRIPTS_AccountName_InvalidName", shown);
			Assert.Contains("txtUsername: " + before, shown);
			Assert.Equal(before, Stored(world));
		}
	}

	[Fact]
	public void ALinkedAccountFoundAtStartIsLoadedOrItsLinkRemoved() {
		using (var world = new GameWorld()) {
			int local = BlitzHelper.currentUser.ID;
			string localPass = PlayerPrefs.GetString("userPass");
			// Another device, signed in to Google Play, starts an account of its own: it gets the link.
			PlayerPrefs.DeleteAll();
			PlayGamesPlatform.TestOnlySignIn("g-7", "Gamer");
			world.Boot();
			int linked = BlitzHelper.currentUser.ID;
			Assert.Equal("g-7", GameHost.Server.GetUser(linked).socialLinks["GP"]);

			// This device's player signs in with that Google account and loads it: the game restarts into it.
			Action startLocal = () => {
				PlayerPrefs.SetInt("userID", local);
				PlayerPrefs.SetString("userPass", localPass);
				world.Boot();
				Assert.Contains(Popup + "m_TitleText: TXT_UI_AccountConflict_AccountFound", world.Do("show"));
				Assert.Null(BlitzHelper.currentUser);
			};
			startLocal();
			Assert.Contains("txtUsername: " + GameHost.Server.GetUser(linked).username, world.Do("press " + Yes));
			Assert.Equal(linked, BlitzHelper.currentUser.ID);
			Assert.Equal(2, GameHost.ScenesLoaded.Count(s => s == "real_start_scene"));

			// Keeping this device's account without replacing the link: the other account keeps it.
			startLocal();
			world.Do("press " + No);
			world.Do("press " + No);
			Assert.Equal(local, BlitzHelper.currentUser.ID);
			Assert.Empty(GameHost.Server.GetUser(local).socialLinks);
			// Replacing it: the other account loses the link, this one takes it.
			startLocal();
			Assert.Contains(Popup + "m_TitleText: TXT_SCRIPTS_AccountConflict_ReplaceAccount", world.Do("press " + No));
			world.Do("press " + Yes);
			Assert.Equal(local, BlitzHelper.currentUser.ID);
			Assert.Empty(GameHost.Server.GetUser(linked).socialLinks);
			Assert.Equal("g-7", GameHost.Server.GetUser(local).socialLinks["GP"]);
		}
	}

	[Fact]
	public void AFatalPopupsOkayRestartsIntoTheSameUser() {
		using (var world = new GameWorld()) {
			int user = BlitzHelper.currentUser.ID;
			var exceptions = new System.Collections.Generic.List<string>();
			Application.LogCallback log = (text, trace, type) => { if (type == LogType.Exception) exceptions.Add(text); };
			// The options menu's prefab comes without its menu: the village shows its fatal popup.
			Entry options = Tables.Prefabs["Menu_Options"];
			Tables.Prefabs["Menu_Options"] = new Entry("Menu_Options", "Canvas");
			try {
				Assert.Contains(Popup + "m_TitleText: Fatal Error", world.Do("press VillageManager/ButtonOptions"));
			} finally {
				Tables.Prefabs["Menu_Options"] = options;
			}
			Application.logMessageReceived += log;
			try {
				string shown = world.Do("press " + Okay);
				Assert.Equal("Village", GameHost.ActiveScene);
				Assert.Contains("txtUsername: " + BlitzHelper.currentUser.GetUsername(), shown);
			} finally {
				Application.logMessageReceived -= log;
			}
			Assert.Equal(user, BlitzHelper.currentUser.ID);
			Assert.Equal(2, GameHost.ScenesLoaded.Count(s => s == "real_start_scene"));
			Assert.Empty(exceptions);
		}
	}
}
