/// <summary>
/// Plain data holders that pair a reset timestamp with one or several bID values.
/// </summary>
public class DailyHeroPiece
{
    public int resetTS;
    public int[] bIDs;
}


public class DailyHeroPieceNew
{
    public int resetTS;
    public int bID;
}
