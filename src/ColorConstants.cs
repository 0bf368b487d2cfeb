/*
 * Static table of named, fully opaque UI colours, plus lookups that map a rarity number or an
 * affinity to a colour. The lookups return white for any value they don't recognize, so callers
 * never get an exception or need a null check. GetAffinityColor parses a name into the affinity
 * enum and then reuses the gem colours.
 */
using UnityEngine;

/// <summary>The game's named UI colours: buttons, rarities, affinities, difficulties, PvP texts.</summary>
public static class ColorConstants
{
	/// <summary>
	/// Built once as static readonly fields. Color is a struct, so callers get copies and cannot
	/// change the stored values.
	/// </summary>
	public static readonly Color buttonYellow = new Color(1f, 0.8f, 0.2f, 1f);
	public static readonly Color buttonRed = new Color(0.85f, 0.2f, 0.2f, 1f);
	public static readonly Color buttonBlue = new Color(0.2f, 0.5f, 0.9f, 1f);
	public static readonly Color buttonGrey = new Color(0.5f, 0.5f, 0.5f, 1f);

	/// <summary>Cost texts the player cannot afford.</summary>
	public static readonly Color outOfResources = new Color(1f, 0.25f, 0.25f, 1f);

	public static readonly Color bossDarkened = new Color(0.3f, 0.3f, 0.3f, 1f);

	public static readonly Color difficultyEasy = new Color(0.35f, 0.8f, 0.3f, 1f);
	public static readonly Color difficultyHard = new Color(0.95f, 0.6f, 0.15f, 1f);
	public static readonly Color difficultyDoom = new Color(0.85f, 0.15f, 0.15f, 1f);

	public static readonly Color pvpTextGreen = new Color(0.4f, 0.9f, 0.3f, 1f);
	public static readonly Color pvpTextRed = new Color(0.95f, 0.3f, 0.25f, 1f);
	public static readonly Color pvpVictoryGreen = new Color(0.3f, 0.8f, 0.3f, 1f);
	public static readonly Color pvpDefeatRed = new Color(0.8f, 0.2f, 0.2f, 1f);

	public static readonly Color rarityCommon = new Color(0.75f, 0.75f, 0.75f, 1f);
	public static readonly Color rarityRare = new Color(0.3f, 0.6f, 1f, 1f);
	public static readonly Color rarityVeryRare = new Color(0.65f, 0.35f, 0.95f, 1f);
	public static readonly Color rarityEpic = new Color(1f, 0.55f, 0.1f, 1f);
	public static readonly Color rarityLegendary = new Color(1f, 0.85f, 0.2f, 1f);

	/// <summary>Colour of rarity 1 (common) .. 5 (legendary); white for anything else.</summary>
	public static Color RarityColor(int rarity)
	{
		switch (rarity) {
			case 1: return rarityCommon;
			case 2: return rarityRare;
			case 3: return rarityVeryRare;
			case 4: return rarityEpic;
			case 5: return rarityLegendary;
			// Covers 0, negative values and anything above 5.
			default: return Color.white;
		}
	}

	public static Color GetAffinityColorForGems(DB.ClassDB.Affinity affinity)
	{
		switch (affinity) {
			// Each call builds a new Color value instead of reading a stored field.
			case DB.ClassDB.Affinity.Wyld: return new Color(0.35f, 0.85f, 0.3f, 1f);
			case DB.ClassDB.Affinity.Dark: return new Color(0.55f, 0.25f, 0.75f, 1f);
			case DB.ClassDB.Affinity.Gaea: return new Color(0.8f, 0.6f, 0.3f, 1f);
			case DB.ClassDB.Affinity.Mirror: return new Color(0.6f, 0.85f, 1f, 1f);
			case DB.ClassDB.Affinity.Elemental: return new Color(1f, 0.4f, 0.2f, 1f);
			default: return Color.white;
		}
	}

	/// <summary>Colour of an affinity named as in the character table (case-insensitive).</summary>
	public static Color GetAffinityColor(string affinity)
	{
		DB.ClassDB.Affinity a;
		// Trim and ignoreCase let " dark " or "DARK" match Dark. Enum.TryParse also accepts
		// numeric text such as "2"; a number with no matching case falls through to white. Null or
		// empty text goes straight to white.
		if (!string.IsNullOrEmpty(affinity) && System.Enum.TryParse(affinity.Trim(), true, out a))
			return GetAffinityColorForGems(a);
		// Names that cannot be parsed end here.
		return Color.white;
	}
}
