/*
 * Drives the game through its menus to check saved games: saving with Save & Quit, listing saves
 * under Continue, the limit that makes a new game ask for a deletion, and a save that records
 * another version. Each test starts the game afresh with TestGame.Start. It then checks the screen
 * text that each click returns, mostly by bracketed button labels.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class GamesTests {
	/// <summary>
	/// Opens the in-game menu with Escape and lets it settle before clicking Save &amp; Quit, then
	/// returns the screen that follows the save so callers can check which menu appears.
	/// </summary>
	static string[] SaveAndQuit() {
		Engine.PressKey(KeyCode.Escape);
		Engine.RunUntilIdle();
		return TestGame.Click("Save & Quit");
	}

	[Fact]
	public void SaveThenListThenLoad() {
		TestGame.Start();
		TestGame.Click("Play");
		Assert.Equal(UIMode.None, UI.mode);
		// Moving the player 1.5 units along x gives a position only a stored and reloaded save
		// could reproduce, which the final equality checks.
		var pos = Player.creature.transform.position + new Vector3(1.5f, 0, 0);
		Player.creature.transform.position = pos;
		Assert.Contains("[Continue Adventurer]", SaveAndQuit());
		Assert.Single(Dungeon.SavedGames());
		TestGame.Click("Continue Adventurer");
		Assert.Equal(UIMode.None, UI.mode);
		Assert.Equal(2, Application.loadedLevel);
		Assert.Equal(pos, Player.creature.transform.position);
	}

	[Fact]
	public void FourthGameAsksToDeleteOne() {
		TestGame.Start();
		// The first game starts from Play and the next two from the New Game shown after Save &
		// Quit. With three saves the menu offers Continue Game... instead of one name, and a
		// fourth New Game asks to delete one; deleting starts play and leaves two.
		for(int i = 0; i < 3; i++) {
			TestGame.Click(i == 0 ? "Play" : "New Game");
			SaveAndQuit();
		}
		Assert.Contains("[Continue Game...]", Engine.screen);
		Assert.Contains("Delete Game", TestGame.Click("New Game"));
		TestGame.Click("Delete Adventurer");
		Assert.Equal(UIMode.None, UI.mode);
		Assert.Equal(2, Dungeon.SavedGames().Length);
	}

	[Fact]
	public void OtherVersionGoesToVersionError() {
		// A unique temp directory keeps this save apart from other tests, and the saves folder is
		// placed beside the prefs file handed to Start.
		var dir = Path.Combine(Path.GetTempPath(), "games-" + Guid.NewGuid().ToString("N"), "saves");
		Directory.CreateDirectory(dir);
		// The save records a version other than the game's, so Continue leads to Version Error,
		// and deleting it returns to the menu with Play and no saves left.
		File.WriteAllText(Path.Combine(dir, "old.txt"), "version=215\nname=Old Hero\nseed=7\n");
		TestGame.Start(Path.Combine(Path.GetDirectoryName(dir), "prefs.txt"));
		Assert.Contains("Version Error", TestGame.Click("Continue Old Hero"));
		Assert.Contains("[Play]", TestGame.Click("Delete Old Hero"));
		Assert.Empty(Dungeon.SavedGames());
	}
}
