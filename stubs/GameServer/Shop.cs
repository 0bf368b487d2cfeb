// Stand-in for the game's server: the shop's cmds. villageCraft takes a CraftingDB recipe's cost and
// grants its output; the daily hero deals are picked from the owned heroes by the StoreDB rarity rates
// and sold within the day limits; a real-money receipt is checked and grants the store item's recipe.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer {
	public partial class User {
		public JObject dailyShopHero;
		public HashSet<string> transactions = new HashSet<string>();
	}

	public partial class Server {
		const int CRAFT = 1, PACK = 2, HERO = 3, CURRENCY = 10, PET = 12, ENERGY = 18;
		const int REQ_ITEM = 1, REQ_KEY = 2, REQ_CURRENCY = 3;

		// What a request changed, in the reply's fields.
		class Changes {
			public readonly List<object> itemsAdded = new List<object>(), removedItems = new List<object>(), curAdded = new List<object>();
			public readonly Dictionary<int, Unit> unitsAdded = new Dictionary<int, Unit>();
			public float stamina = -1;
			public long staminaTimestamp = -1;
			public JObject extra = new JObject();

			public string Reply(User user) {
				JObject o = JObject.FromObject(new { cur = user.currency, itemsAdded, removedItems, curAdded, unitsAdded = unitsAdded.Count > 0 ? unitsAdded : null, stamina, staminaTimestamp });
				o.Merge(extra);
				return Ok(o);
			}
		}


		static int Count(Dictionary<int, int> counts, int id) { counts.TryGetValue(id, out int n); return n; }

		static void AddItem(User user, int itemID, int quantity, Changes changes) {
			user.items[itemID] = Count(user.items, itemID) + quantity;
			if (user.items[itemID] <= 0) user.items.Remove(itemID);
			if (quantity > 0) changes.itemsAdded.Add(new { itemID, quantity });
			else changes.removedItems.Add(new { itemID, quantity = -quantity });
		}

		static void AddCurrency(User user, int type, long amount) {
			user.currency.TryGetValue(type, out long have);
			user.currency[type] = have + amount;
		}

		// The recipe's requirements: items, keys and currency the user must hold; null when met.
		string Unmet(User user, IEnumerable<JToken> reqs) {
			foreach (JToken r in reqs) {
				int type = (int)r["craftingReqType"], key = (int)r["reqKey"], val = (int)r["reqVal"];
				user.currency.TryGetValue(key, out long cur);
				if (type == REQ_ITEM && Count(user.items, key) < val || type == REQ_KEY && !user.keys.ContainsKey(key) || type == REQ_CURRENCY && cur < val)
					return "not enough " + (type == REQ_ITEM ? "of item " : type == REQ_KEY ? "key " : "currency ") + key;
			}
			return null;
		}

		[Cmd("villageCraft")]
		string VillageCraft(User user, JObject msg) {
			int id = (int)msg["craftingID"];
			JToken db = Table("CraftingDB");
			JToken recipe = db["crafting"].FirstOrDefault(c => (int)c["ID"] == id);
			if (recipe == null) return Fail("unknown recipe " + id);
			List<JToken> reqs = db["craftingRequirement"].Where(r => (int)r["craftingID"] == id).ToList();
			string unmet = Unmet(user, reqs) ?? CanCraft(user, msg, id, (int)recipe["craftingType"]);
			if (unmet != null) return Fail(unmet);
			var changes = new Changes();
			foreach (JToken r in reqs) {
				int type = (int)r["craftingReqType"];
				if (type == REQ_ITEM) AddItem(user, (int)r["reqKey"], -(int)r["reqVal"], changes);
				else if (type == REQ_CURRENCY) AddCurrency(user, (int)r["reqKey"], -(int)r["reqVal"]);
			}
			Craft(user, msg, id, (int)recipe["craftingType"], changes);
			Save(user);
			return changes.Reply(user);
		}

		// A recipe's output: every row when the weights add up to 0, else one row picked by weight; a
		// quantity from min to max.
		void GrantRecipe(User user, int craftingID, Changes changes) {
			List<JToken> rows = Table("CraftingDB")["craftingItem"].Where(r => (int)r["craftingID"] == craftingID).ToList();
			int total = rows.Sum(r => (int)r["weight"]);
			if (total > 0) {
				int roll = Rng.Next(total);
				rows = new List<JToken> { rows.First(r => (roll -= (int)r["weight"]) < 0) };
			}
			foreach (JToken r in rows) GrantItem(user, (int)r["itemID"], Rng.Next((int)r["min"], (int)r["max"] + 1), changes);
		}

		static List<JToken> Attributes(JToken attributes, int itemID) {
			return attributes.Where(a => (int)a["itemID"] == itemID).ToList();
		}

		// An item by its category: a recipe or a pack opens, a hero joins (or comes as pieces), currency
		// and energy are credited, anything else is kept as items.
		void GrantItem(User user, int itemID, int quantity, Changes changes) {
			JToken item = Table("ItemDB_Items")[itemID.ToString()];
			if (item == null || quantity <= 0) return;
			List<JToken> attrs = Attributes(Table("ItemDB_ItemAttributes"), itemID);
			for (int n = 0; n < quantity; n++) {
				switch ((int)item["category"]) {
					case CRAFT: GrantRecipe(user, (int)item["val0"], changes); break;
					case PACK: foreach (JToken a in attrs) GrantItem(user, (int)a["val1"], Rng.Next((int)a["val2"], (int)a["val3"] + 1), changes); break;
					case HERO: GrantHero(user, (int)attrs[0]["val1"], PiecesFor(attrs), changes); break;
					case CURRENCY:
						AddCurrency(user, (int)attrs[0]["val1"], (int)attrs[0]["val2"]);
						changes.curAdded.Add(new { currencyType = (int)attrs[0]["val1"], amount = (int)attrs[0]["val2"] });
						break;
					case ENERGY: AddStamina(user, attrs.Count > 0 ? (int)attrs[0]["val1"] : 1, changes); break;
					default: AddItem(user, itemID, quantity, changes); return;
				}
			}
		}

		// A refill is added to the PvE stamina that has come back (Battle.cs keeps the stamina).
		void AddStamina(User user, int amount, Changes changes) {
			float current = CurrentStamina(user, PVE_STAMINA);
			long now = NowSeconds();
			user.stamina[PVE_STAMINA] = new Stamina { staminaType = PVE_STAMINA, amountUsed = (int)Math.Round(StaminaMax(user, PVE_STAMINA) - (current + amount)), elapsedTime = now };
			changes.stamina = current + amount;
			changes.staminaTimestamp = now;
		}

		// --- the daily hero deals ---

		static JToken ByClass(JToken characters, int classID) {
			return characters.Children<JProperty>().Select(p => p.Value).FirstOrDefault(c => (int)c["classID"] == classID);
		}

		// Three of the owned classes, picked by the rarity rates, until the next day (UTC).
		JObject DailyShopHero(User user) {
			if (user.dailyShopHero != null && NowSeconds() < (long)user.dailyShopHero["resetTS"]) return user.dailyShopHero;
			JToken characters = Table("Character"), rates = Table("StoreDB")["rarityRates"];
			var pool = user.units.Values.Select(u => u.classID).Distinct().ToList();
			var hero = new JObject { ["resetTS"] = (DateTimeOffset.UtcNow.Date.AddDays(1) - DateTime.UnixEpoch).TotalSeconds };
			for (int slot = 1; slot <= 3; slot++) {
				var weights = pool.Select(c => rates.Where(r => (int)r["rarity"] == (int)ByClass(characters, c)["rarity"]).Select(r => (double)r["rate"]).FirstOrDefault()).ToList();
				double roll = Rng.NextDouble() * weights.Sum();
				int pick = pool.Count == 0 ? -1 : Enumerable.Range(0, pool.Count).FirstOrDefault(i => (roll -= weights[i]) < 0 || i == pool.Count - 1);
				hero["classID" + slot] = pick < 0 ? 0 : pool[pick];
				hero["boughtQ" + slot] = 0;
				if (pick >= 0) pool.RemoveAt(pick);
			}
			user.dailyShopHero = hero;
			Save(user);
			return hero;
		}

		// The class's hero piece: the item its first rank-up takes.
		int PieceOf(int classID) {
			JToken rankUp = Table("ClassDB_UnitClasses")[classID.ToString()]?["rankUp"]?.FirstOrDefault();
			return rankUp == null ? 0 : Table("CraftingDB")["craftingRequirement"]
				.Where(r => (int)r["craftingID"] == (int)rankUp["craftingID"] && (int)r["craftingReqType"] == REQ_ITEM).Select(r => (int)r["reqKey"]).FirstOrDefault();
		}

		[Cmd("storeBuyDailyHero")]
		string StoreBuyDailyHero(User user, JObject msg) {
			int classID = (int)msg["classID"], quantity = Math.Max(1, (int)msg["quantity"]);
			JObject hero = DailyShopHero(user);
			int slot = Enumerable.Range(1, 3).FirstOrDefault(s => (int)hero["classID" + s] == classID);
			if (slot == 0) return Fail("not a hero of the day");
			JToken store = Table("StoreDB");
			int rarity = (int)ByClass(Table("Character"), classID)["rarity"];
			JToken rate = store["rarityRates"].First(r => (int)r["rarity"] == rarity);
			int maxQ = store["heroRarityDayLimit"].Where(l => (int)l["rarityID"] == rarity).Select(l => (int)l["maxQ"]).FirstOrDefault();
			if ((int)hero["boughtQ" + slot] + quantity > maxQ) return Fail("daily limit reached");
			int cost = (int)rate["cost"] * quantity, currencyID = (int)rate["currencyID"];
			user.currency.TryGetValue(currencyID, out long have);
			if (have < cost) return Fail("not enough currency " + currencyID);
			var changes = new Changes();
			AddCurrency(user, currencyID, -cost);
			AddItem(user, PieceOf(classID), quantity, changes);
			hero["boughtQ" + slot] = (int)hero["boughtQ" + slot] + quantity;
			changes.extra["dailyShopHero"] = hero;
			Save(user);
			return changes.Reply(user);
		}

		// --- real money ---

		// A store's receipt names its transaction; each is granted once: the recipe of the store item
		// that sells the product.
		[Cmd("validateIAP")]
		string ValidateIAP(User user, JObject msg) {
			string productID = (string)msg["productID"], transaction;
			try { transaction = (string)JObject.Parse((string)msg["receipt"] ?? "")["TransactionID"]; } catch (Newtonsoft.Json.JsonException) { transaction = null; }
			if (string.IsNullOrEmpty(transaction)) return Fail("bad receipt");
			if (user.transactions.Contains(transaction)) return Fail("receipt already used");
			JToken store = Table("StoreDB");
			int iapID = store["IAPsAndroid"].Concat(store["IAPsIOS"]).Where(i => (string)i["productID"] == productID).Select(i => (int)i["IAPID"]).FirstOrDefault();
			JToken item = store["storeObj"].FirstOrDefault(s => iapID != 0 && (int)s["IAPID"] == iapID);
			if (item == null) return Fail("unknown product " + productID);
			user.transactions.Add(transaction);
			var changes = new Changes();
			GrantRecipe(user, (int)item["craftingID"], changes);
			Save(user);
			return changes.Reply(user);
		}
	}
}
