using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The addresses the game uses, as served by the endpoints list.
/// </summary>
public class EndpointsObject {
	public string gameServer;
	public string assetBundleLocation;
	public string jsonLocation;
	public string enviroment;
	public string analyticsServer;
}

/// <summary>
/// Fetches the endpoints list and hands it to the caller. On failure the callback is not called
/// and the error is logged, so Settings.serverAddress stays empty.
/// </summary>
public class EndpointManager : Singleton<EndpointManager> {
	/// <summary>Where the endpoints list is read from; the host points it at this machine.</summary>
	public static string endpointsUrl = "http://endpoints.example/endpoints.json";

	public IEnumerator Initialize(Action<string, EndpointsObject> onLoaded) {
		string url = endpointsUrl;
		WWW www = new WWW(url);
		yield return www;

		if (!string.IsNullOrEmpty(www.error)) {
			Debug.LogError("EndpointManager: could not load endpoints from " + url + ": " + www.error);
			yield break;
		}

		EndpointsObject endpoints = null;
		try {
			endpoints = JsonConvert.DeserializeObject<EndpointsObject>(www.text);
		}
		catch (Exception e) {
			Debug.LogError("EndpointManager: unreadable endpoints from " + url + ": " + e.Message);
		}
		www.Dispose();

		if (endpoints == null || string.IsNullOrEmpty(endpoints.gameServer)) {
			Debug.LogError("EndpointManager: endpoints from " + url + " name no game server");
			yield break;
		}

		if (onLoaded != null) {
			onLoaded(url, endpoints);
		}
	}
}
