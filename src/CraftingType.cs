/// <summary>Kinds of crafting recipe (CraftingDB craftingType ids).</summary>
public enum CraftingType
{
	None = 0,
	HeroEgg = 1,
}
