using UnityEngine;

/// <summary>
/// Holds no fields and its Start body is empty, so it changes nothing when attached.
/// </summary>
public class AnimReplacementTester : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}

}
