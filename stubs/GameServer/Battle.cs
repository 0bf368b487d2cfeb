// Stand-in for the game's server, battles: battleStart spends a battle's stamina (BattleDB), battleOver
// grants a won battle's rewards (exp for the user and its heroes, currency, drops, the win key,
// friendship exp and a challenge event battle's reward once), quickLoot grants a beaten battle's
// currency and drops for its stamina and quick-loot stamina, and each area reward row it lists at its
// chance (a pet item as a pet, kept on the user). Stamina regenerates one point a regen
// interval up to the level's maximum (AccountLevelDB).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer {
	public class Stamina {
		public int staminaType;
		public int amountUsed;
		public long elapsedTime;
	}

	public class Friendship {
		public int classID1;
		public int classID2;
		public int exp;
	}

	public class Pet {
		public string id;
		public int petID;
		public int unitID;
		public int level = 1;
		public string primaryStat, secondaryStat, tertiaryStat;
	}

	public partial class User {
		public Dictionary<int, Pet> pets = new Dictionary<int, Pet>();
		public Dictionary<int, Stamina> stamina = new Dictionary<int, Stamina>();
		public List<Friendship> friends = new List<Friendship>();
		public int battleInProgress;
		public List<int> battleUnits = new List<int>();
	}

	public partial class Server {
		public const int PVE_STAMINA = 1, QUICK_LOOT_STAMINA = 2;
		// The random source of the battles' and the shop's rolls (a test may set it).
		public Random Rng = new Random();

		JToken Battle(int battleID) {
			return Table("BattleDB")?["battles"]?.FirstOrDefault(b => (int)b["ID"] == battleID);
		}

		static bool HasKey(User user, int keyID) {
			return keyID == 0 || (user.keys.TryGetValue(keyID, out int n) && n > 0);
		}

		float StaminaMax(User user, int type) {
			JToken level = LevelRow(user);
			return level == null ? 0f : (float)level[type == PVE_STAMINA ? "maxStamPVE" : "maxStamQuickLoot"];
		}

		float CurrentStamina(User user, int type) {
			float max = StaminaMax(user, type);
			if (!user.stamina.TryGetValue(type, out Stamina s)) return max;
			float atStamp = max - s.amountUsed;
			if (atStamp >= max) return atStamp;
			JToken regen = Table("Properties")?[type == PVE_STAMINA ? "stamina regen seconds" : "quick loot stamina regen seconds"];
			float seconds = regen == null ? 300f : Math.Max(1f, (float)regen["value"]);
			long elapsed = Math.Max(0, NowSeconds() - s.elapsedTime);
			return Math.Min(max, atStamp + (float)Math.Floor(elapsed / seconds));
		}

		// Spends stamina and adds what the player now has to the reply; false (nothing spent) when short.
		bool SpendStamina(User user, int type, int cost, JObject reply) {
			float have = CurrentStamina(user, type);
			if (have < cost) return false;
			var s = new Stamina { staminaType = type, amountUsed = (int)Math.Round(StaminaMax(user, type) - (have - cost)), elapsedTime = NowSeconds() };
			user.stamina[type] = s;
			string field = type == PVE_STAMINA ? "stamina" : "quickLootStamina";
			reply[field] = have - cost;
			reply[field + "Timestamp"] = s.elapsedTime;
			return true;
		}

		[Cmd("battleStart")]
		string BattleStart(User user, JObject msg) {
			int battleID = (int)msg["battleID"];
			JToken battle = Battle(battleID);
			if (battle == null || !HasKey(user, (int)battle["needKey"])) return Fail("battle locked");
			var reply = new JObject { ["battleID"] = battleID };
			if (!SpendStamina(user, PVE_STAMINA, (int)battle["staminaCost"], reply)) return Fail("not enough stamina");
			user.battleInProgress = battleID;
			user.battleUnits = msg["unitIDs"]?.Values<int>().ToList() ?? new List<int>();
			Save(user);
			return Ok(reply);
		}

		[Cmd("battleOver")]
		string BattleOver(User user, JObject msg) {
			JToken battle = Battle(user.battleInProgress);
			if (battle == null || user.battleInProgress != (int)msg["battleID"]) return Fail("no battle in progress");
			user.battleInProgress = 0;
			var reply = new JObject();
			if ((bool)msg["won"]) {
				JToken reward = battle["reward"];
				int exp = Rng.Next((int)reward["minExp"], (int)reward["maxExp"] + 1);
				var unitExp = new JArray();
				foreach (int unitID in user.battleUnits) {
					if (!user.units.TryGetValue(unitID, out Unit unit)) continue;
					unit.exp += exp;
					unitExp.Add(new JObject { ["unitID"] = unitID, ["exp"] = unit.exp });
				}
				reply["unitExp"] = unitExp;
				user.exp += (int)reward["userExp"];
				reply["userExpAdded"] = new JArray((int)reward["userExp"]);
				Loot(user, reward, reply);
				CollectEventBattleRewards(user, (int)battle["ID"], (JArray)reply["itemsAdded"]);
				int winKey = (int)battle["winKey"];
				if (winKey > 0 && !HasKey(user, winKey)) {
					user.keys[winKey] = 1;
					reply["keysAdded"] = new JArray(new JObject { ["keyID"] = winKey, ["quantity"] = 1 });
				}
				foreach (JToken f in msg["friendships"] ?? new JArray()) {
					Friendship have = user.friends.FirstOrDefault(x => x.classID1 == (int)f["classID1"] && x.classID2 == (int)f["classID2"]);
					if (have == null) user.friends.Add(have = new Friendship { classID1 = (int)f["classID1"], classID2 = (int)f["classID2"] });
					have.exp += (int)f["exp"];
				}
			}
			Save(user);
			return Ok(reply);
		}

		[Cmd("quickLoot")]
		string QuickLoot(User user, JObject msg) {
			JToken battle = Battle((int)msg["battleID"]);
			if (battle == null || !HasKey(user, (int)battle["needKeyQuickLoot"])) return Fail("quick loot locked");
			var reply = new JObject { ["battleID"] = (int)battle["ID"] };
			if (CurrentStamina(user, PVE_STAMINA) < (int)battle["staminaCost"] || CurrentStamina(user, QUICK_LOOT_STAMINA) < (int)battle["quickLootCost"])
				return Fail("not enough stamina");
			SpendStamina(user, PVE_STAMINA, (int)battle["staminaCost"], reply);
			SpendStamina(user, QUICK_LOOT_STAMINA, (int)battle["quickLootCost"], reply);
			Loot(user, battle["reward"], reply);
			var pets = new JArray();
			foreach (var (itemID, chance) in AreaRewards((int)battle["ID"])) {
				if (Rng.NextDouble() >= chance) continue;
				if ((int)Table("ItemDB_Items")[itemID.ToString()]["category"] == PET) pets.Add(JObject.FromObject(AddPet(user, itemID)));
				else {
					user.items[itemID] = Count(user.items, itemID) + 1;
					((JArray)reply["itemsAdded"]).Add(new JObject { ["itemID"] = itemID, ["quantity"] = 1 });
				}
			}
			if (pets.Count > 0) reply["petAdded"] = pets;
			Save(user);
			return Ok(reply);
		}

		// The area rows the quick loot lists (Properties "area rewards ...", area = battle ID / 10), each
		// item with its chance: pets by rarity, gems, vault keys, potions.
		List<(int, double)> AreaRewards(int battleID) {
			double Value(string kind, string row) {
				JToken p = Table("Properties")[string.Format("area rewards {0} {1} {2}", kind, battleID / 10, row)];
				return p == null ? 0 : (double)p["value"];
			}
			var rows = new List<(int, double)>();
			string[] rarities = { "Common", "Rare", "Very Rare", "Epic" }, gems = { "dark", "gaea", "mirror", "elemental", "wyld" }, keys = { "golden", "silver", "basic" };
			int[] keyIDs = { 202, 204, 201 };
			for (int r = 4; r >= 1; r--) rows.Add(((int)Value("pets", "item id start") * 10 + r, Value("pets", rarities[r - 1])));
			foreach (string gem in gems) rows.Add(((int)Value("gems", gem + " itemID"), Value("gems", gem)));
			for (int k = 0; k < keys.Length; k++) rows.Add((keyIDs[k], Value("keys", keys[k])));
			rows.Add(((int)Value("potions", "all itemID"), Value("potions", "all")));
			return rows;
		}

		static readonly string[] s_PetStats = { "Attack", "Crit", "CritDamage", "Defense", "Health", "Skill", "Speed" };

		// A pet of the static pet (table Pet) whose item this is: level 1, unequipped, three stats drawn.
		Pet AddPet(User user, int itemID) {
			JToken row = Table("Pet").Children<JProperty>().Select(p => p.Value).First(p => (int)p["itemID"] == itemID);
			string[] stats = s_PetStats.OrderBy(s => Rng.Next()).ToArray();
			var pet = new Pet { id = (string)row["id"], petID = user.pets.Count == 0 ? 1 : user.pets.Keys.Max() + 1, primaryStat = stats[0], secondaryStat = stats[1], tertiaryStat = stats[2] };
			user.pets[pet.petID] = pet;
			return pet;
		}

		// A battle's currency (between its min and max) and drops: the hero piece crafting at its drop
		// chance, the other two craftings always; a crafting gives one of its items, picked by weight.
		void Loot(User user, JToken reward, JObject reply) {
			int type = (int)reward["currencyType"], amount = Rng.Next((int)reward["minCurrency"], (int)reward["maxCurrency"] + 1);
			AddCurrency(user, type, amount);
			reply["curAdded"] = new JArray(new JObject { ["amount"] = amount, ["currencyType"] = type });
			reply["cur"] = JObject.FromObject(user.currency);
			var items = new JArray();
			var craftings = new[] { ((int)reward["heroPieceCraftingID"], (double)reward["heroPieceDropPct"]), ((int)reward["craftingID2"], 1.0), ((int)reward["craftingID3"], 1.0) };
			foreach (var (craftingID, chance) in craftings) {
				List<JToken> rows = craftingID > 0 ? Table("CraftingDB")["craftingItem"].Where(r => (int)r["craftingID"] == craftingID).ToList() : new List<JToken>();
				if (rows.Count == 0 || Rng.NextDouble() >= chance) continue;
				int pick = Rng.Next(rows.Sum(r => (int)r["weight"]));
				JToken row = rows.First(r => (pick -= (int)r["weight"]) < 0);
				int itemID = (int)row["itemID"], quantity = Rng.Next((int)row["min"], (int)row["max"] + 1);
				user.items[itemID] = Count(user.items, itemID) + quantity;
				items.Add(new JObject { ["itemID"] = itemID, ["quantity"] = quantity });
			}
			reply["itemsAdded"] = items;
		}
	}
}
