/// <summary>
/// Represents a period in which the user will have extra received EXP to their accounts.
/// </summary>
[System.Serializable]
public class GSExpEvent : GSStaticData<GSExpEvent>, IStaticData {

	/// <summary>
	/// Only a title is held here.
	/// </summary>
	public string title;

	public void PostProcessData() {
	}

}
