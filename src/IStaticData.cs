/// <summary>
/// A row of a static table; PostProcessData runs once after the table is filled.
/// </summary>
public interface IStaticData
{
	void PostProcessData();
}
