using System;
using System.IO;
using System.Linq;
using Host;
using Newtonsoft.Json;
using Xunit;

public class HeroTests {
	const string Result = "VillageManager/m_MenuParent/Menu_HeroSummoner(Clone)/m_SummonResult/";
	const string Grid = "VillageManager/m_MenuParent/Menu_HeroGrid(Clone)/m_GridParent/";
	const string Page = "VillageManager/m_MenuParent/Menu_HeroCollection(Clone)/";
	const string Summoner = "VillageManager/m_MenuParent/Menu_HeroSummoner(Clone)/";
	const int BasicKey = 201, GoldenKey = 202;
	/// <summary>
	/// Class IDs each key's group can yield; tests check a summoned class against these sets rather
	/// than a single class, since the pick within a group is not fixed.
	/// </summary>
	static readonly int[] BasicGroup = { 25, 33, 86, 41, 58, 97 }, GoldenGroup = { 88, 155, 183, 193 };

	// The key's row taken up and dropped on the portal.
	static string Summon(GameWorld world, string key = "Key_Golden") {
		world.Do("press VillageManager/Button_Summoner");
		world.Do("press " + Summoner + "m_KeyParent/" + key + "(Clone)");
		return world.Do("press " + Summoner + "KeyDropped");
	}

	// The page of the owned hero of the class, opened from the hero grid.
	static string OpenPage(GameWorld world, int classID) {
		world.Do("press VillageManager/Heroes");
		// The grid row is found by ordering owned units by displayPower, highest first, the same
		// way the grid lists them. Row 0 takes no suffix and later rows take "[n]", so a hero in
		// the third row is pressed as "listItem_Unit(Clone)[2]".
		int row = BlitzHelper.currentUser.units.Values.OrderByDescending(u => u.displayPower).ToList().FindIndex(u => u.classID == classID);
		return world.Do("press " + Grid + "listItem_Unit(Clone)" + (row > 0 ? "[" + row + "]" : ""));
	}

	[Fact]
	public void SummonWithAKeyLeavesANewHeroAndShowsItsCard() {
		using (var world = new GameWorld()) {
			world.Restart(u => u.items[GoldenKey] = 1);
			Character summoned = null;
			// The handler is kept in a local so that exactly this delegate can be removed in the
			// finally block.
			menu_HeroSummoner.HeroesSummoned heard = c => summoned = c;
			menu_HeroSummoner.onHeroesSummoned += heard;
			try {
				string shown = Summon(world);
				// Single fails the test if the summon added anything other than exactly one unit
				// from the golden group.
				GameServer.Unit unit = GameWorld.Stored.units.Values.Single(u => GoldenGroup.Contains(u.classID));
				GSCharacter hero = GSCharacter.ByClassID(unit.classID);
				Assert.Contains(Result + "m_TxtName: " + hero.name.ToUpper(), shown);
				Assert.Contains(Result + "m_Rarity2: " + hero.rarityName.ToUpper(), shown);
				Assert.Contains(Result + "m_SkillBoxes/txtName: Strike", shown);
				Assert.False(GameWorld.Stored.items.ContainsKey(GoldenKey));
				Assert.Equal(unit.unitID, summoned.unitID);
				Assert.NotNull(BlitzHelper.currentUser.GetUnitByClassID(unit.classID));
				Assert.DoesNotContain("(subMenu_SummonResult)", world.Do("press " + Result + "m_CloseButton"));
			} finally { menu_HeroSummoner.onHeroesSummoned -= heard; }
		}
	}

	[Fact]
	public void TheKeyDroppedIsTheOneSummonedFromItsGroup() {
		using (var world = new GameWorld()) {
			world.Restart(u => { u.items[BasicKey] = 1; u.items[GoldenKey] = 1; });
			var summoned = new System.Collections.Generic.List<int>();
			menu_HeroSummoner.HeroesSummoned heard = c => summoned.Add(c.classID);
			menu_HeroSummoner.onHeroesSummoned += heard;
			try {
				string shown = world.Do("press VillageManager/Button_Summoner");
				Assert.Contains(Summoner + "m_KeyParent/Key_Basic(Clone): 1", shown);
				Assert.Contains(Summoner + "m_KeyParent/Key_Golden(Clone): 1", shown);
				Summon(world, "Key_Golden");
				Assert.False(GameWorld.Stored.items.ContainsKey(GoldenKey));
				world.Do("press " + Result + "m_CloseButton");
				Summon(world, "Key_Basic");
				Assert.False(GameWorld.Stored.items.ContainsKey(BasicKey));
				Assert.Contains(summoned[0], GoldenGroup);
				Assert.Contains(summoned[1], BasicGroup);
			} finally { menu_HeroSummoner.onHeroesSummoned -= heard; }
		}
	}

	[Fact]
	public void SummonOfAnOwnedClassAddsItsPieces() {
		using (var world = new GameWorld()) {
			world.Restart(u => {
				u.items[GoldenKey] = 1;
				// Both Max() calls run before the assignment, so they agree, and each unit's key
				// and unitID are one above the largest existing ID. Once all four golden classes
				// are owned, any golden summon repeats a class.
				foreach (int c in GoldenGroup) u.units[u.units.Keys.Max() + 1] = new GameServer.Unit { unitID = u.units.Keys.Max() + 1, classID = c };
			});
			Summon(world);
			// The returned text comes from the wait, which gives the result panel time to show its
			// piece count.
			string shown = world.Do("wait 2");
			// The count stays at the three starting heroes plus the four added, so the repeated
			// class adds no unit.
			Assert.Equal(7, GameWorld.Stored.units.Count);
			// A class's pieces item ID is 5000 plus its class ID, as with 5041 for class 41 and
			// 5025 for class 25.
			var pieces = GameWorld.Stored.items.Single(i => GoldenGroup.Contains(i.Key - 5000));
			Assert.InRange(pieces.Value, 15, 20);
			Assert.Contains(Result + "txtHeroPieces: " + pieces.Value + " / 10", shown);
		}
	}

