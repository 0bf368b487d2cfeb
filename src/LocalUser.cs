using System.Collections.Generic;
using System.Linq;
using DB;
using ServerObjects;

/// <summary>
/// The logged-in player as the login reply gave it, kept current by the server replies: account
/// exp, currency, items, keys, heroes, pets, stamina, PvP state, quests and daily offers.
/// </summary>
public class LocalUser
{
	/// <summary>What UserHasResources checks; VillageManager casts ints to it, so the numbers matter.</summary>
	public enum UserResoureType
	{
		none = 0,
		coins = 1,
		gold = 2,
		kitsune = 3,
		staminaPVE = 4,
	}

	public int ID;
	string m_Username;
	public string password;
	public long exp;
	public Dictionary<int, long> currency;
	public Dictionary<int, int> items;
	public Dictionary<int, Character> units;
	public Dictionary<int, int> keys;
	public Dictionary<int, DataUsedStamina> stamina;
	public Dictionary<int, Pet> pets;
	public int[] pvpDefenders;
	public int pvpTrophies;
	public int pvpDailyWins;
	public long pvpChestResetTS;
	public ActiveQuest[] activeQuests;
	public DailyShopHero dailyShopHero;
	public DailyHeroPiece dailyHeroPiece;
	public DailyHeroPieceNew[] dailyHeroPiecesNew;
	public int[] abGroups;
	public long creationTimestamp;
	public List<string> challengeEventBattlesRewardsCollected;
	/// <summary>classID1 → classID2 → friendship exp; each direction is its own entry.</summary>
	public Dictionary<int, Dictionary<int, int>> classFriendships = new Dictionary<int, Dictionary<int, int>>();

	public LocalUser(int userID, string username, string password, long exp, Dictionary<int, long> currency, Dictionary<int, int> items,
		Dictionary<int, Character> units, Dictionary<int, int> keys, Dictionary<int, DataUsedStamina> stamina, Dictionary<int, Pet> pets,
		int[] pvpDefenders, int numTrophies, int pvpDailyWins, long pvpChestResetTS, ActiveQuest[] activeQuests, DailyShopHero dailyShopHero,
		DailyHeroPiece dailyHeroPiece, DailyHeroPieceNew[] dailyHeroPieces, int[] abGroups, long creationTimestamp,
		List<string> challengeEventBattlesRewardsCollected)
	{
		ID = userID;
		m_Username = username;
		this.password = password;
		this.exp = exp;
		this.currency = currency ?? new Dictionary<int, long>();
		this.items = items ?? new Dictionary<int, int>();
		this.units = units ?? new Dictionary<int, Character>();
		this.keys = keys ?? new Dictionary<int, int>();
		this.stamina = stamina ?? new Dictionary<int, DataUsedStamina>();
		this.pets = pets ?? new Dictionary<int, Pet>();
		this.pvpDefenders = pvpDefenders ?? new int[0];
		pvpTrophies = numTrophies;
		this.pvpDailyWins = pvpDailyWins;
		this.pvpChestResetTS = pvpChestResetTS;
		this.activeQuests = activeQuests ?? new ActiveQuest[0];
		this.dailyShopHero = dailyShopHero;
		this.dailyHeroPiece = dailyHeroPiece;
		dailyHeroPiecesNew = dailyHeroPieces ?? new DailyHeroPieceNew[0];
		this.abGroups = abGroups ?? new int[0];
		this.creationTimestamp = creationTimestamp;
		this.challengeEventBattlesRewardsCollected = challengeEventBattlesRewardsCollected ?? new List<string>();
	}

	public string GetUsername() { return m_Username; }

	public void SetUsername(string username) { m_Username = username; }

	/// <summary>Account level from account exp via AccountLevelDB.</summary>
	public int GetLevel()
	{
		return AccountLevelDB.GetAccountLevel(exp);
	}

	/// <summary>The first owned hero of the class, or null.</summary>
	public Character GetUnitByClassID(int classID)
	{
		return units.Values.FirstOrDefault(c => c != null && c.classID == classID);
	}

	/// <summary>True when at least the given quantity of every item is owned.</summary>
	public bool HasItems(Dictionary<int, int> required)
	{
		if (required == null)
			return true;
		foreach (KeyValuePair<int, int> kv in required) {
			int have;
			items.TryGetValue(kv.Key, out have);
			if (have < kv.Value)
				return false;
		}
		return true;
	}

	/// <summary>Number of different owned items (count above 0) in the category.</summary>
	public int GetItemCategoryCount(int category)
	{
		int n = 0;
		foreach (KeyValuePair<int, int> kv in items) {
			if (kv.Value <= 0)
				continue;
			Item item = ItemDB.GetItem(kv.Key);
			if (item != null && item.category == category)
				n++;
		}
		return n;
	}

