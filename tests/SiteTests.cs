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
}
