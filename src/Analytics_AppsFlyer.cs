using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Integrate AppsFlyer.
/// </summary>
public class Analytics_AppsFlyer : Singleton<Analytics_AppsFlyer>
{
	/// <summary>
	/// Start()
	/// </summary>
	void Start()
	{
		Object.DontDestroyOnLoad(gameObject);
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
	/// <param name="commonMetrics">Common metrics.</param>
	/// <param name="commonData">Common data.</param>
	public void sendPaymentEvent(string productName, string productId, int quantity, double price, string currency, string transactionId, string category, string eventName, float priceUSD, Dictionary<string, object> data, Dictionary<string, object> commonMetrics, Dictionary<string, object> commonData)
	{
		// All values are strings; price+"" gives the culture-dependent text of the double, for
		// example 4.99 becomes "4.99".
		Dictionary<string, string> revenue = new Dictionary<string, string> ();

		revenue.Add("af_revenue",price+"");
		revenue.Add("af_content_type",productName);
		revenue.Add("af_content_id",productId);
		revenue.Add("af_currency",currency);

		//exclude rewarded ads
		if (priceUSD > 0f) {
			// Purchases with priceUSD 0 are skipped, so rewarded ads are not counted as revenue.
			AppsFlyer.trackRichEvent ("af_purchase", revenue);
		}
	}
}
