// The start: `dotnet run --project host [SCENE]` loads real_start_scene (or SCENE), then reads commands.
using System;
using System.IO;

namespace Host {
	public static class Program {
		public static int Main(string[] args) {
			string scene = args.Length > 0 ? args[0] : "real_start_scene";
			string userDir = Environment.GetEnvironmentVariable("GAME_USERDATA") ?? Path.Combine(GameHost.RepoRoot, "userdata");
			GameHost.Boot(userDir, scene);
			Console.WriteLine(GameHost.Show());
			string line;
			while ((line = Console.ReadLine()) != null) {
				string output = GameHost.Execute(line);
				if (output == null) break;
				Console.WriteLine(output);
			}
			return 0;
		}
	}
}
