/// <summary>
/// Currency ids: Gems (1) are the crowns (hard currency), Gold (2) the coins (soft currency);
/// ItemDB shows the coin sprite for Gold and the crown sprite for Gems.
/// </summary>
public enum CurrencyType
{
	None = 0,
	Gems = 1,
	Gold = 2,
}
