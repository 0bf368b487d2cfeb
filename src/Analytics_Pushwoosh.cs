using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Integrate Pushwoosh analytics.
/// </summary>
public class Analytics_Pushwoosh : Singleton<Analytics_Pushwoosh>
{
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
		// Only the name, price and currency are sent, and it is sent for every price, including
		// zero.
		Pushwoosh.Instance.SendPurchase(productName, price, currency);
	}
}
