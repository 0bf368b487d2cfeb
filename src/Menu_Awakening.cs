/// <summary>Hero awakening; reports how many heroes were awakened.</summary>
public class Menu_Awakening : GameMenu
{
	public delegate void HeroesAwakened(int count);
	public static event HeroesAwakened onHeroesAwakened;

	public static void ReportAwakened(int count)
	{
		if (onHeroesAwakened != null && count > 0)
			onHeroesAwakened(count);
	}
}
