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
		}
	}
}
