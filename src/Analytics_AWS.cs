using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Amazon;
using Amazon.CognitoIdentity;
using Amazon.MobileAnalytics.MobileAnalyticsManager;
using Amazon.MobileAnalytics.Model;
using Amazon.Runtime;

using Newtonsoft.Json;

/// <summary>
/// Integrate Amazon analytics.
/// </summary>
public class Analytics_AWS : Singleton<Analytics_AWS>
{
	/// <summary>
	/// Set only in Awake; every other method checks or assumes it before use, so anything called
	/// before Awake sees null.
	/// </summary>
	MobileAnalyticsManager analyticsManager;

	void Awake()
	{
		// Must run before the manager is created, since the AWS Unity SDK needs its initializer on
		// a live GameObject.
		UnityInitializer.AttachToGameObject(gameObject);

		// calling into GOCA, this will always return the same instance
		Debug.Log("aws app id YOUR_AWS_MOBILE_ANALYTICS_APP_ID");
		// GetOrCreateInstance returns the same manager for the same app id, so a second Awake does
		// not open a second session.
		analyticsManager = MobileAnalyticsManager.GetOrCreateInstance("YOUR_AWS_MOBILE_ANALYTICS_APP_ID", new CognitoAWSCredentials("YOUR_COGNITO_IDENTITY_POOL_ID", RegionEndpoint.USEast1), RegionEndpoint.USEast1);

		// add an event listener to get notified of any errors that
		// occurred while running the MobileAnalyticsManager
		analyticsManager.MobileAnalyticsErrorEvent += AnalyticsManager_MobileAnalyticsErrorEvent;
	}

	void AnalyticsManager_MobileAnalyticsErrorEvent(object sender, MobileAnalyticsErrorEventArgs e)
	{
		// Undelivered events are joined as JSON, one per line, so a failed batch can be read from
		// the log; a null exception or list adds an empty string.
		Debug.LogError("Amazon analytics error: " + e.ErrorMessage + "\nClass: " + e.ClassName + "\nException: " + (e.Exception != null ? e.Exception.ToString() : string.Empty) + "\nUndelivered Events: " + (e.UndeliveredEvents != null ? e.UndeliveredEvents.Aggregate(string.Empty, (s, ue) => s + "\n" + ue.MarshallToJson()) : string.Empty));
	}

	/// <summary>
	/// Adds the event.
	/// </summary>
	/// <param name="eventName">Name of the event.</param>
	/// <param name="data">Data.</param>
	public void sendEvent(string eventName, Dictionary<string, object> data, Dictionary<string, object> metrics, Dictionary<string, object> commonData)
    {
		// Each null check returns without recording anything, so one missing dictionary drops the
		// whole event rather than sending part of it.
		if (data == null) {
			Debug.LogError ("Analytics_AWS.sendEvent: Data parameter is null.");
			return;
		}

		if (metrics == null) {
			Debug.LogError ("Analytics_AWS.sendEvent: Metrics parameter is null.");
			return;
		}

		if (commonData == null) {
			Debug.LogError ("Analytics_AWS.sendEvent: Common data parameter is null.");
			return;
		}

		if (eventName == null) {
			Debug.LogError ("Analytics_AWS.sendEvent: Event name is null.");
			return;
		}

		if (analyticsManager == null) {
			Debug.LogError ("Analytics_AWS.sendEvent: Analytics manager is null.");
			return;
		}

        // we can use GOCA now that calling it returns a valid instance
        var recordMe = new CustomEvent(eventName);

		// add the common data first
		foreach(string key in commonData.Keys) {
			// Null values are skipped because only metrics may be null on a custom event; the key
			// is then absent from the record.
			if (commonData [key] == null) {
				continue;		// this can't be sent to Amazon as an "attribute", only metrics can be null
			}

			recordMe.AddAttribute (key, commonData [key].ToString ());
		}
          
		// add the event specific attributes next
        foreach (string key in data.Keys)
        {
			if (data[key] == null) {
				continue;		// this can't be sent to Amazon as an "attribute", only metrics can be null
			}

			// Numeric values become double metrics and everything else becomes a string attribute,
			// so a number stored as text stays an attribute.
			if (data[key].IsNumber()) {
				recordMe.AddMetric (key, System.Convert.ToDouble (data [key]));
			} else {
				recordMe.AddAttribute (key, data [key].ToString ());
			}
        }

		// add the event specific metrics next
		foreach (string key in metrics.Keys)
		{
			if (metrics[key] == null) {
				continue;		// this can't be sent to Amazon as an "attribute", only metrics can be null
			}

			// Same split as for data, so a non-numeric entry in metrics is still sent as an
			// attribute.
			if (metrics[key].IsNumber()) {
				recordMe.AddMetric (key, System.Convert.ToDouble (metrics [key]));
			} else {
				recordMe.AddAttribute (key, metrics [key].ToString ());
			}
		}

		// Serializes the whole record on every call, which costs time even when logging is not
		// read.
		Debug.Log ("<color=#800080FF>Sending Amazon Analytics event: " + eventName + "</color>\n" + JsonConvert.SerializeObject(recordMe, Formatting.Indented));
		analyticsManager.RecordEvent(recordMe);
    }

	public void sendPaymentEvent(string productName, string productId, int quantity, double price, string currency, string transactionId, string category, string eventName, float priceUSD, Dictionary<string, object> data, Dictionary<string, object> commonMetrics, Dictionary<string, object> commonData)
	{
		Debug.Log ("send aws payment... ");
		var createMonetizationRecord = new MonetizationEvent();
		createMonetizationRecord.Quantity = quantity;
		createMonetizationRecord.ItemPrice = price;
		createMonetizationRecord.ProductId = productId;

		// ItemPriceFormatted does literally nothing, according to this (https://s3.amazonaws.com/aws-mobileanalytics-unity/AWS-Mobile-Analytics-Unity-API-Guide.pdf), just set it with the USD price for formality
		createMonetizationRecord.ItemPriceFormatted = "$" + priceUSD;

		// right now this is only purchases from the store so we have to explicitly set this to Google (the class defaults it to Amazon if you don't touch the "Store" variable)
		createMonetizationRecord.Store = "Google";
		createMonetizationRecord.TransactionId = transactionId;
		createMonetizationRecord.Currency = currency;

		//exclude rewarded ads
		if (priceUSD > 0f) {
			// Only prices above zero are recorded, so a rewarded ad with priceUSD 0 never reaches
			// the monetization stream, but its custom event below is still sent.
			analyticsManager.RecordEvent (createMonetizationRecord);
		}
		Debug.Log ("<color=#800080FF>Sending Amazon Analytics monetization event: " + eventName + "</color>\n" + JsonConvert.SerializeObject(createMonetizationRecord, Formatting.Indented));

		// The custom event is sent whatever the price, with commonMetrics passed in the metrics
		// slot.
		sendEvent(eventName, data, commonMetrics, commonData);
	}

	private void OnApplicationFocus(bool focus)
	{
		// Focus can change before Awake has set the manager, hence the null check.
		if (analyticsManager != null) {
			if (focus) {
				analyticsManager.ResumeSession ();
			} else {
				analyticsManager.PauseSession ();
			}
		}
	}
}
