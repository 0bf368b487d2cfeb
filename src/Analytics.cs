/*
 * Fans each analytics event out to separate adapters, adding per-event metrics and shared
 * attributes to the caller's data. sendEvent and sendPaymentEvent both replace null data with an
 * empty dictionary and log a copy into the static Recorded list. Each adapter then gets its own
 * fresh dictionaries, so no adapter can change what another adapter or the caller sees. Flurry
 * alone gets filtered copies without null values. Common attributes stay across events until they
 * are overwritten through UpdateCommonAttribute or the exposed CommonAttributes dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Analytics dispatcher: keeps the common attributes and metrics and hands every event to the
/// adapters (AWS and Flurry for events; all four for payments). Recorded keeps each event given.
/// </summary>
public class Analytics : Singleton<Analytics> {
	/// <summary>
	/// Static, so every instance shares it, in call order. Each entry holds a copy of the event
	/// data taken before metrics and attributes are attached.
	/// </summary>
	public static readonly List<KeyValuePair<string, Dictionary<string, object>>> Recorded = new List<KeyValuePair<string, Dictionary<string, object>>>();

	readonly Dictionary<string, object> m_CommonAttributes = new Dictionary<string, object>();

	public IDictionary<string, object> CommonAttributes { get { return m_CommonAttributes; } }

	public void UpdateCommonAttribute(string key, object value) {
		// Indexer assignment adds or overwrites a key. A null value is kept: AWS receives it as
		// null and Flurry drops it.
		m_CommonAttributes[key] = value;
	}

	/// <summary>Metrics sent with every event: days since the account was made, once logged in.</summary>
	Dictionary<string, object> CommonMetrics() {
		Dictionary<string, object> metrics = new Dictionary<string, object>();
		// Without a logged-in user, or with a zero or negative creation time, the metric is left
		// out and events carry an empty metrics dictionary.
		if (BlitzHelper.currentUser != null && BlitzHelper.currentUser.creationTimestamp > 0) {
			long seconds = DBTimeHelper.GetCurrentDBTimestamp() - BlitzHelper.currentUser.creationTimestamp;
			// Example: creation 1,000,000 and now 1,900,000 gives 900,000 seconds, which integer
			// division turns into 10 whole days. A current time earlier than creation gives a
			// negative count, which Math.Max clamps to 0.
			metrics["days_since_install"] = (int)Math.Max(0, seconds / 86400);
		}
		return metrics;
	}

	public void sendEvent(string eventName, Dictionary<string, object> data) {
		// With null data the event still goes out, carrying only metrics and attributes.
		data = data ?? new Dictionary<string, object>();
		Dictionary<string, object> metrics = CommonMetrics();
		Recorded.Add(new KeyValuePair<string, Dictionary<string, object>>(eventName, new Dictionary<string, object>(data)));

		Analytics_AWS.Instance.sendEvent(eventName, new Dictionary<string, object>(data), new Dictionary<string, object>(metrics), new Dictionary<string, object>(m_CommonAttributes));
		// Flurry turns every value into text, so entries without a value are left out.
		Analytics_Flurry.Instance.sendEvent(eventName, NonNull(data), NonNull(metrics), NonNull(m_CommonAttributes));
	}

	public void sendPaymentEvent(string productName, string productId, int quantity, double price, string currency, string transactionId, string category, string eventName, float priceUSD, Dictionary<string, object> data) {
		data = data ?? new Dictionary<string, object>();
		// Metrics are computed once per event, so every adapter sees the same day count.
		Dictionary<string, object> metrics = CommonMetrics();
		Recorded.Add(new KeyValuePair<string, Dictionary<string, object>>(eventName, new Dictionary<string, object>(data)));

		Analytics_AWS.Instance.sendPaymentEvent(productName, productId, quantity, price, currency, transactionId, category, eventName, priceUSD, new Dictionary<string, object>(data), new Dictionary<string, object>(metrics), new Dictionary<string, object>(m_CommonAttributes));
		Analytics_Flurry.Instance.sendPaymentEvent(productName, productId, quantity, price, currency, transactionId, category, eventName, priceUSD, NonNull(data), NonNull(metrics), NonNull(m_CommonAttributes));
		Analytics_AppsFlyer.Instance.sendPaymentEvent(productName, productId, quantity, price, currency, transactionId, category, eventName, priceUSD, new Dictionary<string, object>(data), new Dictionary<string, object>(metrics), new Dictionary<string, object>(m_CommonAttributes));
		Analytics_Pushwoosh.Instance.sendPaymentEvent(productName, productId, quantity, price, currency, transactionId, category, eventName, priceUSD, new Dictionary<string, object>(data), new Dictionary<string, object>(metrics), new Dictionary<string, object>(m_CommonAttributes));
	}

	static Dictionary<string, object> NonNull(Dictionary<string, object> d) {
		// Builds a new dictionary and never modifies the source.
		return d.Where(x => x.Value != null).ToDictionary(x => x.Key, x => x.Value);
	}
}
