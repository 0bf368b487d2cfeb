// Stand-in for the Unity engine: AudioClip, AudioSource and AudioListener (play state only, no sound).
using UnityEngine.Audio;

namespace UnityEngine {
	public class AudioClip : Object {
		/// <summary>
		/// Here length defaults to 1 and can be set. In Unity it is read-only and comes from the
		/// clip's audio data.
		/// </summary>
		public float length { get; set; } = 1f;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip { get; set; }
		public AudioMixerGroup outputAudioMixerGroup { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public float time { get; set; }
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = clip != null; time = 0f; }
		public void Stop() { isPlaying = false; time = 0f; }
		public void Pause() { isPlaying = false; }
		public void UnPause() { isPlaying = clip != null; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public class AudioListener : Behaviour {
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
