/// <summary>
/// Static initializer whose body is empty, so calling it changes nothing.
/// </summary>
public class InitDummyBattle
{
	public static void initDummyData ()
	{
	}
}
