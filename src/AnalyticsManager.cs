/*
 * Builds named analytics events from game actions and forwards them to Analytics. Each Do… method
 * builds a data dictionary, turning null strings into empty ones, and passes it to Send. Send
 * stamps the current area and, when a user is logged in, their ID and level, records the event in
 * Recorded and forwards a copy. Purchases that carry a transaction ID skip Send and go straight to
 * Analytics.sendPaymentEvent. The url given to SetUrl is only stored and exposed.
 */
using System.Collections.Generic;
using System.Linq;
using ServerObjects;

/// <summary>
/// Turns game events into analytics events (name + data) for Analytics. Each event is also kept
/// in Recorded; nothing is sent to the analytics server named by SetUrl.
/// </summary>
public class AnalyticsManager : Singleton<AnalyticsManager> {
	/// <summary>
	/// Entries hold the same dictionary that Send stamped, not a copy, while Analytics receives its
	/// own copy.
	/// </summary>
	public static readonly List<KeyValuePair<string, Dictionary<string, object>>> Recorded = new List<KeyValuePair<string, Dictionary<string, object>>>();

	/// <summary>Where the player is: "village" or the open menu's name.</summary>
	public string area = string.Empty;
	string m_Url = string.Empty;

	public string url { get { return m_Url; } }

	public void SetUrl(string url) {
		// null is stored as an empty string, so url never returns null.
		m_Url = url ?? string.Empty;
	}

	void Send(string eventName, Dictionary<string, object> data) {
		// Mutates the caller's dictionary. Any area, user_id or user_level key already in the data
		// is overwritten here.
		data["area"] = area;
		if (BlitzHelper.currentUser != null) {
			data["user_id"] = BlitzHelper.currentUser.ID;
			data["user_level"] = BlitzHelper.currentUser.GetLevel();
		}
		Recorded.Add(new KeyValuePair<string, Dictionary<string, object>>(eventName, data));
		Analytics.Instance.sendEvent(eventName, new Dictionary<string, object>(data));
	}

	public void DoEndpoints(string endpointsUrl, string assetBundleAddress, string serverAddress, string jsonAddress, string environment) {
		Send("endpoints", new Dictionary<string, object> {
			{ "endpoints_url", endpointsUrl }, { "assetbundle", assetBundleAddress }, { "game_server", serverAddress },
			{ "json", jsonAddress }, { "environment", environment }
		});
	}

	public void DoInstall() {
		Send("install", new Dictionary<string, object>());
	}

	public void DoSessionStart() {
		Send("session_start", new Dictionary<string, object>());
	}

	public void DoBattleStart(ServerObj_Response response, string context, string battleType, int battleOrOpponentID, IEnumerable<int> unitIDs, int staminaCost) {
		// units is a comma-joined list: IDs 3, 7 and 12 become "3,7,12", and a null list gives "".
		// success is false when there is no response.
		Send("battle_start", new Dictionary<string, object> {
			{ "context", context ?? string.Empty }, { "battle_type", battleType }, { "battle_id", battleOrOpponentID },
			{ "units", string.Join(",", (unitIDs ?? Enumerable.Empty<int>()).Select(x => x.ToString())) },
			{ "stamina_cost", staminaCost }, { "success", response != null && response.success }
		});
	}

	public void DoBattleEnd(ServerObj_Response response, bool playerWin, string context, int battleID = 0) {
		// battle_id takes the explicit argument first, then the response's battleID, then 0.
		// Passing 0 means the ID is taken from the response.
		Send("battle_end", new Dictionary<string, object> {
			{ "context", context ?? string.Empty }, { "win", playerWin }, { "battle_id", battleID != 0 ? battleID : (response != null ? response.battleID : 0) },
			{ "success", response != null && response.success }
		});
	}

	public void DoSideQuestStart(UserSideQuest quest, IEnumerable<int> unitIDs) {
		Send("side_quest_start", new Dictionary<string, object> {
			{ "quest_id", quest != null ? quest.ID : 0 }, { "side_quest_id", quest != null ? quest.sideQuestID : 0 },
			{ "units", string.Join(",", (unitIDs ?? Enumerable.Empty<int>()).Select(x => x.ToString())) }
		});
	}

	public void DoSideQuestEnd(UserSideQuest quest) {
		Send("side_quest_end", new Dictionary<string, object> {
			{ "quest_id", quest != null ? quest.ID : 0 }, { "side_quest_id", quest != null ? quest.sideQuestID : 0 }
		});
	}

	public void DoTutorialStep(string stepName, int stepNumber) {
		Send("tutorial_step", new Dictionary<string, object> { { "step_name", stepName }, { "step_number", stepNumber } });
	}

	/// <summary>A purchase, in game currency or real money; priceUSD is the dev reference price.</summary>
	public void PurchaseMade(string name, string productId, int quantity, double price, string currency, string transactionId = null, string analyticsContext = null, float priceUSD = 0f, float elapsedTime = 0f) {
		Dictionary<string, object> data = PurchaseData(name, productId, quantity, price, currency, transactionId, analyticsContext);
		// Added before the branch, so both paths below carry it.
		data["elapsed_time"] = elapsedTime;
		// Only store purchases carry a transaction; buys with game currency are plain events, so
		// they are not counted as payments.
		if (transactionId == null) {
			Send("purchase", data);
			return;
		}
		// The payment path bypasses Send, so only area is stamped here; user_id and user_level are
		// not added.
		data["area"] = area;
		Recorded.Add(new KeyValuePair<string, Dictionary<string, object>>("purchase", data));
		// The context also serves as the payment category, with null turned into an empty string.
		// The event name is always "purchase".
		Analytics.Instance.sendPaymentEvent(name, productId, quantity, price, currency, transactionId, analyticsContext ?? string.Empty, "purchase", priceUSD, new Dictionary<string, object>(data));
	}

	public void PurchaseFailed(string name, string productId, int quantity, double price, string currency, string transactionId = null, string analyticsContext = null) {
		Send("purchase_failed", PurchaseData(name, productId, quantity, price, currency, transactionId, analyticsContext));
	}

	static Dictionary<string, object> PurchaseData(string name, string productId, int quantity, double price, string currency, string transactionId, string context) {
		// A null transactionId becomes an empty string in this entry, so PurchaseMade has to test
		// the parameter, not this entry, to tell store purchases apart.
		return new Dictionary<string, object> {
			{ "item_name", name ?? string.Empty }, { "product_id", productId ?? string.Empty }, { "quantity", quantity },
			{ "price", price }, { "currency", currency ?? string.Empty }, { "transaction_id", transactionId ?? string.Empty },
			{ "context", context ?? string.Empty }
		};
	}
}
