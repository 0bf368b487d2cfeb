using UnityEngine;

/// <summary>A point of a map rail; only its transform is read.</summary>
public class Waypoint : MonoBehaviour
{
	public Core.SimpleTransform GetOrientation() { return new Core.SimpleTransform(transform); }
}
