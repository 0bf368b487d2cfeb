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
	static bool SaveAllowedFor(GameWorld world, string name) {
		GameHost.Find<menu_AccountName>().txtInputName.text = name;
		world.Do("tap menu_AccountName.InputChanged");
		return GameHost.Find<menu_AccountName>().buttSave.interactable;
	}

	[Fact]
	public void NameRulesThenSaveRenamesOnTheServerAndInTheHub() {
		using (var world = new GameWorld()) {
			world.Do("tap VillageManager.ButtonChangeAccountName");
			Assert.False(SaveAllowedFor(world, "Ann"));
			Assert.False(SaveAllowedFor(world, "Annabelle Lee X"));
			Assert.False(SaveAllowedFor(world, "Ann#Lee"));
			Assert.False(SaveAllowedFor(world, "Sir Shitalot"));
			Assert.True(SaveAllowedFor(world, "Hero Anna"));
			string shown = world.Do("tap menu_AccountName.ButtonSave");
			Assert.Contains("menus: (none)", shown);
			Assert.Contains("txtUsername: Hero Anna", shown);
			Assert.Equal("Hero Anna", GameHost.Server.GetUser(BlitzHelper.currentUser.ID).username);
		}
	}
}
