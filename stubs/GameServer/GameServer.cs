// Stand-in for the game's server: a plain HTTP server on 127.0.0.1 (in-process) that answers the game's
// ServerManager. It keeps each user in memory and in a JSON file under its data folder, and answers by
// plain rules from the request, the stored user and the game's own tables in data/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer {
	public class Unit {
		public int unitID;
		public int classID;
		public int exp;
		public int level = 1;
		public int rank = 1;
		public string name;
		public Dictionary<int, int> unitKeys = new Dictionary<int, int>();
	}

	// A stored user; each area's file adds the state it keeps (partial).
	public partial class User {
		public int userID;
		public string pass;
		public string username;
		public long exp;
		public Dictionary<int, long> currency = new Dictionary<int, long>();
		public Dictionary<int, int> items = new Dictionary<int, int>();
		public Dictionary<int, int> keys = new Dictionary<int, int>();
		public Dictionary<int, Unit> units = new Dictionary<int, Unit>();
		public Dictionary<string, string> socialLinks = new Dictionary<string, string>();
		public int numTrophies;
		public int pvpDailyWins;
		public long pvpChestResetTS;
		public long creationTimestamp;
		public string abTest = "A";
		public int logins;
		public Dictionary<int, long> resetTimers = new Dictionary<int, long>();
	}

	// Names the cmd a method of the server answers: string Method(User user, JObject msg).
	[AttributeUsage(AttributeTargets.Method)]
	public class CmdAttribute : Attribute {
		public readonly string Name;
		public CmdAttribute(string name) { Name = name; }
	}

	// Names the path (a GET page) a method of the server answers: string Method().
	[AttributeUsage(AttributeTargets.Method)]
	public class PageAttribute : Attribute {
		public readonly string Path;
		public PageAttribute(string path) { Path = path; }
	}

	// Each area's cmds are in a file of their own beside this one (partial), found by their [Cmd].
	public partial class Server : IDisposable {
		readonly string m_DataFolder;
		readonly string m_GameData;
		readonly Dictionary<int, User> m_Users = new Dictionary<int, User>();
		readonly object m_Lock = new object();
		HttpListener m_Listener;
		Thread m_Thread;

		public string Url { get; private set; }
		public string GameUrl { get { return Url + "game"; } }
		public string EndpointsUrl { get { return Url + "endpoints"; } }
		// Every cmd answered, in order (tests read it).
		public readonly List<string> Commands = new List<string>();

		// dataFolder: where users are kept; gameData: the game's data/ folder (tables, bundles).
		public Server(string dataFolder, string gameData) {
			m_DataFolder = Path.GetFullPath(dataFolder);
			m_GameData = Path.GetFullPath(gameData);
			Directory.CreateDirectory(m_DataFolder);
			foreach (string f in Directory.GetFiles(m_DataFolder, "user_*.json")) {
				User u = JsonConvert.DeserializeObject<User>(File.ReadAllText(f));
				if (u != null) m_Users[u.userID] = u;
			}
		}

		public User GetUser(int userID) {
			lock (m_Lock) { User u; return m_Users.TryGetValue(userID, out u) ? u : null; }
		}
		public int UserCount { get { lock (m_Lock) return m_Users.Count; } }

		public void Start() {
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Url = "http://127.0.0.1:" + port + "/";
			s_StartMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - (long)(UnityEngine.Time.realtimeSinceStartup * 1000.0);
			m_Listener = new HttpListener();
			m_Listener.Prefixes.Add(Url);
			m_Listener.Start();
			m_Thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
			m_Thread.Start();
		}

		public void Dispose() {
			try { m_Listener?.Stop(); m_Listener?.Close(); } catch (ObjectDisposedException) { }
		}

		void Serve() {
			while (m_Listener != null && m_Listener.IsListening) {
				HttpListenerContext ctx;
				try { ctx = m_Listener.GetContext(); } catch (Exception) { return; }
				string reply;
				try {
					reply = Handle(ctx.Request);
				} catch (Exception e) {
					reply = Fail("server error: " + e.Message);
				}
				byte[] bytes = Encoding.UTF8.GetBytes(reply);
				ctx.Response.ContentType = "application/json";
				ctx.Response.ContentLength64 = bytes.Length;
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
				ctx.Response.Close();
			}
		}

		string Handle(HttpListenerRequest req) {
			string path = req.Url.AbsolutePath.Trim('/');
			if (path == "endpoints") return JsonConvert.SerializeObject(Endpoints());
			MethodInfo page = typeof(Server).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic).FirstOrDefault(m => m.GetCustomAttribute<PageAttribute>()?.Path == path);
			if (page != null) return (string)page.Invoke(this, null);
			if (path != "game") return Fail("unknown path " + path);
			string body;
			using (var reader = new StreamReader(req.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
			string json = HttpUtility.ParseQueryString(body)["json"];
			if (json == null) return Fail("no json field");
			JObject msg = JObject.Parse(json);
			string cmd = (string)msg["cmd"];
			lock (m_Lock) {
				Commands.Add(cmd);
				return Dispatch(cmd, msg);
			}
		}

		object Endpoints() {
			return new {
				gameServer = GameUrl,
				assetBundleLocation = new Uri(Path.Combine(m_GameData, "AssetBundles") + Path.DirectorySeparatorChar).AbsoluteUri,
				jsonLocation = Url + "json/",
				enviroment = "dev",
				analyticsServer = Url + "analytics"
			};
		}

		static string Fail(string error) { return JsonConvert.SerializeObject(new { success = false, error }); }
		static string Ok(object fields = null) {
			JObject o = fields == null ? new JObject() : JObject.FromObject(fields);
			o["success"] = true;
			return o.ToString(Formatting.None);
		}

		// The world's clock: the wall clock at the start plus the engine's simulated time since, so that a
		// wait in the game is a wait here too.
		static long s_StartMs;
		static long NowMs() { return s_StartMs + (long)(UnityEngine.Time.realtimeSinceStartup * 1000.0); }
		static int NowSeconds() { return (int)(NowMs() / 1000); }

		string Dispatch(string cmd, JObject msg) {
			if (cmd == "user.create") return CreateUser(msg);
			User user = Authenticate(msg);
			if (cmd == "user.login") return user == null ? JsonConvert.SerializeObject(new { success = false, error = "bad credentials", code = 1 }) : Login(user, msg);
			if (cmd == "checkLinkedAccounts") return CheckLinkedAccounts(user, msg);
			if (user == null) return Fail("not logged in");
			switch (cmd) {
				case "giveUserExp": {
					long exp = (long)msg["exp"];
					user.exp += exp;
					Save(user);
					return Ok(new { userExpAdded = new[] { exp } });
				}
				case "addKeys": {
					foreach (int k in msg["keys"].Values<int>()) { user.keys.TryGetValue(k, out int have); user.keys[k] = have + 1; }
					Save(user);
					return Ok();
				}
				case "doResetableAction": return DoResetableAction(user, (int)msg["type"]);
				default:
					MethodInfo handler = typeof(Server).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
						.FirstOrDefault(m => m.GetCustomAttribute<CmdAttribute>()?.Name == cmd);
					if (handler == null) return Fail("unknown cmd " + cmd);
					try { return (string)handler.Invoke(this, new object[] { user, msg }); } catch (TargetInvocationException e) { throw e.InnerException ?? e; }
			}
		}

		User Authenticate(JObject msg) {
			int userID;
			if (!int.TryParse((string)msg["userID"], out userID)) return null;
			User user;
			if (!m_Users.TryGetValue(userID, out user)) return null;
			return user.pass == (string)msg["pass"] ? user : null;
		}

		void Save(User user) {
			File.WriteAllText(Path.Combine(m_DataFolder, "user_" + user.userID + ".json"), JsonConvert.SerializeObject(user, Formatting.Indented));
		}

		readonly Dictionary<string, JToken> m_Tables = new Dictionary<string, JToken>();

		// A table of data/AssetBundles/bindata, read once (null when there is none); callers only read it.
		JToken Table(string name) {
			lock (m_Lock) {
				if (!m_Tables.TryGetValue(name, out JToken table)) {
					string file = Path.Combine(m_GameData, "AssetBundles", "bindata", name + ".json");
					m_Tables[name] = table = File.Exists(file) ? JToken.Parse(File.ReadAllText(file)) : null;
				}
				return table;
			}
		}

		// The AccountLevelDB row the user's exp reaches (null without the table).
		JToken LevelRow(User user) {
			return Table("AccountLevelDB")?.Children<JProperty>().Select(p => p.Value).Where(r => (long)r["exp"] <= user.exp).OrderBy(r => (int)r["level"]).LastOrDefault();
		}

		// The account level the user's exp reaches (1 below every threshold).
		int Level(User user) {
			JToken row = LevelRow(user);
			return row == null ? 1 : (int)row["level"];
		}

		// A new user: credentials, the keys of NewUserKeyDB, and the starting currency and heroes of
		// data/GameServer/NewUser.json.
		string CreateUser(JObject msg) {
			var user = new User {
				userID = m_Users.Count == 0 ? 1 : m_Users.Keys.Max() + 1,
				pass = Guid.NewGuid().ToString("N"),
				creationTimestamp = NowSeconds()
			};
			user.username = "Player" + user.userID;
			JToken keys = Table("NewUserKeyDB");
			if (keys != null) foreach (JToken k in keys) user.keys[(int)k["keyID"]] = (int)k["quantity"];
			string startFile = Path.Combine(m_GameData, "GameServer", "NewUser.json");
			if (File.Exists(startFile)) {
				JObject start = JObject.Parse(File.ReadAllText(startFile));
				foreach (var c in (JObject)start["currency"]) user.currency[int.Parse(c.Key)] = (long)c.Value;
				foreach (int classID in start["classIDs"].Values<int>()) AddUnit(user, classID);
			}
			Link(user, (string)msg["googlePlayID"]);
			m_Users[user.userID] = user;
			Save(user);
			return Ok(new { loginType = 0, user.userID, user.pass, flarePlatformUserID = "", flarePass = "", user.abTest });
		}

		static Unit AddUnit(User user, int classID) {
			int id = user.units.Count == 0 ? 1 : user.units.Keys.Max() + 1;
			var unit = new Unit { unitID = id, classID = classID };
			user.units[id] = unit;
			return unit;
		}

		string Login(User user, JObject msg) {
			user.logins++;
			Link(user, (string)msg["googlePlayID"]);
			PvpDay(user);
			Save(user);
			var userData = new {
				user.userID, user.username, user.exp, user.keys, user.units, user.items, user.currency, user.pets,
				user.numTrophies, user.pvpDailyWins, user.pvpChestResetTS, user.creationTimestamp, user.friends,
				ABGroups = new[] { user.abTest == "B" ? 1 : 0 },
				activeQuests = TodaysGoals(user),
				dailyShopHero = DailyShopHero(user), stamina = user.stamina.Count > 0 ? user.stamina : null
			};
			return Ok(new { DBTime = NowMs(), userData, eventData = EventData(user) });
		}

		public const int FREE_SUMMON = 1, DAILY_SUMMON_KEY_ITEM = 210;

		// A resetable action happens again once its ResetTimeDB period has passed; the free summon
		// gives the daily summon key.
		string DoResetableAction(User user, int type) {
			JToken row = Table("ResetTimeDB")?.FirstOrDefault(r => (int)r["ID"] == type);
			if (row == null) return Fail("unknown reset type " + type);
			if (type == DAILY_REWARD) return ClaimDailyReward(user, row);
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			user.resetTimers.TryGetValue(type, out long last);
			var itemsAdded = new List<object>();
			if (now >= last + (int)row["sec"]) {
				user.resetTimers[type] = last = now;
				if (type == FREE_SUMMON) {
					user.items.TryGetValue(DAILY_SUMMON_KEY_ITEM, out int have);
					user.items[DAILY_SUMMON_KEY_ITEM] = have + 1;
					itemsAdded.Add(new { itemID = DAILY_SUMMON_KEY_ITEM, quantity = 1 });
				}
				Save(user);
			}
			return Ok(new { resetTimers = new[] { new { ID = type, lastResetTS = last } }, itemsAdded });
		}
	}
}
