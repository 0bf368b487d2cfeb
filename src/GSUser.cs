/// <summary>
/// Read access to the logged-in user's state for display code.
/// </summary>
public class GSUser {
	static readonly GSUser s_Instance = new GSUser();

	public static GSUser Instance { get { return s_Instance; } }

	/// <summary>The user's unit of that class, or null when the user has none (or no one is logged in).</summary>
	public GSCharacter GetCharacterStateByClassID(int classID) {
		return BlitzHelper.currentUser != null ? BlitzHelper.currentUser.GetUnitByClassID(classID) : null;
	}
}
