/*
 * Boots the game against its in-process server and checks the account flow: the first start runs
 * the scene chain and creates and logs in a user the server stores, and a second Boot on the same
 * world logs that same user in again.
 */
using System.Linq;
using Host;
using Xunit;

public class BootTests {
	[Fact]
	public void FirstStartCreatesAnAccountAndLogsItIn() {
		using (var world = new GameWorld()) {
			Assert.Equal(new[] { "real_start_scene", "StartScene", "SocialAccountCheck", "StartScene", "LoginScene", "StartScene" },
				GameHost.ScenesLoaded.Take(6).ToArray());
			Assert.Equal(new[] { "user.create", "user.login" }, GameHost.Server.Commands.Take(2).ToArray());
			GameServer.User stored = GameHost.Server.GetUser(BlitzHelper.currentUser.ID);
			Assert.NotNull(stored);
			Assert.Equal(stored.username, BlitzHelper.currentUser.GetUsername());
			Assert.True(LoginManager.loggedIn);
		}
	}

	[Fact]
	public void SecondStartLogsTheSameUserIn() {
		using (var world = new GameWorld()) {
			int first = BlitzHelper.currentUser.ID;
			world.Boot();
			Assert.Equal(first, BlitzHelper.currentUser.ID);
			Assert.Equal(1, GameHost.Server.UserCount);
			// Of the user commands only user.login is sent, so the second start creates no
			// account.
			Assert.Equal(new[] { "user.login" }, GameHost.Server.Commands.Where(c => c.StartsWith("user.")).ToArray());
		}
	}
}
