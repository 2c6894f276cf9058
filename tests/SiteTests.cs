/*
 * Checks pages the game loads from the site through the shared fixture. Help text has its HTML
 * head removed and is cached after the first fetch, and a missing page shows 404. News text has
 * its button markup turned into a button. Bug reports upload the current save and open a mailto
 * link.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SiteTests {
	readonly SiteFixture site;

	public SiteTests() {
		site = SiteFixture.shared;
	}

	[Fact]
	public void HelpIsFetchedStrippedCachedAndFailsVisibly() {
		TestGame.Start();
		TestGame.Click("Back");
		var screen = TestGame.Click("Help");
		Assert.Contains(screen, l => l.StartsWith("<size=40>\nMain Menu</size>"));
		Assert.DoesNotContain(screen, l => l.Contains("<title>"));
		Assert.Contains("[Options]", TestGame.Click("Back"));
		// The second visit uses Engine.Click and a single Frame instead of waiting, so the page
		// must come from the cache; the log then holds only one help request.
		Engine.Click("Help");
		Assert.Contains(Engine.Frame(), l => l.StartsWith("<size=40>\nMain Menu</size>"));
		Assert.Single(site.log, l => l.Contains("/help/index.html"));

		UI.instance.DoHelp("nosuchpage");
		Assert.Contains(Engine.RunUntilIdle(), l => l.Contains("404"));
	}

	[Fact]
	public void NewsShowsTheSiteNewsAndItsButton() {
		TestGame.Start();
		TestGame.Click("Back");
		var screen = TestGame.Click("News");
		Assert.Contains(screen, l => l.Contains("Welcome back, adventurer!\nBuild 216.1 fixes") && !l.Contains("@button"));
		Assert.Contains("[Read the full news]", screen);
		Assert.Contains("Build 216.1", screen);
	}

	// Each Bug Report button sends the game file, then opens an email whose body links the file sent.
	[Fact]
	public void BugReportOpensAnEmailWithTheSentGamesLink() {
		TestGame.Start();
		TestGame.Click("Play");
		var opened = new List<string>();
		// Only Open URL lines are kept, and Substring(10) drops that ten-character prefix.
		Engine.output = l => { if(l.StartsWith("Open URL: ")) opened.Add(l.Substring(10)); };
		Engine.PressKey(KeyCode.Escape);
		Engine.RunUntilIdle();
		TestGame.Click("I found a bug...");
		foreach(var button in new[] { "Send game file...", "Send screenshot and game file..." }) {
			Assert.Contains("[" + button + "]", TestGame.Click(button)); // back on Bug Report once sent
			var url = opened[opened.Count - 1];
			Assert.StartsWith("mailto:bugs@game-site.example?", url);
			// The link after body= is unescaped and fetched with WWW, and its text must equal the
			// current save data, showing the uploaded file is that save.
			var game = new WWW(Uri.UnescapeDataString(url.Substring(url.IndexOf("body=") + 5)));
			Engine.RunUntilIdle();
			Assert.Equal(Dungeon.instance.CurrentGameSaveData(), game.text);
		}
		Assert.Equal(2, opened.Count);
	}
}
