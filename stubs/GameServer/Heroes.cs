// Stand-in for the game's server: heroes. What a villageCraft recipe does by its CraftingDB type, and
// a hero granted to the user (or its pieces when the class is owned).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer {
	public partial class Server {
		// Why the recipe can't be crafted beyond its requirements; null when it can.
		string CanCraft(User user, int craftingID, int craftingType) {
			return null;
		}

		void Craft(User user, int craftingID, int craftingType, Changes changes) {
			GrantRecipe(user, craftingID, changes);
		}

		// Pieces for an owned hero: the minimum of the summon group of the key the item's attributes name.
		int PiecesFor(List<JToken> attrs) {
			return 0;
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