	public int GetItemCategoryCount(DB.Core.ItemCategory category) { return GetItemCategoryCount((int)category); }

	public int GetItemCategoryCount(global::ItemCategory category) { return GetItemCategoryCount((int)category); }

	/// <summary>'A' or 'B' from the general A/B group (the first group: even 'A', odd 'B'); 'A' without one.</summary>
	public char GetABGeneralGroup()
	{
		if (abGroups == null || abGroups.Length == 0)
			return 'A';
		return (abGroups[0] % 2 == 0) ? 'A' : 'B';
	}

	public int GetFriendshipLevel(int classID1, int classID2)
	{
		int fExp = 0;
		Dictionary<int, int> inner;
		if (classFriendships.TryGetValue(classID1, out inner))
			inner.TryGetValue(classID2, out fExp);
		return FriendshipDB.GetFriendshipLevel(fExp);
	}

	/// <summary>Adds friendship exp into classFriendships[c1][c2].</summary>
	public void AddFriendShip(List<FriendshipObj> friendships)
	{
		if (friendships == null)
			return;
		foreach (FriendshipObj f in friendships) {
			Dictionary<int, int> inner;
			if (!classFriendships.TryGetValue(f.classID1, out inner)) {
				inner = new Dictionary<int, int>();
				classFriendships[f.classID1] = inner;
			}
			int have;
			inner.TryGetValue(f.classID2, out have);
			inner[f.classID2] = have + f.exp;
		}
	}

	/// <summary>
	/// Whether the player has the amount of a resource: coins (soft currency), gold (crowns, hard
	/// currency), kitsune (quick-loot tokens) or PvE stamina. When not and popupOnFalse, the
	/// matching out-of-resources menu opens in the village.
	/// </summary>
	public bool UserHasResources(UserResoureType type, int amount, bool popupOnFalse = true)
	{
		bool ok = ResourceHeld(type) >= amount;
		if (!ok && popupOnFalse)
			OpenOutOfResourcesMenu(type, amount);
		return ok;
	}

	/// <summary>How much of a resource the player holds; none counts as enough of anything.</summary>
	public static float ResourceHeld(UserResoureType type)
	{
		switch (type) {
			case UserResoureType.coins: return CurrencyManager.getCurrency(CurrencyManager.SOFT_CURRENCY_TYPE);
			case UserResoureType.gold: return CurrencyManager.getCurrency(CurrencyManager.HARD_CURRENCY_TYPE);
			case UserResoureType.kitsune: return Singleton<QuickLootStaminaManager>.Instance.GetQuickLootStamina();
			case UserResoureType.staminaPVE: return Singleton<StaminaManager>.Instance.GetStamina();
			default: return float.MaxValue;
		}
	}

	/// <summary>The same by currency id: 1 crowns (gold), 2 coins.</summary>
	public bool UserHasResources(int currencyID, int amount, bool popupOnFalse = false)
	{
		if (currencyID == CurrencyManager.HARD_CURRENCY_TYPE)
			return UserHasResources(UserResoureType.gold, amount, popupOnFalse);
		if (currencyID == CurrencyManager.SOFT_CURRENCY_TYPE)
			return UserHasResources(UserResoureType.coins, amount, popupOnFalse);
		return CurrencyManager.getCurrency(currencyID) >= amount;
	}

	static void OpenOutOfResourcesMenu(UserResoureType type, int amount)
	{
		VillageManager village = VillageManager.Instance;
		if (village == null)
			return;
		VillageManager.MenuType[] menus = { VillageManager.MenuType.Menu_None, VillageManager.MenuType.Menu_OutOfCoins, VillageManager.MenuType.Menu_OutOfCrowns, VillageManager.MenuType.Menu_OutOfKitsuneChips, VillageManager.MenuType.Menu_OutOfPVEStamina };
		village.OpenMenuAsync<menu_ShopOOR>(menus[(int)type], m => SetupOutOfResources(m, type, amount));
	}

	/// <summary>The popup names the shortfall, with the open shop's row that costs this amount when there is one.</summary>
	static void SetupOutOfResources(menu_ShopOOR menu, UserResoureType type, int amount)
	{
		menu_Shop shop = VillageManager.Instance.GetMenu<menu_Shop>(VillageManager.MenuType.Menu_Shop);
		KeyValuePair<int, int> cost = new KeyValuePair<int, int>(type == UserResoureType.coins ? CurrencyManager.SOFT_CURRENCY_TYPE : type == UserResoureType.gold ? CurrencyManager.HARD_CURRENCY_TYPE : 0, amount);
		listItem_Shop row = shop == null ? null : shop.GetComponentsInChildren<listItem_Shop>().FirstOrDefault(i => StoreDB.GetStoreItemCost(i.m_StoreObj.craftingID).Equals(cost));
		if (row != null)
			menu.Setup(row, shop);
		else
			menu.Setup(type, amount);
	}
}
