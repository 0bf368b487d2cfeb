/// <summary>
/// Process-wide game state: the logged-in user and whether the post-login start scene has run.
/// </summary>
public static class BlitzHelper {
	public static LocalUser currentUser;
	public static bool startSceneRan = false;
	public static string internalVersion = string.Empty;
}
