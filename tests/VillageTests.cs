/*
 * Tests the village hub for a default GameWorld: its header values and music, the pack preview
 * shown after Boot, and that each hub button opens its menu and the contextual back button closes
 * it.
 */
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
			// The coin count is shown with a space as the thousands separator.
			Assert.Contains("txtCoins: 1 000", shown);
			// Passes if any recorded audio line mentions the village track.
			Assert.Contains(MasterAudio.Recorded, line => line.Contains("ms_village"));
		}
	}

	[Fact]
	public void ReturningPlayersVillageShowsThePackPreviewThenAnswersItsButtons() {
		using (var world = new GameWorld()) {
			// A second Boot counts as a returning player, which brings up the pack preview.
			world.Boot();
			Assert.Contains("Menu_ShopPackPreview(Clone)/m_TxtItemName: NEW BUYER PACK A", world.Do("show"));
			Assert.Contains("menus: (none)", world.Do("press VillageManager/m_PopupParent/Menu_ShopPackPreview(Clone)/CloseMenu"));
			Assert.Contains("(menu_Map)", world.Do("press VillageManager/Butt_World"));
		}
	}

	[Fact]
	public void VillageButtonsOpenTheirMenusAndBackClosesThem() {
		using (var world = new GameWorld()) {
			// SideQuestTests.Reach is called first so the quests button can be opened in the loop
			// below.
			SideQuestTests.Reach(world);
			string shown = world.Do("press VillageManager/ButtonChangeAccountName");
			Assert.Contains("Menu_AccountName(Clone) (menu_AccountName)", shown);
			Assert.Contains("Menu_AccountName(Clone)/txtInputName/m_TextComponent: " + BlitzHelper.currentUser.GetUsername(), shown);
			Assert.Contains("menus: (none)", world.Do("press VillageManager/ButtonContextualBack"));
			// Each pair is a press command and text its menu must show; after each press, back
			// must leave no menu open.
			foreach (var button in new[] { ("press VillageManager/ButtonOptions", "Menu_Options(Clone)"), ("press VillageManager/Butt_World", "(menu_Map)"), ("press VillageManager/Butt_Shop", "(menu_Shop)"), ("press VillageManager/m_ButtonQuests", "(menu_SideQuests)") }) {
				Assert.Contains(button.Item2, world.Do(button.Item1));
				Assert.Contains("menus: (none)", world.Do("press VillageManager/ButtonContextualBack"));
			}
		}
	}
}
