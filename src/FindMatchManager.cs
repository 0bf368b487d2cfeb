using UnityEngine;

/// <summary>
/// Matchmaking component with no behaviour yet.
/// </summary>
public class FindMatchManager : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
