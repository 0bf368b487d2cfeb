// Stand-in for the game's server, the dev server list the battle tester asks for (the host points its
// address at this server): one entry, this server's own endpoints.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GameServer {
	public partial class Server {
		[Page("endpoints/serverlist-v1.json")]
		string ServerList() {
			return JsonConvert.SerializeObject(new Dictionary<string, object> { { "local", Endpoints() } });
		}
	}
}
