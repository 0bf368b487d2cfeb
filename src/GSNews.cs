/// <summary>
/// Represents a News in workshop.
/// </summary>
[System.Serializable]
public class GSNews : GSStaticData<GSNews>, IStaticData {

	/// <summary>
	/// Links this news item to a schedule entry by ID.
	/// </summary>
	public string scheduleItemID;
	public string image;
	public string text;

	public void PostProcessData() {
	}
}
