// Stand-in for the game's server: heroes. What a villageCraft recipe does by its CraftingDB type: a
// hero egg summons a hero of the key's summon group (pieces when the class is owned), a rank-up raises
// the unit's rank, a skill upgrade gives the unit the skill level's key; any other recipe grants its
// output.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer {
	public partial class Server {
		const int HERO_EGG = 1, RANK_UP = 2, SKILL_UPGRADE = 4;
		static readonly string[] s_RarityChances = { "commonChance", "rareChance", "veryRareChance", "epicChance", "legendaryChance" };

		static Unit UnitOf(User user, JObject msg) {
			user.units.TryGetValue((int?)msg["unitID"] ?? 0, out Unit unit);
			return unit;
		}

		// The rank-up recipe of the unit's class at the unit's rank.
		int RankUpRecipe(Unit unit) {
			JToken rankUp = Table("ClassDB_UnitClasses")[unit.classID.ToString()]?["rankUp"]?.FirstOrDefault(r => (int)r["rank"] == unit.rank);
			return rankUp == null ? 0 : (int)rankUp["craftingID"];
		}

		// Why the recipe can't be crafted beyond its requirements; null when it can.
		string CanCraft(User user, JObject msg, int craftingID, int craftingType) {
			Unit unit = UnitOf(user, msg);
			if (craftingType == RANK_UP && (unit == null || RankUpRecipe(unit) != craftingID)) return "no unit to rank up with " + craftingID;
			if (craftingType == SKILL_UPGRADE && (unit == null || unit.unitKeys.ContainsKey(craftingID))) return "no unit to upgrade with " + craftingID;
			return null;
		}

		void Craft(User user, JObject msg, int craftingID, int craftingType, Changes changes) {
			Unit unit = UnitOf(user, msg);
			if (craftingType == RANK_UP) unit.rank++;
			else if (craftingType == SKILL_UPGRADE) unit.unitKeys[craftingID] = 1;
			else if (craftingType == HERO_EGG) {
				JToken key = Table("CraftingDB")["craftingRequirement"].Where(r => (int)r["craftingID"] == craftingID && (int)r["craftingReqType"] == REQ_ITEM)
					.Select(r => SummonKey((int)r["reqKey"])).FirstOrDefault(k => k != null);
				if (key != null) Summon(user, key, changes);
				else GrantRecipe(user, craftingID, changes);
			} else GrantRecipe(user, craftingID, changes);
			if (unit != null && (craftingType == RANK_UP || craftingType == SKILL_UPGRADE)) changes.extra["unitData"] = JObject.FromObject(unit);
		}

		JToken SummonKey(int itemID) {
			return Table("SummonKey").Children<JProperty>().Select(p => p.Value).FirstOrDefault(k => (int)k["itemID"] == itemID);
		}

		// One hero of the key's summon group: each row weighs its chanceWeight times the key's chance
		// for the hero's rarity.
		void Summon(User user, JToken key, Changes changes) {
			JToken characters = Table("Character");
			List<JToken> rows = Table("SummonGroup").Children<JProperty>().Select(p => p.Value).Where(g => (string)g["summonGroupID"] == (string)key["summonGroupID"]).ToList();
			List<double> weights = rows.Select(g => (double)g["chanceWeight"] * (double)key[s_RarityChances[(int)characters[(string)g["characterID"]]["rarity"] - 1]]).ToList();
			double roll = Rng.NextDouble() * weights.Sum();
			JToken row = rows.Where((g, i) => (roll -= weights[i]) < 0).FirstOrDefault() ?? rows.Last();
			GrantHero(user, (int)characters[(string)row["characterID"]]["classID"], Rng.Next((int)row["heroPiecesMin"], (int)row["heroPiecesMax"] + 1), changes);
		}

		// Pieces for an owned hero: the minimum of the summon group of the key the item's attributes name.
		int PiecesFor(List<JToken> attrs) {
			string keyID = attrs.Select(a => (string)a["stringValA"]).LastOrDefault(s => !string.IsNullOrEmpty(s));
			JToken key = keyID == null ? null : Table("SummonKey")[keyID];
			return key == null ? 0 : Table("SummonGroup").Children<JProperty>().Select(p => p.Value)
				.Where(g => (string)g["summonGroupID"] == (string)key["summonGroupID"]).Select(g => (int)g["heroPiecesMin"]).FirstOrDefault();
		}

		void GrantHero(User user, int classID, int pieces, Changes changes) {
			if (user.units.Values.Any(u => u.classID == classID)) {
				if (pieces > 0) AddItem(user, PieceOf(classID), pieces, changes);
				return;
			}
			Unit unit = AddUnit(user, classID);
			changes.unitsAdded[unit.unitID] = unit;
		}
	}
}
