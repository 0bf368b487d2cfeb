/// <summary>
/// Item categories, by the numbers the item table uses (3 hero, 4 key, 10 currency, 11 hero
/// piece, 12 pet, 18 energy refill...). The same values exist as DB.Core.ItemCategory and
/// ServerObjects.ItemCategory, the names other callers write.
/// </summary>
public enum ItemCategory
{
	None = 0,
	Craft = 1,
	Pack = 2,
	HeroAcquisition = 3,
	Key = 4,
	CookingINIT = 5,
	Misc = 9,
	Currency = 10,
	HeroPiece = 11,
	Pet = 12,
	GuildPermissions = 13,
	EnergyRefill = 18,
	Experience = 19,
}

namespace DB.Core
{
	public enum ItemCategory
	{
		None = global::ItemCategory.None,
		Craft = global::ItemCategory.Craft,
		Pack = global::ItemCategory.Pack,
		HeroAcquisition = global::ItemCategory.HeroAcquisition,
		Key = global::ItemCategory.Key,
		CookingINIT = global::ItemCategory.CookingINIT,
		Misc = global::ItemCategory.Misc,
		Currency = global::ItemCategory.Currency,
		HeroPiece = global::ItemCategory.HeroPiece,
		Pet = global::ItemCategory.Pet,
		GuildPermissions = global::ItemCategory.GuildPermissions,
		EnergyRefill = global::ItemCategory.EnergyRefill,
		Experience = global::ItemCategory.Experience,
	}
}

namespace ServerObjects
{
	public enum ItemCategory
	{
		None = global::ItemCategory.None,
		Craft = global::ItemCategory.Craft,
		Pack = global::ItemCategory.Pack,
		HeroAcquisition = global::ItemCategory.HeroAcquisition,
		Key = global::ItemCategory.Key,
		CookingINIT = global::ItemCategory.CookingINIT,
		Misc = global::ItemCategory.Misc,
		Currency = global::ItemCategory.Currency,
		HeroPiece = global::ItemCategory.HeroPiece,
		Pet = global::ItemCategory.Pet,
		GuildPermissions = global::ItemCategory.GuildPermissions,
		EnergyRefill = global::ItemCategory.EnergyRefill,
		Experience = global::ItemCategory.Experience,
	}
}
