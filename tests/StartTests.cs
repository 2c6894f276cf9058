/*
 * Starting the game must show the main menu in Menus mode, and Options must reappear after Back,
 * Options and Back.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests {
	[Fact]
	public void LoaderOpensTheMainMenu() {
		var screen = TestGame.Start();
		Assert.Equal(UIMode.Menus, UI.mode);
		Assert.Contains("[Options]", screen);
		Assert.Contains("[Options]", TestGame.Click("Back").Concat(TestGame.Click("Options")).Concat(TestGame.Click("Back")));
	}
}
