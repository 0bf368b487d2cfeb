/*
 * Sends game commands to the server and folds the replies into the local player's state. Each
 * SendMSG_ wrapper packs its parameters with Args and calls Send. Send adds the saved user ID,
 * password and session ID, serializes everything as JSON and posts it through the SendWWWMessage
 * coroutine. ParseResponse always turns the reply into a response object. Successful replies then
 * go through ApplyResponse, which updates keys, currency, items, levels, pets, stamina, units,
 * quests, mail and PvP fields, and only after that does the caller's callback run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ServerObjects;
using UnityEngine;

/// <summary>
/// Talks to the game server: each message is a POST whose form field holds {"cmd": ..., args} with the
/// stored credentials; the reply is a ServerObj_Response, applied to the local player before the
/// caller's callback runs.
/// </summary>
public class ServerManager : Singleton<ServerManager> {

	/// <summary>
	/// Reads the server's 0/1, "true"/"false" and true/false alike.
	/// </summary>
	public class BoolConverter : JsonConverter {
		public override bool CanConvert(Type objectType) {
			// Registered only in ParseResponse, so it changes how replies are read, not how
			// requests are written.
			return objectType == typeof(bool) || objectType == typeof(bool?);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
			// null becomes false for bool and stays null for bool?.
			if (reader.TokenType == JsonToken.Null) return objectType == typeof(bool?) ? null : (object)false;
			if (reader.TokenType == JsonToken.Boolean) return (bool)reader.Value;
			// Any non-zero integer reads as true, so 2 is true.
			if (reader.TokenType == JsonToken.Integer) return Convert.ToInt64(reader.Value) != 0;
			// Strings and other tokens are compared as trimmed, lower-case invariant text; only
			// "1" and "true" count as true, so text such as "yes" reads as false.
			string s = Convert.ToString(reader.Value, System.Globalization.CultureInfo.InvariantCulture).Trim().ToLowerInvariant();
			return s == "1" || s == "true";
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			// Always writes a plain JSON true or false.
			writer.WriteValue((bool)value);
		}
	}

	/// <summary>A goal's new progress (0..1): a daily goal by its ActiveQuest.ID, an achievement by its id.</summary>
	public class GoalProgressObj {
		public int questID;
		public float progress;
		public string achievementID;

		/// <summary>
		/// achievementID is left null; set it directly when reporting an achievement.
		/// </summary>
		public GoalProgressObj(int questID, float progress) {
			this.questID = questID;
			this.progress = progress;
		}
	}

	/// <summary>
	/// Posts the json in the named form field to Settings.serverAddress and hands the raw reply to the
	/// callback; a failed request hands on an unsuccessful reply with the error.
	/// </summary>
	public void SendWWWMessage(string field, string json, string msgName, Action<string> callback) {
		StartCoroutine(DoSend(field, json, msgName, callback));
	}

	/// <summary>
	/// Runs as a coroutine on this singleton, so StopAllCoroutines in ClearData ends it before its
	/// callback runs.
	/// </summary>
	IEnumerator DoSend(string field, string json, string msgName, Action<string> callback) {
		WWWForm form = new WWWForm();
		form.AddField(field, json);
		WWW www = new WWW(Settings.serverAddress, form);
		yield return www;
		string text = www.text;
		// An error message or an empty body both count as failure.
		if (!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(text)) {
			Debug.LogError("ServerManager: " + msgName + " failed: " + www.error);
			// The callback always receives JSON. On failure it is a small object with success
			// false and the error text, or "empty reply" when there is no error message.
			text = JsonConvert.SerializeObject(new { success = false, error = www.error ?? "empty reply" });
		}
		if (callback != null) callback(text);
	}

	/// <summary>
	/// Credentials are written first and args afterwards, so an argument with the same key, such as
	/// "cmd" or "userID", replaces them.
	/// </summary>
	void Send(string cmd, Dictionary<string, object> args, Action<ServerObj_Response> callback) {
		var sendObj = new Dictionary<string, object>();
		sendObj["cmd"] = cmd;
		sendObj["userID"] = BlitzPlayerPrefs.GetInt("userID", 0);
		sendObj["pass"] = BlitzPlayerPrefs.GetString("userPass");
		sendObj["sessionID"] = BlitzPlayerPrefs.GetString("sessionID");
		if (args != null) foreach (var pair in args) sendObj[pair.Key] = pair.Value;
		// The command name also serves as the message name in failure logs.
		SendWWWMessage("json", JsonConvert.SerializeObject(sendObj), cmd, text => {
			ServerObj_Response resp = ParseResponse(text);
			if (!resp.success) Debug.LogWarning("ServerManager: " + cmd + " answered " + resp.error);
			else ApplyResponse(resp);
			if (callback != null) callback(resp);
		});
	}

	/// <summary>
	/// Empty containers come as "[]" like in the login reply, so they are read as null.
	/// </summary>
	public static ServerObj_Response ParseResponse(string text) {
		// Ignore leaves fields at their defaults wherever the reply holds null, including the
		// nulls made from "[]" below.
		JsonSerializerSettings settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
		settings.Converters.Add(new BoolConverter());
		ServerObj_Response resp;
		try {
			// The replacement works on the raw text, so every "[]" becomes null wherever it
			// appears.
			resp = JsonConvert.DeserializeObject<ServerObj_Response>(text.Replace("[]", "null"), settings);
		} catch (JsonException e) {
			// A malformed reply becomes an unsuccessful response carrying the parser's message
			// instead of throwing.
			resp = new ServerObj_Response { success = false, error = e.Message };
		}
		// DeserializeObject yields null for text such as "null", so callers never receive null.
		if (resp == null) resp = new ServerObj_Response { success = false, error = "empty reply" };
		// Keeps the reply as it was received, before the "[]" replacement.
		resp.rawJson = text;
		return resp;
	}

	/// <summary>
	/// Brings the local player in line with what the server reports it changed. Currency follows the
	/// totals the server reports; rewards shown to the player (curAdded) are credited by the menus that
	/// show them.
	/// </summary>
	void ApplyResponse(ServerObj_Response resp) {
		LocalUser user = BlitzHelper.currentUser;
		// With no logged-in user nothing is applied, though Send still runs the callback.
		if (user == null) return;
		if (resp.keysAdded != null) {
			// Adds to existing key counts; a key not yet held starts at 0.
			foreach (keyObj k in resp.keysAdded) AddCount(user.keys, k.keyID, k.quantity);
		}
		// Currency is only touched when the reply carries cur or currency.
		if (resp.cur != null || resp.currency != null) CurrencyManager.ApplyResponse(resp, "server");
		ItemManager.ApplyResponse(resp, "server");
		LevelManager.ApplyResponse(resp);
		PetManager.ApplyResponse(resp, "server");
		Singleton<StaminaManager>.Instance.ApplyResponse(resp, "server");
		Singleton<QuickLootStaminaManager>.Instance.ApplyResponse(resp, "server");
		// Only units the player doesn't already own are created here; units already present are
		// updated through unitData below.
		Character[] newUnits = resp.unitsAdded == null ? new Character[0] : resp.unitsAdded.Values.Where(u => !user.units.ContainsKey(u.unitID))
			.Select(u => Character.FromCharacter(GSCharacter.ByClassID(u.classID), u.exp, u.unitID, u.unitKeys, u.rank)).ToArray();
		if (newUnits.Length > 0) UnitManager.addUnits(newUnits, "server");
		if (resp.unitData != null) {
			UnitManager.UnitsAltered(resp.unitData, "server");
		}
		if (resp.unitsRemoved != null) {
			foreach (int unitID in resp.unitsRemoved) UnitManager.removeUnit(unitID, "server");
		}
		if (resp.unitExp != null) {
			UnitManager.UnitsExpAdded(resp.unitExp, "server");
		}
		if (resp.unitKeysAdded != null) {
			foreach (unitKeyAddObj k in resp.unitKeysAdded) UnitManager.addUnitKey(k.unitID, k.keyID, k.quantity, "server");
		}
		if (resp.dailyShopHero != null) user.dailyShopHero = resp.dailyShopHero;
		if (resp.dailyHeroPiecesNew != null) user.dailyHeroPiecesNew = resp.dailyHeroPiecesNew;
		if (resp.activeQuests != null) user.activeQuests = resp.activeQuests;
		if (resp.mail != null) MailManager.mail = resp.mail;
		// A negative trophy count or a non-positive reset time means the reply carries no value.
		if (resp.numTrophies >= 0) user.pvpTrophies = resp.numTrophies;
		if (resp.pvpChestResetTS > 0) user.pvpChestResetTS = resp.pvpChestResetTS;
	}

	static void AddCount(Dictionary<int, int> counts, int id, int quantity) {
		int have;
		// TryGetValue leaves have at 0 for a new id. Example: counts {5: 2} with id 5 and quantity
		// 3 gives 5, while id 9 gives 3.
		counts.TryGetValue(id, out have);
		counts[id] = have + quantity;
	}

	static Dictionary<string, object> Args(params object[] pairs) {
		var args = new Dictionary<string, object>();
		// Reads pairs as key, then value: Args("a", 1, "b") gives {a: 1} and drops the unpaired
		// "b". A key that isn't a string throws InvalidCastException.
		for (int i = 0; i + 1 < pairs.Length; i += 2) args[(string)pairs[i]] = pairs[i + 1];
		return args;
	}

	/// <summary>
	/// Drops the requests in flight: their callbacks are not called.
	/// </summary>
	public void ClearData() {
		// Every DoSend runs as a coroutine here, so dropped requests skip parsing, ApplyResponse
		// and the callback.
		StopAllCoroutines();
	}

	public override void Reset() {
		ClearData();
	}

	// --- account ---

	public void SendMSG_checkLinkedAccounts(string platform, string platformID, Action<ServerObj_Response> callback) {
		Send("checkLinkedAccounts", Args("platform", platform, "platformID", platformID), callback);
	}

	public void SendMSG_removeSocialLink(string platform, string platformID, int userID, string password, Action<ServerObj_Response> callback) {
		// The linked account's credentials travel as linkedUserID and linkedPass, separate from
		// the sender's userID and pass that Send adds.
		Send("removeSocialLink", Args("platform", platform, "platformID", platformID, "linkedUserID", userID, "linkedPass", password), callback);
	}

	public void SendMSG_changeAccountName(string name, Action<ServerObj_Response> callback) {
		Send("changeAccountName", Args("name", name), callback);
	}

	public void SendMSG_giveUserExp(long exp) {
		// Sent without a callback, but Send still applies a successful reply.
		Send("giveUserExp", Args("exp", exp), null);
	}

	/// <summary>
	/// With addLocally the key counts for the player at once, before the server answers.
	/// </summary>
	public void SendMSG_addKey(int keyID, bool addLocally) {
		// Wraps the key in a one-element array, so it follows exactly the same path as addKeys.
		SendMSG_addKeys(new[] { keyID }, addLocally);
	}

	public void SendMSG_addKeys(int[] keyIDs, bool addLocally) {
		if (addLocally && BlitzHelper.currentUser != null) {
			// Each listed ID adds 1, so an ID listed twice counts twice.
			foreach (int k in keyIDs) AddCount(BlitzHelper.currentUser.keys, k, 1);
		}
		Send("addKeys", Args("keys", keyIDs), null);
	}

	// --- village, shop, timers ---

	/// <summary>unitID: the hero the recipe works on (a rank-up, a skill upgrade); -10 for none.</summary>
	public void SendMSG_villageCraft(int craftingID, string source, int unitID, Action<ServerObj_Response> callback) {
		Send("villageCraft", Args("craftingID", craftingID, "source", source, "unitID", unitID), callback);
	}

	public void SendMSG_storeBuyDailyHero(int classID, int quantity, Action<ServerObj_Response> callback) {
		Send("storeBuyDailyHero", Args("classID", classID, "quantity", quantity), callback);
	}

	public void SendMSG_validateIAP(string productID, string receipt, Action<ServerObj_Response> callback) {
		Send("validateIAP", Args("productID", productID, "receipt", receipt), callback);
	}

	public void SendMSG_doResetableAction(ResetTimerManager.ResetType type, Action<ServerObj_Response> callback) {
		// The enum is sent as its integer value.
		Send("doResetableAction", Args("type", (int)type), callback);
	}

	public void SendMSG_scheduleRichIOSNotification(int periodSeconds, string text, string image, Action<ServerObj_Response> callback) {
		Send("scheduleRichIOSNotification", Args("period", periodSeconds, "text", text, "image", image), callback);
	}

	public void SendMSG_cancelRichIOSNotification(string msgID, Action<ServerObj_Response> callback) {
		Send("cancelRichIOSNotification", Args("msgID", msgID), callback);
	}

	public void SendMSG_getMail(Action<ServerObj_Response> callback) {
		Send("getMail", null, callback);
	}

	// --- quests ---

	public void SendMSG_getDailyQuests(Action<ServerObj_Response> callback) {
		Send("getDailyQuests", null, callback);
	}

	public void SendMSG_setDailyGoalProgress(GoalProgressObj[] progress, Action<ServerObj_Response> callback) {
		// Each goal is serialized with its public questID, progress and achievementID fields.
		Send("setDailyGoalProgress", Args("progress", progress), callback);
	}

	public void SendMSG_getSideQuests(Action<ServerObj_Response> callback) {
		Send("getSideQuests", null, callback);
	}

	public void SendMSG_getSideQuestsToPickFrom(Action<ServerObj_Response> callback) {
		Send("getSideQuestsToPickFrom", null, callback);
	}

	public void SendMSG_refreshQuestsToPickFrom(Action<ServerObj_Response> callback) {
		Send("refreshQuestsToPickFrom", null, callback);
	}

	public void SendMSG_acceptSideQuest(int userSideQuestID, int[] unitIDs, float itemScore, int slot, Action<ServerObj_Response> callback) {
		Send("acceptSideQuest", Args("sideQuestID", userSideQuestID, "unitIDs", unitIDs, "itemScore", itemScore, "slot", slot), callback);
	}

	public void SendMSG_hurrySideQuest(int userSideQuestID, Action<ServerObj_Response> callback) {
		Send("hurrySideQuest", Args("sideQuestID", userSideQuestID), callback);
	}

	public void SendMSG_completeSideQuest(int userSideQuestID, Action<ServerObj_Response> callback) {
		Send("completeSideQuest", Args("sideQuestID", userSideQuestID), callback);
	}

	public void SendMSG_collectSideQuest(int userSideQuestID, Action<ServerObj_Response> callback) {
		Send("collectSideQuest", Args("sideQuestID", userSideQuestID), callback);
	}

	// --- battles ---

	public void SendMSG_quickLoot(int battleID, Action<ServerObj_Response> callback) {
		Send("quickLoot", Args("battleID", battleID), callback);
	}

	public void SendMSG_battleStart(int battleID, List<int> unitIDs, Action<ServerObj_Response> callback) {
		// The list is serialized as a JSON array under unitIDs.
		Send("battleStart", Args("battleID", battleID, "unitIDs", unitIDs), callback);
	}

	public void SendMSG_battleOver(FriendshipObj[] friendships, Action<ServerObj_Response> callback) {
		// The battle ID and result come from BattleInitData, not from parameters.
		Send("battleOver", Args("battleID", BattleInitData.GetBattleID(), "won", BattleInitData.lastBattleWon, "friendships", friendships), callback);
	}

	// --- pvp ---

	public void SendMSG_pvpGetOpponents(Action<ServerObj_Response> callback) {
		Send("pvpGetOpponents", null, callback);
	}

	public void SendMSG_pvpRefreshOpponents(Action<ServerObj_Response> callback) {
		Send("pvpRefreshOpponents", null, callback);
	}

	public void SendMSG_pvpSetPVPDefender(int[] unitIDs, int[] unitPowers) {
		// Sent without a callback; only ApplyResponse sees the reply.
		Send("pvpSetPVPDefender", Args("unitIDs", unitIDs, "powers", unitPowers), null);
	}

	public void SendMSG_pvpStartMatch(int opponentID, Action<ServerObj_Response> callback) {
		Send("pvpStartMatch", Args("oppID", opponentID), callback);
	}

	public void SendMSG_pvpEndMatch(int pvpID, int opponentID, bool playerWin, List<object> heroStates, List<object> enemyStates, object extra, Action<ServerObj_Response> callback) {
		// The opponent goes out under the key oppID, as in pvpStartMatch.
		Send("pvpEndMatch", Args("pvpID", pvpID, "oppID", opponentID, "won", playerWin, "heroStates", heroStates, "enemyStates", enemyStates), callback);
	}

	public void SendMSG_pvpGetBrawl(Action<ServerObj_Response> callback) {
		Send("pvpGetBrawl", null, callback);
	}

	public void SendMSG_pvpGetLogs(Action<ServerObj_Response> callback) {
		Send("pvpGetLogs", null, callback);
	}
}
