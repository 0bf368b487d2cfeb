/*
 * Plays the set audio event once at start and skips it when empty.
 */
using UnityEngine;

public class PlaySFX : MonoBehaviour {
	public string audioEvent = string.Empty;

	// Use this for initialization
	void Start () {
		if ( audioEvent != string.Empty ) {
			Singleton<AudioManager>.Instance.PlaySoundAndForget(audioEvent, false);
		}
	}
}
