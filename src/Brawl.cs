using System.Collections.Generic;

/// <summary>
/// One PvP tournament (a league group) as the server sends it: tier (0 = none), members with their
/// ranks, and start/end as Unix seconds.
/// </summary>
[System.Serializable]
public class Brawl
{
	public int ID;
	public int tier;
	public long start;
	public long end;
	public List<BrawlUser> users;

	/// <summary>Seconds left until the end (negative once ended).</summary>
	public float secondsUntilEnd
	{
		get { return DBTimeHelper.SecondsUntilTimestamp(end); }
	}

	public BrawlUser UserByID(int userID)
	{
		if (users == null)
			return null;
		return users.Find(u => u != null && u.userID == userID);
	}
}

/// <summary>
/// A member of a brawl; rank is 1-based.
/// </summary>
[System.Serializable]
public class BrawlUser
{
	public int userID;
	public int rank;
	public string username;
	public int level;
	public int trophies;
}