	[Fact]
	public void PiecesOfAnOwnedHeroFillItsTokenBarInTheRewards() {
		using (var world = new GameWorld()) {
			world.Restart(u => u.units[9] = new GameServer.Unit { unitID = 9, classID = 25 });
			UnityEngine.Purchasing.UnityPurchasing.TestOnlyPurchasesSucceed = true;
			world.Do("press VillageManager/Butt_Shop");
			world.Do("press VillageManager/m_MenuParent/Menu_Shop(Clone)/categoryToggles[3]");
			world.Do("press VillageManager/m_MenuParent/Menu_Shop(Clone)/purchasesList/m_Content/listItem_ShopPack(Clone)[1]/Button_buy");
			world.Do("press VillageManager/m_PopupParent/Menu_ShopPackPreview(Clone)/m_ButtBuy");
			Assert.Contains("Menu_RewardSequence(Clone)/heroTokenFillMenu/progressText: 10 / 10", world.Do("press Menu_RewardSequence(Clone)/backgroundButton"));
			// The stored count rises by the pack's 10 pieces while the bar shows 10 / 10, and the
			// following line checks that the pack did not create a second class 25 unit.
			Assert.Equal(5 + 10, GameWorld.Stored.items[5025]);
			Assert.Single(GameWorld.Stored.units.Values, u => u.classID == 25);
		}
	}

	[Fact]
	public void HeroGridListsEveryOwnedHero() {
		using (var world = new GameWorld()) {
			string shown = world.Do("press VillageManager/Heroes");
			// A fresh world owns three heroes at level 1, and each one adds exactly one matching
			// grid line.
			Assert.Equal(3, shown.Split('\n').Count(l => l.StartsWith(Grid) && l.Contains("/m_UnitInfoText: TXT_UI_GENERIC_LEVEL 1")));
			Assert.Equal(BlitzHelper.currentUser.units.Keys.OrderBy(k => k),
				GameHost.Find<menu_HeroGrid>().GetComponentsInChildren<listItem_Unit>().Select(i => i.GetUnitInfo().unitID).OrderBy(k => k));
			Assert.Contains(Page + "txtName: Mage", OpenPage(world, 41));
		}
	}

	[Fact]
	public void RankUpTakesItsMaterialsAndIsRefusedWithoutThem() {
		using (var world = new GameWorld()) {
			// With no pieces, the button shows as not interactable and the press that follows
			// leaves the rank at 1.
			Assert.Contains(Page + "m_ButtonRankup (not interactable)", OpenPage(world, 41));
			world.Do("press " + Page + "m_ButtonRankup");
			Assert.Equal(1, GameWorld.Stored.units.Values.Single(u => u.classID == 41).rank);
			world.Restart(u => u.items[5041] = 12);
			string shown = OpenPage(world, 41);
			Assert.Contains(Page + "txtRankupPieces: 12/10", shown);
			shown = world.Do("press " + Page + "m_ButtonRankup");
			Assert.Contains(Page + "txtRank: 2", shown);
			Assert.Equal(2, GameWorld.Stored.units.Values.Single(u => u.classID == 41).rank);
			// Twelve pieces minus the ten that rank-up needs leaves two.
			Assert.Equal(2, GameWorld.Stored.items[5041]);
			Assert.Equal(900, GameWorld.Stored.currency[CurrencyManager.SOFT_CURRENCY_TYPE]);
		}
	}

	[Fact]
	public void SkillUpgradeGivesTheHeroTheNextLevelsKey() {
		using (var world = new GameWorld()) {
			int leveled = 0;
			SkillInfoPopup.HeroSkillLeveled heard = n => leveled += n;
			SkillInfoPopup.onHeroSkillLeveled += heard;
			try {
				OpenPage(world, 41);
				Assert.Contains("m_SkillInfo/txtLevel: 1", world.Do("press " + Page + "m_Skills/listItem_Skill(Clone)/m_Button"));
				string shown = world.Do("press " + Page + "m_Skills/m_SkillInfo/m_Button");
				Assert.Contains("m_SkillInfo/txtLevel: 2", shown);
				Assert.Contains("m_SkillInfo/txtCost: 200", shown);
				Assert.True(GameWorld.Stored.units.Values.Single(u => u.classID == 41).unitKeys.ContainsKey(1002));
				Assert.Equal(900, GameWorld.Stored.currency[CurrencyManager.SOFT_CURRENCY_TYPE]);
				Assert.Equal(1, leveled);
				// The key for the last level, 60, counts like the others.
				world.Restart(u => { var keys = u.units.Values.Single(h => h.classID == 41).unitKeys; keys[1059] = 1; keys[1060] = 1; });
				OpenPage(world, 41);
				Assert.Contains("m_SkillInfo/txtLevel: 60", world.Do("press " + Page + "m_Skills/listItem_Skill(Clone)/m_Button"));
			} finally { SkillInfoPopup.onHeroSkillLeveled -= heard; }
		}
	}
}
