/// <summary>
/// Account exp and level. Exp lives in BlitzHelper.currentUser.exp; the level is read from it via
/// AccountLevelDB (LocalUser.GetLevel). OnLevelUpdate(isNewLevel) fires on every exp change.
/// </summary>
public static class LevelManager
{
	public delegate void LevelUpdated(bool isNewLevel);
	public static event LevelUpdated OnLevelUpdate;

	public static int GetLevel()
	{
		return BlitzHelper.currentUser != null ? BlitzHelper.currentUser.GetLevel() : 0;
	}

	/// <summary>Adds account exp (e.g. a reply's userExpAdded) and reports whether the level rose.</summary>
	public static void AddExp(long amount)
	{
		if (BlitzHelper.currentUser == null || amount == 0)
			return;
		SetExp(BlitzHelper.currentUser.exp + amount);
	}

	public static void SetExp(long exp)
	{
		LocalUser user = BlitzHelper.currentUser;
		if (user == null)
			return;
		int before = user.GetLevel();
		user.exp = exp;
		int after = user.GetLevel();
		if (OnLevelUpdate != null)
			OnLevelUpdate(after > before);
	}

	/// <summary>Applies a server reply's userExpAdded entries.</summary>
	public static void ApplyResponse(ServerObjects.ServerObj_Response resp)
	{
		if (resp == null || resp.userExpAdded == null || resp.userExpAdded.Length == 0)
			return;
		long sum = 0;
		foreach (int e in resp.userExpAdded)
			sum += e;
		AddExp(sum);
	}

	/// <summary>Tells listeners to refresh without a change (e.g. after login).</summary>
	public static void Refresh()
	{
		if (OnLevelUpdate != null)
			OnLevelUpdate(false);
	}
}
