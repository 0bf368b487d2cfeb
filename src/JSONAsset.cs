/// <summary>
/// One loaded JSON file: its text, its version and whether it is ready.
/// </summary>
public class JSONAsset {
	public bool downloaded;
	public string json;
	public int version;
}
