using UnityEngine;

/// <summary>
/// Update is empty, so this component does nothing per frame.
/// </summary>
public class DevBattleInputCheat : MonoBehaviour {

	// Update is called once per frame
	void Update () {
	
	}
}
