using UnityEngine;
using Xunit;

// The player's controls in play, from the start: Play, then keys and axes, as a player gives them.
public class PlayTests {
	static Creature Play(string prefs = null) {
		TestGame.Start(prefs);
		TestGame.Click("Play");
		Assert.Equal(UIMode.None, UI.mode);
		return Player.creature;
	}

	static void Frames(int n) {
		for (int i = 0; i < n; i++) Engine.Frame();
	}

	[Fact]
	public void RestKeyRestsUntilACreatureMovesOnScreen() {
		var player = Play();
		var used = player.timeUsed;
		Engine.PressKey(KeyCode.R);
		Frames(11);
		Assert.True(Player.IsResting());
		Assert.True(player.timeUsed - used >= 0.19f); // standing still, yet its time passes
		var hall = Dungeon.instance.rooms[0];
		var rat = CreatureTests.Spawn(Dungeon.instance, "rat", hall, hall.xMin + 5, -2);
		rat.control = new Vector2(1, 0);
		Frames(2);
		Assert.False(Player.IsResting());
	}

	static float WalkedInThirtyFrames(float speed) {
		var prefs = TestGame.NewPrefsFile();
		PlayerPrefs.path = prefs;
		PlayerPrefs.SetFloat("gameSpeed", speed); // as Options > Game saves it
		PlayerPrefs.Save();
		var x = Play(prefs).transform.position.x;
		Engine.SetAxis("Horizontal", 1);
		Frames(30);
		return Player.creature.transform.position.x - x;
	}

	[Fact]
	public void GameSpeedScalesTheWalk() {
		Assert.Equal(2 * WalkedInThirtyFrames(1), WalkedInThirtyFrames(2), 1);
	}

	[Fact]
	public void UpClimbsTheHallsLadderAndDownComesBack() {
		var player = Play();
		Engine.SetAxis("Horizontal", -1); // to the hall's back wall, where the ladder stands
		Frames(60);
		Engine.SetAxis("Horizontal", 0);
		Engine.SetAxis("Vertical", 1);
		Frames(60);
		Assert.True(player.transform.position.y > 2);
		Engine.SetAxis("Vertical", 0);
		Frames(10);
		Assert.True(player.transform.position.y > 2); // it holds on
		Engine.SetAxis("Vertical", -1);
		Frames(60);
		Assert.Equal(0, player.transform.position.y, 3);
	}

	// The demo ends at the far end of the last room: Miteren stops a non-member; a member walks on.
	[Fact]
	public void DemoEndStopsAllButMembers() {
		var player = Play();
		var end = Dungeon.instance.rooms[Dungeon.instance.rooms.Count - 1].xMax;
		player.transform.position = new Vector3(end - 2, 0, 0);
		Engine.SetAxis("Horizontal", 1);
		Frames(40);
		Assert.Contains("Once you have joined the Guild, Miteren will forever let you go deep into the Dungeons.", Engine.screen);
		Assert.True(player.transform.position.x < end - 1);
		TestGame.Click("Back");
		Assert.Equal(UIMode.None, UI.mode);

		PlayerPrefs.SetString("guildKey", "test-member");
		Frames(60);
		Assert.Equal(UIMode.None, UI.mode);
		Assert.True(player.transform.position.x > end - 1);
	}
}
