namespace ServerObjects
{
    /// <summary>
    /// One leaderboard row of a server reply; nothing in the client reads its fields.
    /// </summary>
    public class LeaderboardUserDataFull
    {
    }
}
