/*
 * Checks that sound, graphics and game options set through the menus are read back from the same
 * prefs file after a restart. Also checks that Back climbs one menu level at a time, including out
 * of a fatal error screen.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class UIFrameTests {
	[Fact]
	public void OptionsSurviveARestart() {
		var prefs = TestGame.NewPrefsFile();
		TestGame.Start(prefs);
		TestGame.Click("Options");
		TestGame.Click("Sound");
		Engine.Type(1, "0.5");
		TestGame.Click("Back");
		TestGame.Click("Graphics");
		Engine.Type(2, "1.2");
		// One plusIcon click is what leads to the 1.125 UI scale checked after restart.
		TestGame.Click("plusIcon");
		TestGame.Click("Abc (Serif)");
		TestGame.Click("Back");
		TestGame.Click("Game");
		Engine.Type(1, "Bob");
		Engine.Type(4, "1.5");
		TestGame.Click("Back");
		TestGame.Click("Back");

		// Starting again with the same prefs file makes every value below come from what the menus
		// saved.
		TestGame.Start(prefs);
		var ui = UI.instance;
		Assert.Equal(0.5f, AudioListener.volume);
		Assert.Equal(1.2f, ui.brightness);
		Assert.Equal(1.125f, ui.uiScale);
		Assert.Equal("Serif", ui.skin.font.name);
		Assert.Equal("Bob", ui.defaultPlayerName);
		Assert.Equal(1.5f, ui.gameSpeed);
		TestGame.Click("Options");
		Assert.Contains("slider 1: 0.5", TestGame.Click("Sound"));
	}

	[Fact]
	public void BackReturnsLevelByLevel() {
		TestGame.Start(null);
		Assert.Contains("[Sound]", TestGame.Click("Options"));
		Assert.Contains("Volume", TestGame.Click("Sound"));
		Assert.Contains("[Sound]", TestGame.Click("Back"));
		Assert.Contains("[Options]", TestGame.Click("Back"));
		// FatalError shows its message as a screen of its own, and Back from it returns to the
		// main menu.
		UI.instance.FatalError("Broken save");
		Assert.Contains("Broken save", Engine.RunUntilIdle());
		Assert.Contains("[Options]", TestGame.Click("Back"));
	}
}
