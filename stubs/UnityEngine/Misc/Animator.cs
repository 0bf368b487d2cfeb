// Stand-in for the Unity engine: Animator and RuntimeAnimatorController (state only, nothing animates).
using System.Collections.Immutable;
using System.Text;

namespace UnityEngine {
	public class RuntimeAnimatorController : Object { }

	public class Animator : Behaviour {
		// Parameters by name hash; immutable so a cloned Animator never shares later changes.
		ImmutableDictionary<int, object> m_Params = ImmutableDictionary<int, object>.Empty;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;
		// Not Unity: the state last asked for by Play, for tests to read.
		public string playingState { get; private set; } = "";

		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime) { playingState = stateName ?? ""; }

		T Get<T>(int id) { return m_Params.TryGetValue(id, out object v) && v is T t ? t : default(T); }
		void Set(int id, object value) { m_Params = m_Params.SetItem(id, value); }

		public void SetBool(string name, bool value) { Set(StringToHash(name), value); }
		public void SetBool(int id, bool value) { Set(id, value); }
		public bool GetBool(string name) { return Get<bool>(StringToHash(name)); }
		public bool GetBool(int id) { return Get<bool>(id); }
		public void SetInteger(string name, int value) { Set(StringToHash(name), value); }
		public int GetInteger(string name) { return Get<int>(StringToHash(name)); }
		public void SetFloat(string name, float value) { Set(StringToHash(name), value); }
		public float GetFloat(string name) { return Get<float>(StringToHash(name)); }
		public void SetTrigger(string name) { Set(StringToHash(name), true); }
		public void SetTrigger(int id) { Set(id, true); }
		public void ResetTrigger(string name) { Set(StringToHash(name), false); }

		// CRC-32 of the UTF-8 name, as Unity hashes state and parameter names.
		public static int StringToHash(string name) {
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? "")) {
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return (int)~crc;
		}
	}
}
