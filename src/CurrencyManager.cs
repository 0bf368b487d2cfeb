using System.Collections.Generic;
using ServerObjects;

/// <summary>
/// The player's wallet. Balances live in BlitzHelper.currentUser.currency (currency type →
/// amount); every change goes through here so OnCurrencyUpdate reports it.
/// </summary>
public static class CurrencyManager
{
	/// <summary>Crowns (LocalUser.UserResoureType.gold).</summary>
	public const int HARD_CURRENCY_TYPE = 1;
	/// <summary>Coins (LocalUser.UserResoureType.coins).</summary>
	public const int SOFT_CURRENCY_TYPE = 2;

	public delegate void CurrencyUpdated(long crownChange, long coinChange, string source);
	public static event CurrencyUpdated OnCurrencyUpdate;

	static Dictionary<int, long> Wallet
	{
		get
		{
			LocalUser user = BlitzHelper.currentUser;
			if (user == null)
				return null;
			return user.currency;
		}
	}

	public static long getCurrency(int currencyType)
	{
		Dictionary<int, long> wallet = Wallet;
		long amount;
		return wallet != null && wallet.TryGetValue(currencyType, out amount) ? amount : 0;
	}

	/// <summary>Adds (or, with a negative amount, removes) currency; a balance never goes below 0.</summary>
	public static void IncreaseCurrencyAmount(int currencyType, long amount, string source = null)
	{
		Dictionary<int, long> wallet = Wallet;
		if (wallet == null || amount == 0)
			return;
		long before = getCurrency(currencyType);
		long after = System.Math.Max(0, before + amount);
		wallet[currencyType] = after;
		Raise(currencyType, after - before, source);
	}

	public static void DecreaseCurrencyAmount(int currencyType, long amount, string source = null)
	{
		IncreaseCurrencyAmount(currencyType, -amount, source);
	}

	/// <summary>Sets a balance to the value the server reports.</summary>
	public static void SetCurrencyAmount(int currencyType, long amount, string source = null)
	{
		Dictionary<int, long> wallet = Wallet;
		if (wallet == null)
			return;
		long before = getCurrency(currencyType);
		wallet[currencyType] = amount;
		if (before != amount)
			Raise(currencyType, amount - before, source);
	}

	/// <summary>
	/// Applies a server reply: absolute balances in cur/currency win; otherwise the curAdded deltas
	/// are added. Fires one OnCurrencyUpdate with the net crown and coin change.
	/// </summary>
	public static void ApplyResponse(ServerObj_Response resp, string source)
	{
		Dictionary<int, long> wallet = Wallet;
		if (resp == null || wallet == null)
			return;
		long crowns = getCurrency(HARD_CURRENCY_TYPE), coins = getCurrency(SOFT_CURRENCY_TYPE);
		bool changed = false;
		Dictionary<int, long> totals = resp.cur ?? resp.currency;
		if (totals != null)
		{
			foreach (KeyValuePair<int, long> kv in totals)
			{
				changed |= getCurrency(kv.Key) != kv.Value;
				wallet[kv.Key] = kv.Value;
			}
		}
		else if (resp.curAdded != null)
		{
			foreach (currAddedObj added in resp.curAdded)
			{
				if (added == null || added.amount == 0)
					continue;
				wallet[added.currencyType] = System.Math.Max(0, getCurrency(added.currencyType) + added.amount);
				changed = true;
			}
		}
		if (changed && OnCurrencyUpdate != null)
			OnCurrencyUpdate(getCurrency(HARD_CURRENCY_TYPE) - crowns, getCurrency(SOFT_CURRENCY_TYPE) - coins, source);
	}

	static void Raise(int currencyType, long change, string source)
	{
		if (OnCurrencyUpdate != null)
			OnCurrencyUpdate(currencyType == HARD_CURRENCY_TYPE ? change : 0, currencyType == SOFT_CURRENCY_TYPE ? change : 0, source);
	}
}
