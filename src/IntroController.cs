using UnityEngine;

/// <summary>
/// A boss intro sequence prefab, picked by the intro test scene and played by IntroManager.
/// </summary>
public class IntroController : MonoBehaviour
{
}
