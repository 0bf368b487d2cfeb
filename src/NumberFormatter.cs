/// <summary>
/// Appends English ordinal suffixes: last two digits 11–13 give "th" (112 → 112th), otherwise the
/// last digit picks st, nd, rd or th (23 → 23rd); zero or negative stays bare.
/// </summary>
public class NumberFormatter
{
    public static string AddOrdinal(int num)
    {
        if (num <= 0) return num.ToString();

        switch (num % 100)
        {
            case 11:
            case 12:
            case 13:
                return num + "th";
        }

        switch (num % 10)
        {
            case 1:
                return num + "st";
            case 2:
                return num + "nd";
            case 3:
                return num + "rd";
            default:
                return num + "th";
        }
    }
}
