using UnityEngine;

/// <summary>
/// In-battle dialogue switch; the tutorial turns battle dialogue off while it shows its own prompts.
/// </summary>
public class DialogueManager : MonoBehaviour
{
	public static bool s_Enabled = true;
}
