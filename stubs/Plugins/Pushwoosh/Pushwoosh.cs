// Stand-in for the Pushwoosh plug-in (global Pushwoosh, PushNotificationsIOS, PushNotificationsAndroid):
// no push service; each call is recorded in Pushwoosh.Recorded. Pushwoosh.Instance is a component on
// its own kept GameObject.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class Pushwoosh : MonoBehaviour {
	public static readonly List<string> Recorded = new List<string>();
	static Pushwoosh s_Instance;

	static Pushwoosh() {
		Engine.WorldReset += () => { Recorded.Clear(); s_Instance = null; };
	}

	public static Pushwoosh Instance {
		get {
			if (s_Instance == null) s_Instance = FindObjectOfType<Pushwoosh>();
			if (s_Instance == null) {
				GameObject go = new GameObject("Pushwoosh");
				DontDestroyOnLoad(go);
				s_Instance = go.AddComponent<Pushwoosh>();
			}
			return s_Instance;
		}
	}

	public void SendPurchase(string productId, double price, string currency) {
		Recorded.Add("SendPurchase " + productId + " " + price.ToString(CultureInfo.InvariantCulture) + " " + currency);
	}
}

public class PushNotificationsIOS : MonoBehaviour {
}

public class PushNotificationsAndroid : MonoBehaviour {
}
