using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// Integrate AppsFlyer.
/// </summary>
public class AppsFlyerManager : Singleton<AppsFlyerManager>
{
	//for those who missed the attention message when a developer tries to change the callback object name at the AppsFlyerConfig inspector
	//do not change the name
	public class ConversionData
	{
		/// <summary>
		/// Field names match the keys in the JSON the callback delivers; renaming them stops them
		/// being filled.
		/// </summary>
		public string media_source;
		public string campaign;
	}

	/// <summary>
	/// The token sent.
	/// </summary>
	private bool tokenSent = false;

	/// <summary>
	/// The conversion data.
	/// </summary>
	public ConversionData conversionData;

	/// <summary>
	/// Start()
	/// </summary>
	void Start()
	{
		// Lets the SDK callbacks arrive while the app is not in front.
		Application.runInBackground = true;
		DontDestroyOnLoad (this);

		AppsFlyer.setIsDebug (true);
		AppsFlyer.setAppsFlyerKey ("YOUR_APPSFLYER_DEV_KEY");
		AppsFlyer.setAppID ("YOUR_APPSFLYER_APP_ID");
		AppsFlyer.init ("YOUR_APPSFLYER_DEV_KEY");

		// The string must equal this GameObject's name, because the SDK sends the callbacks by
		// object name.
		AppsFlyer.loadConversionData ("AppsFlyerManager"); //Callback object name, allow to get the conversion data in a callback. (This method must be called after init())
	}

	/// <summary>
	/// Backs the button pressed send to background.
	/// </summary>
	public void back_button_pressed_send_to_background ()
	{
		// Does nothing unless called from a per-frame loop, since GetKeyDown is true for one frame
		// only.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			AndroidJavaObject activity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject> ("currentActivity");
			activity.Call<bool> ("moveTaskToBack", true);
		}
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
	}

	/// <summary>
	/// Raises the did receive conversion data event.
	/// </summary>
	/// <param name="conversionDataJson">Conversion data json.</param>
	public void didReceiveConversionData(string conversionDataJson)
	{
		Debug.Log("AppsFlyerTrackerCallbacks:: got conversion data = " + conversionDataJson);

		// A plain substring test, so any JSON that contains "Non" anywhere is logged as
		// non-organic.
		if (conversionDataJson.Contains ("Non")) {
			Debug.Log ("Non-Organic Install");
		} else {
			Debug.Log ("Organic Install");
		}

		// Parse data
		JsonSerializerSettings settings = new JsonSerializerSettings ();
		// Ignores nulls so a missing media_source or campaign leaves that field null without an
		// error.
		settings.NullValueHandling = NullValueHandling.Ignore;

		try {
			conversionData = JsonConvert.DeserializeObject<ConversionData> (conversionDataJson, settings);
		} catch (System.Exception error) {
			// On a parse failure the earlier conversionData is kept, which is null if nothing was
			// parsed before.
			Debug.LogWarning ("Couldn't parse the conversion data into an object: "+ error.Message);
		}
	}

	/// <summary>
	/// Raises the did receive conversion data with error event.
	/// </summary>
	/// <param name="error">Error.</param>
	public void didReceiveConversionDataWithError(string error)
	{
		Debug.Log("AppsFlyerTrackerCallbacks:: got conversion data error = " + error);
	}

	/// <summary>
	/// Raises the app open attribution event.
	/// </summary>
	/// <param name="validateResult">Validate result.</param>
	public void onAppOpenAttribution(string validateResult)
	{
		Debug.Log("AppsFlyerTrackerCallbacks:: got onAppOpenAttribution  = " + validateResult);
	}

	/// <summary>
	/// Raises the app open attribution failure event.
	/// </summary>
	/// <param name="error">Error.</param>
	public void onAppOpenAttributionFailure(string error)
	{
		Debug.Log("AppsFlyerTrackerCallbacks:: got onAppOpenAttributionFailure error = " + error);
	}
}
