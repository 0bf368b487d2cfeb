/// <summary>
/// A row of the finished-tournament leaderboard: the member, the brawl's tier and its 0-based place.
/// </summary>
public class LeaderboardUserDataEnd
{
	public BrawlUser user;
	public int tier;
	public int index;
}

/// <summary>
/// What the league header shows: the brawl it belongs to.
/// </summary>
public class LeagueHeaderData
{
	public Brawl brawl;
}
