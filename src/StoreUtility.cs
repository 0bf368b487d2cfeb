using System.Globalization;

/// <summary>Shop text helpers.</summary>
public static class StoreUtility
{
	/// <summary>Groups the digits of a whole number ("12500" → "12,500"); other text is returned as is.</summary>
	public static string FormatStoreCostString(string cost)
	{
		long n;
		if (string.IsNullOrEmpty(cost) || !long.TryParse(cost, NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
			return cost;
		return n.ToString("#,0", CultureInfo.InvariantCulture);
	}
}
