// Stand-in for the AppsFlyer plug-in (global AppsFlyer class): nothing is sent; each call is recorded in
// AppsFlyer.Recorded and no conversion data ever comes back.
using System.Collections.Generic;
using System.Linq;

public static class AppsFlyer {
	public static readonly List<string> Recorded = new List<string>();

	static AppsFlyer() {
		UnityEngine.Engine.WorldReset += () => Recorded.Clear();
	}

	public static void setIsDebug(bool shouldEnable) { Recorded.Add("setIsDebug " + shouldEnable); }
	public static void setAppsFlyerKey(string key) { Recorded.Add("setAppsFlyerKey " + key); }
	public static void setAppID(string appleAppId) { Recorded.Add("setAppID " + appleAppId); }
	public static void init(string devKey) { Recorded.Add("init " + devKey); }
	public static void loadConversionData(string callbackObject) { Recorded.Add("loadConversionData " + callbackObject); }

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) {
		string values = eventValues == null ? "" : string.Join(",", eventValues.Select(p => p.Key + "=" + p.Value));
		Recorded.Add("trackRichEvent " + eventName + " " + values);
	}
}
