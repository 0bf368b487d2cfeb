// Stand-in for the Flurry Analytics plug-in (KHD): nothing is sent; each call is recorded in
// FlurryAnalytics.Recorded. FlurryAnalytics.Instance is a component on its own kept GameObject.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace KHD {
	public class FlurryAnalytics : MonoBehaviour {
		public static readonly List<string> Recorded = new List<string>();
		static FlurryAnalytics s_Instance;

		public bool replicateDataToUnityAnalytics;

		static FlurryAnalytics() {
			// Engine.WorldReset empties Recorded and drops the cached instance on each fresh
			// world, a hook the real plug-in does not have.
			Engine.WorldReset += () => { Recorded.Clear(); s_Instance = null; };
		}

		public static FlurryAnalytics Instance {
			get {
				if (s_Instance == null) s_Instance = FindObjectOfType<FlurryAnalytics>();
				if (s_Instance == null) {
					GameObject go = new GameObject("FlurryAnalytics");
					DontDestroyOnLoad(go);
					s_Instance = go.AddComponent<FlurryAnalytics>();
				}
				return s_Instance;
			}
		}

		public void StartSession(string iOSApiKey, string androidApiKey, bool sendErrorsToFlurry) { Recorded.Add("StartSession " + iOSApiKey + " " + androidApiKey + " " + sendErrorsToFlurry); }
		public void SetDebugLogEnabled(bool enabled) { Recorded.Add("SetDebugLogEnabled " + enabled); }
		public void SetAppVersion(string appVersion) { Recorded.Add("SetAppVersion " + appVersion); }
		public void SetUserId(string userId) { Recorded.Add("SetUserId " + userId); }

		public void LogEventWithParameters(string eventName, Dictionary<string, string> parameters) {
			Recorded.Add("LogEventWithParameters " + eventName + " " + Join(parameters));
		}

		internal static string Join(Dictionary<string, string> parameters) {
			return parameters == null ? "" : string.Join(",", parameters.Select(p => p.Key + "=" + p.Value));
		}
	}

	public static class FlurryAnalyticsAndroid {
		public static void LogPayment(string productName, string productId, int quantity, double price, string currency, string transactionId, Dictionary<string, string> parameters) {
			FlurryAnalytics.Recorded.Add("LogPayment " + productName + " " + productId + " " + quantity + " " + price.ToString(CultureInfo.InvariantCulture) + " " + currency + " " + transactionId + " " + FlurryAnalytics.Join(parameters));
		}
	}
}
