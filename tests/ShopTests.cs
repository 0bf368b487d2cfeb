/*
 * Buys through the shop menu with coins, crowns, hero deals and real-money packs. Each test checks
 * the screens shown and the stored currency, items, units and transactions. OpenTab opens the shop
 * and picks a category toggle. Real-money packs depend on the static
 * UnityPurchasing.TestOnlyPurchasesSucceed: one test leaves it off, another sets it.
 */
using System.Linq;
using Host;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests {
	const string Shop = "VillageManager/m_MenuParent/Menu_Shop(Clone)/";
	const string Rows = Shop + "purchasesList/m_Content/";

	static string OpenTab(GameWorld world, int tab) {
		world.Do("press VillageManager/Butt_Shop");
		// Tab 1 is the unsuffixed first toggle and tab n is categoryToggles[n-1], so tab 2 is [1]
		// and tab 4 is [3].
		return world.Do("press " + Shop + "categoryToggles" + (tab > 1 ? "[" + (tab - 1) + "]" : ""));
	}

	[Fact]
	public void CoinBuyThroughTheConfirmLowersCoinsAndGrantsTheKey() {
		using (var world = new GameWorld()) {
			string keys = OpenTab(world, 2);
			Assert.Contains(Rows + "listItem_Shop(Clone)/txtName: BASIC SUMMON KEY", keys);
			Assert.Contains(Rows + "listItem_Shop(Clone)/txtCost: 500", keys);
			Assert.Contains("menuConfirmBuy/m_TxtCost: 500", world.Do("press " + Rows + "listItem_Shop(Clone)/Button_buy"));
			string shown = world.Do("press " + Shop + "menuConfirmBuy/m_ButtonBuy");
			// The 500-coin key leaves 500 coins and stores one item 201.
			Assert.Contains("txtCoins: 500", shown);
			Assert.Contains("Menu_RewardSequence(Clone)/titleText: BASIC VAULT KEY", shown);
			Assert.Equal(1, GameWorld.Stored.items[201]);
			Assert.Equal(500, GameWorld.Stored.currency[CurrencyManager.SOFT_CURRENCY_TYPE]);
		}
	}

	[Fact]
	public void UnaffordableCrownBuyOpensTheNotEnoughPopupWhoseButtonGoesToCurrencies() {
		using (var world = new GameWorld()) {
			OpenTab(world, 2);
			// The third key row costs more crowns than the player's 50, so the shortfall popup
			// opens instead of the confirm and nothing is granted.
			string shown = world.Do("press " + Rows + "listItem_Shop(Clone)[2]/Button_buy");
			Assert.Contains("Menu_OutOfCrowns(Clone)/txtHeader: TXT_SCRIPTS_SHOP_NOTENOUGH CROWNS", shown);
			Assert.Contains("Menu_OutOfCrowns(Clone)/TxtButtonLHeader: TXT_SCRIPTS_Shop_Buys 50 Crowns!", shown);
			Assert.DoesNotContain("menuConfirmBuy", shown);
			shown = world.Do("press VillageManager/m_OverlayParent/Menu_OutOfCrowns(Clone)/ButtonGotoShop");
			// Go to shop reopens the shop at the currencies tab, where the third row is the bag of
			// coins.
			Assert.Contains("menus: Menu_Shop(Clone) (menu_Shop)\n", shown);
			Assert.Contains(Rows + "listItem_Shop(Clone)[2]/txtName: BAG OF COINS", shown);
			Assert.False(GameWorld.Stored.items.ContainsKey(202));
			Assert.Equal(50, GameWorld.Stored.currency[CurrencyManager.HARD_CURRENCY_TYPE]);
		}
	}

	[Fact]
	public void ABattleShortOfStaminaNamesTheShortfallAndItsGoToShopOpensTheCurrenciesAtTheEnergyRefill() {
		using (var world = new GameWorld()) {
			const string Popup = "VillageManager/m_OverlayParent/Menu_OutOfPVEStamina(Clone)/";
			// Stamina is 30 used with its elapsed time set to now, so too little is left for the
			// battle and the popup names a shortfall of 4.
			world.Restart(u => u.stamina[StaminaManager.STAMINA_TYPE] = new GameServer.Stamina { staminaType = StaminaManager.STAMINA_TYPE, amountUsed = 30, elapsedTime = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
			string shown = BattleTests.StartBattle(world, 0, BattleTests.Mission, BattleTests.ROGUE);
			Assert.Contains(Popup + "txtHeader: TXT_SCRIPTS_SHOP_NOTENOUGH ENERGY", shown);
			Assert.Contains(Popup + "TxtButtonLHeader: TXT_SCRIPTS_Shop_Buys 4 Energy!", shown);
			shown = world.Do("press " + Popup + "ButtonGotoShop");
			Assert.Contains("menus: Menu_Shop(Clone) (menu_Shop)\n", shown);
			Assert.Contains(Rows + "listItem_Shop(Clone)/txtName: ENERGY REFILL", shown);
			// Opening the shop spends neither stamina nor crowns.
			Assert.Equal(30, GameWorld.Stored.stamina[StaminaManager.STAMINA_TYPE].amountUsed);
			Assert.Equal(50, GameWorld.Stored.currency[CurrencyManager.HARD_CURRENCY_TYPE]);
		}
	}

	[Fact]
	public void DailyHeroIsSoldUpToItsDayLimitThenRefused() {
		using (var world = new GameWorld()) {
			world.Do("press VillageManager/Butt_Shop");
			// The Mage deal's row is its position among the three classID fields of the stored
			// daily hero; slot 0 has no suffix.
			int slot = new[] { GameWorld.Stored.dailyShopHero.Value<int>("classID1"), GameWorld.Stored.dailyShopHero.Value<int>("classID2"), GameWorld.Stored.dailyShopHero.Value<int>("classID3") }.ToList().IndexOf(41);
			string deal = Shop + "heroDealItems" + (slot > 0 ? "[" + slot + "]" : "");
			Assert.Contains(deal + "/txtName: Mage", world.Do("show"));
			Assert.Contains("x1 </color>", world.Do("press " + deal + "/ButtonSelected"));
			string shown = world.Do("press " + Shop + "menuConfrmHeroes/buttonBuy");
			// The purchase takes coins from 1000 to 800 and stores one Mage piece as item 5041.
			// The day's limit is then reached, so buy turns not interactable, and a second press
			// changes nothing.
			Assert.Contains("txtCoins: 800", shown);
			Assert.Contains(deal + "/txtRankProgress: 1/10", shown);
			Assert.Contains("menuConfrmHeroes/buttonBuy (not interactable)", shown);
			Assert.Equal(1, GameWorld.Stored.items[5041]);
			Assert.Contains("is not interactable", world.Do("press " + Shop + "menuConfrmHeroes/buttonBuy"));
			Assert.Equal(1, GameWorld.Stored.items[5041]);
			Assert.Equal(800, GameWorld.Stored.currency[CurrencyManager.SOFT_CURRENCY_TYPE]);
		}
	}

	[Fact]
	public void RealMoneyPackShowsItsPriceAndEndsUnpaidWithNothingGranted() {
		using (var world = new GameWorld()) {
			Assert.Contains(Rows + "listItem_ShopPack(Clone)[1]/txtCost: $0.99", OpenTab(world, 4));
			Assert.Contains("Menu_ShopPackPreview(Clone)/m_TxtCost: $0.99", world.Do("press " + Rows + "listItem_ShopPack(Clone)[1]/Button_buy"));
			world.Do("press VillageManager/m_PopupParent/Menu_ShopPackPreview(Clone)/m_ButtBuy");
			// With purchasing unavailable nothing goes to the server for validation, units stay at
			// 3 and crowns at 50.
			Assert.Contains("InitiatePurchase com.game.knightpack PurchasingUnavailable", UnityPurchasing.Recorded);
			Assert.DoesNotContain("validateIAP", GameHost.Server.Commands);
			Assert.Equal(3, GameWorld.Stored.units.Count);
			Assert.Equal(50, GameWorld.Stored.currency[CurrencyManager.HARD_CURRENCY_TYPE]);
		}
	}

	[Fact]
	public void PaidPackIsCheckedByTheServerAndGrantsItsContentsOnce() {
		using (var world = new GameWorld()) {
			UnityPurchasing.TestOnlyPurchasesSucceed = true;
			OpenTab(world, 4);
			world.Do("press " + Rows + "listItem_ShopPack(Clone)[1]/Button_buy");
			string shown = world.Do("press VillageManager/m_PopupParent/Menu_ShopPackPreview(Clone)/m_ButtBuy");
			// Crowns show 100, 50 above the starting 50, and a reward sequence opens.
			Assert.Contains("txtCrowns: 100", shown);
			Assert.Contains("Menu_RewardSequence(Clone)", shown);
			Assert.Contains(GameWorld.Stored.units.Values, u => u.classID == 25);
			// The pack adds a class 25 hero and 10 of its pieces as item 5025.
			Assert.Equal(10, GameWorld.Stored.items[5025]);
			Assert.Contains(UnityPurchasing.Recorded, r => r.StartsWith("ConfirmPendingPurchase com.game.knightpack"));
			// The pending purchase is confirmed and exactly one transaction is stored.
			Assert.Single(GameWorld.Stored.transactions);
		}
	}
}
