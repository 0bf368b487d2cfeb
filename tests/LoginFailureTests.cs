using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class LoginFailureTests {
	[Fact]
	public void RefusedLoginShowsTheConnectionPopupAndLeavesNoUser() {
		using (var world = new GameWorld()) {
			PlayerPrefs.SetString("userPass", "not the password");
			world.Boot();
			Assert.Null(BlitzHelper.currentUser);
			Assert.False(LoginManager.loggedIn);
			Assert.Contains("m_TitleText: Connection Issue", world.Do("show"));
			// Its Okay restarts the game from the first scene, into the same refused login.
			world.Do("press PopupCanvas(Clone)/m_GenericPopup/m_OkayButtonParent/m_OkayButton");
			Assert.Equal(2, GameHost.ScenesLoaded.Count(s => s == "real_start_scene"));
		}
	}

	[Fact]
	public void RefusedNewUserStoresNoAccountAndTheRestartCreatesOne() {
		using (var world = new GameWorld()) {
			PlayerPrefs.DeleteKey("userID");
			// The server stand-in cannot store the next user, so it answers the create with a failure.
			string blocked = Path.Combine(world.ServerDir, "user_2.json");
			Directory.CreateDirectory(blocked);
			world.Boot();
			Assert.False(PlayerPrefs.HasKey("userID"));
			Assert.Null(BlitzHelper.currentUser);
			Assert.Contains("m_TitleText: Connection Issue", world.Do("show"));
			Directory.Delete(blocked);
			world.Do("press PopupCanvas(Clone)/m_GenericPopup/m_OkayButtonParent/m_OkayButton");
			Assert.True(LoginManager.loggedIn);
			Assert.Equal(PlayerPrefs.GetInt("userID"), BlitzHelper.currentUser.ID);
		}
	}
}
