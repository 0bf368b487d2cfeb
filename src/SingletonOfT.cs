using UnityEngine;

/// <summary>
/// Generic MonoBehaviour singleton: Instance is the first active T in the world, or a new kept
/// GameObject holding a T when none exists yet.
/// </summary>
public class Singleton<T> : Singleton where T : MonoBehaviour {
	static T s_Instance;

	public static T Instance {
		get {
			if (s_Instance == null) {
				s_Instance = (T)Object.FindObjectOfType(typeof(T));
				if (s_Instance == null) {
					GameObject go = new GameObject(typeof(T).Name);
					Object.DontDestroyOnLoad(go);
					s_Instance = go.AddComponent<T>();
				}
			}
			return s_Instance;
		}
	}

	public override void Reset() {
	}
}
