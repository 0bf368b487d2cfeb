/// <summary>Device quality level, as GSQuality and QualitySettings use it.</summary>
public enum QualityLevel
{
	Low = 0,
	High = 1,
}
