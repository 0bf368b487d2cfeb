using System.Collections.Generic;
using System.Linq;

using KHD;

using UnityEngine;

using Newtonsoft.Json;

/// <summary>
/// Integrate Flurry analytics.
/// </summary>
public class Analytics_Flurry : Singleton<Analytics_Flurry>
{
	/// <summary>
	/// Keys for Flurry Analytics dashboard.
	/// </summary>
    private const string androidKey = "YOUR_FLURRY_ANDROID_KEY";
    private const string iosKey = "YOUR_FLURRY_IOS_KEY";

    public void Start()
    {
		//StartSession and sets up the analytics
		Singleton<FlurryAnalytics>.Instance.StartSession(iosKey, androidKey, true);
        Singleton<FlurryAnalytics>.Instance.SetDebugLogEnabled(true);
        Singleton<FlurryAnalytics>.Instance.replicateDataToUnityAnalytics = true;
        Singleton<FlurryAnalytics>.Instance.SetAppVersion(Application.version);
    }

	/// <summary>
	/// Sends the event.
	/// </summary>
	/// <param name="eventName">Event name.</param>
	/// <param name="data">Data.</param>
	/// <param name="metrics">Metrics.</param>
	/// <param name="attributes">Attributes.</param>
    public void sendEvent(string eventName, Dictionary<string, object> data, Dictionary<string, object> metrics, Dictionary<string, object> attributes)
    { 
		// This is the caller's own dictionary, not a copy, so writing days_since_install changes
		// the caller's data.
		var combinedData = data; // metrics from battle results

		// Add additional common metrics
		if (metrics.ContainsKey("days_since_install"))
		{
			// Added first so this metric is among the first entries and is likely kept when only
			// eight are sent.
			combinedData["days_since_install"] = metrics["days_since_install"];
		}

		// Add the other common attributes if they haven't been defined yet, otherwise already defined attributes will be overwritten
		combinedData = combinedData.Concat(attributes.Where(x => !combinedData.ContainsKey(x.Key))).ToDictionary(d => d.Key, d => d.Value);
		// Add common metrics if they haven't been defined yet, otherwise already defined metrics will be overwritten
		combinedData = combinedData.Concat(metrics.Where(x => !combinedData.ContainsKey(x.Key))).ToDictionary(d => d.Key, d => d.Value);

		// Sets user id
		if (BlitzHelper.currentUser != null)
		{
			FlurryAnalytics.Instance.SetUserId(BlitzHelper.currentUser.ID.ToString());
		}

		// Only the first eight entries are sent, in enumeration order, so data entries come before
		// attributes and metrics. A null value is sent as an empty string.
		sendEvent8Max(eventName, combinedData.Take(8).ToDictionary(x => x.Key, x => x.Value == null ? string.Empty : x.Value.ToString()));
    }

	/// <summary>
	/// Sends only 8 attributes on current Flurry API.
	/// </summary>
	/// <param name="eventName">Event name.</param>
	/// <param name="data">Data.</param>
	private void sendEvent8Max(string eventName, Dictionary<string, string> data)
	{ 
        // The dictionary passed here already holds at most eight string values.
        FlurryAnalytics.Instance.LogEventWithParameters(eventName, data);
			
		Debug.Log ("<color=#800080FF>Sending Flurry Analytics event: " + eventName + "</color>\n" + JsonConvert.SerializeObject(data, Formatting.Indented));
	}

	/// <summary>
	/// Sends the payment event.
	/// </summary>
	/// <param name="productName">Product name.</param>
	/// <param name="productId">Product identifier.</param>
	/// <param name="quantity">Quantity.</param>
	/// <param name="price">Price.</param>
	/// <param name="currency">Currency.</param>
	/// <param name="transactionId">Transaction identifier.</param>
	/// <param name="category">Category.</param>
	/// <param name="eventName">Event name.</param>
	/// <param name="priceUSD">Price U. S. D.</param>
	/// <param name="data">Data.</param>
	/// <param name="metrics">Metrics.</param>
	/// <param name="commonData">Common data.</param>
	public void sendPaymentEvent(string productName, string productId, int quantity, double price, string currency, string transactionId, string category, string eventName, float priceUSD, Dictionary<string, object> data, Dictionary<string, object> metrics, Dictionary<string, object> commonData)
	{
		// Uses the Android-only call, so iOS builds get no payment record from this line, only the
		// event below.
		FlurryAnalyticsAndroid.LogPayment(productName, productId, quantity, price, currency, transactionId, null);

		// Record the event with default parameters!
		sendEvent(eventName, data, metrics, commonData);
	}
}
