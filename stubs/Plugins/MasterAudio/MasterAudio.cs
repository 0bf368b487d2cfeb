// Stand-in for the Master Audio plug-in (DarkTonic.MasterAudio): nothing is heard; each sound played,
// faded or stopped, each bus paused and each dynamic group created is recorded in MasterAudio.Recorded.
// There is no audio data: every PlaySound starts a looping variation that plays until it is stopped,
// and no optional group (SoundGroupExists) is loaded. A MasterAudio without buses gets one bus
// ("Master") routed to one mixer (whose snapshot transitions the engine stand-in's AudioMixer records).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Audio;

namespace DarkTonic.MasterAudio {
	[Serializable]
	public class GroupBus {
		public string busName = "";
		public AudioMixerGroup mixerChannel;
	}

	public class PlaySoundResult {
		public SoundGroupVariation ActingVariation { get; set; }
	}

	public class SoundGroupVariation {
		readonly float m_Started;
		AudioSource m_Audio;

		internal SoundGroupVariation(string groupName) {
			SoundGroupName = groupName;
			IsPlaying = true;
			m_Started = Time.unscaledTime;
		}

		public string SoundGroupName { get; private set; }
		public bool IsPlaying { get; private set; }
		public bool IsWaitingForDelay { get { return false; } }
		public bool AudioLoops { get { return true; } }

		// The playing clip's source; its time is the seconds since the sound started.
		public AudioSource VarAudio {
			get {
				if (m_Audio == null) m_Audio = (AudioSource)Activator.CreateInstance(typeof(AudioSource), true);
				m_Audio.time = IsPlaying ? Time.unscaledTime - m_Started : 0f;
				return m_Audio;
			}
		}

		/// <summary>
		/// Stops the variation at once in this stub, whereas Master Audio lowers its volume over
		/// fadeTime before stopping it.
		/// </summary>
		public void FadeOutNow(float fadeTime) {
			MasterAudio.Record("FadeOutNow", SoundGroupName, fadeTime);
			IsPlaying = false;
		}

		internal void Stop() { IsPlaying = false; }
	}

	public class MasterAudio : MonoBehaviour {
		public static readonly List<string> Recorded = new List<string>();
		static readonly List<SoundGroupVariation> s_Playing = new List<SoundGroupVariation>();
		static readonly Dictionary<string, float> s_Volumes = new Dictionary<string, float>();
		static MasterAudio s_Instance;

		public List<GroupBus> groupBuses = new List<GroupBus>();

		static MasterAudio() {
			Engine.WorldReset += () => { Recorded.Clear(); s_Playing.Clear(); s_Volumes.Clear(); s_Instance = null; };
		}

		public static MasterAudio Instance {
			get {
				if (s_Instance == null) s_Instance = FindObjectOfType<MasterAudio>();
				return s_Instance;
			}
		}

		public static List<GroupBus> GroupBuses { get { return Instance.groupBuses; } }

		void Awake() {
			if (s_Instance == null) s_Instance = this;
			if (groupBuses == null) groupBuses = new List<GroupBus>();
			if (groupBuses.Count == 0) {
				AudioMixerGroup channel = new AudioMixerGroup { name = "Master", audioMixer = new AudioMixer { name = "MasterAudioMixer" } };
				groupBuses.Add(new GroupBus { busName = "Master", mixerChannel = channel });
			}
		}

		internal static void Record(string what, string name, params float[] values) {
			string line = what + " " + name;
			foreach (float v in values) line += " " + v.ToString(CultureInfo.InvariantCulture);
			Recorded.Add(line);
		}

		public static PlaySoundResult PlaySound(string sType) {
			Record("PlaySound", sType);
			SoundGroupVariation v = new SoundGroupVariation(sType);
			s_Playing.RemoveAll(x => !x.IsPlaying);
			s_Playing.Add(v);
			return new PlaySoundResult { ActingVariation = v };
		}

		/// <summary>
		/// Volume, pitch, delay and variation name are ignored in this stub, while Master Audio
		/// applies them to the sound it plays.
		/// </summary>
		public static bool PlaySoundAndForget(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null) {
			Record("PlaySoundAndForget", sType);
			return true;
		}

		public static bool SoundGroupExists(string soundGroupName) { return false; }

		public static float GetGroupVolume(string sType) {
			float v;
			return s_Volumes.TryGetValue(sType, out v) ? v : 1f;
		}

		/// <summary>
		/// The new volume takes effect at once in this stub, whereas Master Audio moves the group's
		/// volume to it over fadeTime.
		/// </summary>
		public static void FadeSoundGroupToVolume(string sType, float newVolume, float fadeTime) {
			Record("FadeSoundGroupToVolume", sType, newVolume, fadeTime);
			s_Volumes[sType] = newVolume;
		}

		public static void FadeOutAllOfSound(string sType, float fadeTime) {
			Record("FadeOutAllOfSound", sType, fadeTime);
			StopGroup(sType);
		}

		public static void StopAllOfSound(string sType) {
			Record("StopAllOfSound", sType);
			StopGroup(sType);
		}

		static void StopGroup(string sType) {
			foreach (SoundGroupVariation v in s_Playing) if (v.SoundGroupName == sType) v.Stop();
			s_Playing.RemoveAll(x => !x.IsPlaying);
		}

		/// <summary>
		/// Only recorded in this stub; Master Audio pauses the sounds on that bus.
		/// </summary>
		public static void PauseBus(string busName) { Record("PauseBus", busName); }
		public static void UnpauseBus(string busName) { Record("UnpauseBus", busName); }
	}

	public class DynamicSoundGroupCreator : MonoBehaviour {
		public bool createOnAwake = true;
		public bool removeGroupsOnSceneChange = true;

		public void CreateItems() { MasterAudio.Record("CreateItems", name); }
		public void RemoveItems() { MasterAudio.Record("RemoveItems", name); }
	}
}
