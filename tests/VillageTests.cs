using System.Linq;
using DarkTonic.MasterAudio;
using Host;
using Xunit;

public class VillageTests {
	[Fact]
	public void HubShowsThePlayerAndPlaysVillageMusic() {
		using (var world = new GameWorld()) {
			Assert.Equal("Village", GameHost.ActiveScene);
			string shown = world.Do("show");
			Assert.Contains("txtUsername: " + BlitzHelper.currentUser.GetUsername(), shown);
			Assert.Contains("txtLevel: 1", shown);
			Assert.Contains("txtCrowns: 50", shown);
			Assert.Contains("txtCoins: 1 000", shown);
			Assert.Contains(MasterAudio.Recorded, line => line.Contains("ms_village"));
		}
	}

	[Fact]
	public void ReturningPlayersVillageShowsThePackPreviewThenAnswersItsButtons() {
		using (var world = new GameWorld()) {
			world.Boot();
			Assert.Contains("Menu_ShopPackPreview(Clone)/m_TxtItemName: NEW BUYER PACK A", world.Do("show"));
			Assert.Contains("menus: (none)", world.Do("tap menu_ShopPackPreview.CloseMenu"));
			Assert.Contains("(menu_Map)", world.Do("tap VillageManager.ButtonMap"));
		}
	}

	[Fact]
	public void VillageButtonsOpenTheirMenusAndBackClosesThem() {
		using (var world = new GameWorld()) {
			string shown = world.Do("tap VillageManager.ButtonChangeAccountName");
			Assert.Contains("Menu_AccountName(Clone) (menu_AccountName)", shown);
			Assert.Contains("Menu_AccountName(Clone)/txtInputName/m_TextComponent: " + BlitzHelper.currentUser.GetUsername(), shown);
			Assert.Contains("menus: (none)", world.Do("tap VillageManager.ButtonContextualBack"));
			foreach (var button in new[] { ("ButtonOptions", "Menu_Options(Clone)"), ("ButtonMap", "(menu_Map)"), ("ButtonShop", "(menu_Shop)"), ("ButtonQuests", "(menu_SideQuests)") }) {
				Assert.Contains(button.Item2, world.Do("tap VillageManager." + button.Item1));
				Assert.Contains("menus: (none)", world.Do("tap VillageManager.ButtonContextualBack"));
			}
		}
	}
}

public class AccountNameTests {
	const string Field = "VillageManager/m_MenuParent/Menu_AccountName(Clone)/txtInputName", Save = "VillageManager/m_MenuParent/Menu_AccountName(Clone)/buttSave";

	static bool SaveAllowedFor(GameWorld world, string name) {
		return !world.Do("type " + Field + " " + name).Contains("[button] " + Save + " (not interactable)");
	}

	[Fact]
	public void TypedNameFollowsTheRulesThenSaveRenamesOnTheServerAndInTheHub() {
		using (var world = new GameWorld()) {
			world.Do("tap VillageManager.ButtonChangeAccountName");
			Assert.False(SaveAllowedFor(world, "Ann"));
			Assert.Contains("press: " + Save + " is not interactable", world.Do("press " + Save));
			Assert.False(SaveAllowedFor(world, "Annabelle Lee X"));
			Assert.False(SaveAllowedFor(world, "Ann#Lee"));
			Assert.False(SaveAllowedFor(world, "Sir Shitalot"));
			Assert.True(SaveAllowedFor(world, "Hero Anna"));
			string shown = world.Do("press " + Save);
			Assert.DoesNotContain("(menu_AccountName)", shown);
			Assert.Contains("txtUsername: Hero Anna", shown);
			Assert.Equal("Hero Anna", GameHost.Server.GetUser(BlitzHelper.currentUser.ID).username);
		}
	}
}
