/*
 * Each test moves creatures through Creature.Proceed, either directly with fixed time steps or
 * through whole engine frames. The checks cover stopping at walls and at other creatures, pushing
 * walkers aside, the order of room-change logging, fall damage, attack timing, the depth that tame
 * creatures keep, and zap-angle animation sampling. Build gives each test a fresh engine and prefs
 * file, so the tests share no state.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// Creature.Proceed on the dungeon that Dungeon.BuildLevel makes: a hall, a passage and a cave.
public class CreatureTests {
	/// <summary>
	/// Resets every engine object and points PlayerPrefs at a new file, so no test sees another's
	/// creatures or saved settings; then it calls BuildLevel(7) directly, with no scene load.
	/// </summary>
	static Dungeon Build() {
		Engine.Reset();
		PlayerPrefs.path = TestGame.NewPrefsFile();
		var d = new GameObject("Dungeon").AddComponent<Dungeon>();
		d.BuildLevel(7);
		return d;
	}

	/// <summary>
	/// An unknown type name gives null from Array.Find, which is passed on to Dungeon.Spawn as it
	/// is; y is always the room's floor height.
	/// </summary>
	internal static Creature Spawn(Dungeon d, string type, Room room, float x, float z) {
		var t = Array.Find(d.monsterTypes, m => m.name == type);
		return d.Spawn(t, room, new Vector3(x, room.FloorY(), z));
	}

	/// <summary>
	/// Advances only this creature, n times by deltaT seconds (default 0.1); other creatures move
	/// only when this one pushes them.
	/// </summary>
	static void Steps(Creature c, int n, float deltaT = 0.1f) {
		for (int i = 0; i < n; i++) c.Proceed(deltaT);
	}

	[Fact]
	public void WalksAndStopsAtAWall() {
		TestGame.Start();
		Application.LoadLevel(2); // the game's level, as Play loads it
		Engine.RunUntilIdle();
		var hall = Dungeon.instance.rooms[0];
		// The rat starts two units from the hall's left wall at depth -2 and is driven left, while
		// the player is driven left by the axis.
		var rat = Spawn(Dungeon.instance, "rat", hall, hall.xMin + 2, -2);
		rat.control = new Vector2(-1, 0);
		var player = Player.creature;
		Engine.SetAxis("Horizontal", -1); // the player's stick
		for (int i = 0; i < 100; i++) Engine.Frame(); // the dungeon steps every creature each frame
		var x = rat.transform.position.x;
		// The rat's left side, at its centre minus half its xSize, must rest within 0.15 of the
		// wall without moving in depth; the player's controller edge must be within a few
		// hundredths of it.
		Assert.InRange(x - rat.monsterType.xSize / 2, hall.xMin, hall.xMin + 0.15f);
		Assert.Equal(-2, rat.transform.position.z, 3);
		Assert.InRange(player.transform.position.x - player.controller.radius, hall.xMin - 0.001f, hall.xMin + 0.05f);
		// Blocked, it only probes a little to the side (Proceed) and stays at the wall.
		for (int i = 0; i < 10; i++) Engine.Frame();
		Assert.InRange(rat.transform.position.x - rat.monsterType.xSize / 2, hall.xMin, hall.xMin + 0.15f);
	}

	[Fact]
	public void BlockedByACreatureAndPushesAWalkerAside() {
		var d = Build();
		var hall = d.rooms[0];
		var rat = Spawn(d, "rat", hall, hall.xMin + 4, 0);
		// The shrieker stands 1.2 to the rat's right; after 10 steps of 0.1 s the rat must keep at
		// least the sum of their half-widths from it.
		var shrieker = Spawn(d, "shrieker", hall, hall.xMin + 5.2f, 0);
		rat.control = new Vector2(1, 0);
		Steps(rat, 10);
		var x = rat.transform.position.x;
		Assert.True(shrieker.transform.position.x - x >= (rat.monsterType.xSize + shrieker.monsterType.xSize) / 2);
		// One more step leaves the rat in place and Idle, and the shrieker is not pushed sideways,
		// so its z stays 0.
		Steps(rat, 1);
		Assert.Equal(x, rat.transform.position.x);
		Assert.Equal(CharacterState.Idle, rat._characterState);
		Assert.Equal(0, shrieker.transform.position.z);

		shrieker.hp = 0; // out of the way: a walker now stands in front
		// The goblin, 0.7 ahead, is closer than the rat's stop distance: the first step leaves the
		// rat in place but pushes the goblin to positive z, and ten more let the rat pass it.
		var goblin = Spawn(d, "goblin", hall, x + 0.7f, 0);
		Steps(rat, 1);
		Assert.Equal(x, rat.transform.position.x);
		Assert.True(goblin.transform.position.z > 0);
		Steps(rat, 10);
		Assert.True(rat.transform.position.x > goblin.transform.position.x);
	}

	[Fact]
	public void PlayerCrossingIntoThePassageExitsEntersThenChangesRoom() {
		var d = Build();
		var player = Player.creature;
		player.logger = new CreatureLogger();
		player.transform.position = new Vector3(d.rooms[0].xMax - 1, 0, 0);
		player.control = new Vector2(1, 0);
		// Steps of 0.05 s start one unit inside the hall's right edge and run at most 20 times,
		// stopping at the room change; the log must list exit, enter and change in that order.
		for (int i = 0; i < 20 && player.currentRoom == d.rooms[0]; i++) player.Proceed(0.05f);
		Assert.Equal(d.rooms[1], player.currentRoom);
		Assert.Equal(new[] { "Exit hall", "Enter passage", "Room change hall to passage" }, player.logger.lines.ToArray());
	}

	[Fact]
	public void PlayerLandingAtMinus21LosesThreeHP() {
		Build();
		var player = Player.creature;
		var hp = player.hp;
		var plays = Sound.hitGround.plays;
		// With gravity 0 the speed stays at -21 through the step, and the 0.3 lift makes that step
		// the landing; it must cost 3 hp, zero the speed and play hitGround once.
		player.gravity = 0;
		player.verticalSpeed = -21;
		player.transform.position += new Vector3(0, 0.3f, 0);
		player.Proceed(0.02f);
		Assert.Equal(hp - 3, player.hp);
		Assert.Equal(0, player.verticalSpeed);
		Assert.Equal(plays + 1, Sound.hitGround.plays);
	}

	[Fact]
	public void AttackLandsOnceAndChargesOnlyTheUsedTime() {
		var d = Build();
		var player = Player.creature;
		var rat = Spawn(d, "rat", d.rooms[0], player.transform.position.x + 0.8f, 0);
		// With a 0.45 s attack, the first 0.2 s step picks the rat 0.8 ahead as target but does
		// not yet hit, so the rat keeps its 3 hp.
		player.attackTime = 0.45f;
		player.controlAttackNow = true;
		player.Proceed(0.2f);
		Assert.Equal(rat, player.attackTarget);
		Assert.Equal(3, rat.hp);
		player.Proceed(0.2f); // 0.25 remaining -> 0.05 crosses the hit point 0.225
		Assert.Equal(1, rat.hp);
		player.Proceed(0.2f); // 0.05 remaining: only 0.05 of this step is used
		Assert.Equal(1, rat.hp);
		Assert.False(player.attacking);
		// timeUsed must be 0.2 + 0.2 + 0.05 = 0.45, not the 0.6 of three full steps.
		Assert.Equal(0.45f, player.timeUsed, 4);
	}

	[Fact]
	public void TameCreaturesKeepTheirDepth() {
		var d = Build();
		var dog = Spawn(d, "dog", d.rooms[0], d.rooms[0].xMin + 5, 0);
		var goblin = Spawn(d, "goblin", d.rooms[0], d.rooms[0].xMin + 7, 0);
		var inPassage = Spawn(d, "goblin", d.rooms[1], d.rooms[1].xMin + 2, 0);
		// Each creature is tamed and stepped on its own 30 times at 0.1 s, 3 seconds in all,
		// before its depth is read.
		foreach (var c in new[] { dog, goblin, inPassage }) {
			c.tame.Set(true);
			Steps(c, 30);
		}
		Assert.Equal(-2, dog.transform.position.z, 2); // small: a third of the way from the player's 0 to -3
		Assert.Equal(2, goblin.transform.position.z, 2); // larger: toward the room's far limit 3
		Assert.Equal(2 / 3f, inPassage.transform.position.z, 2); // in a passage the limit is 1
	}

	[Fact]
	public void ZapAngleSamplesTheClipAndMirrorsFacingLeft() {
		Build();
		var player = Player.creature;
		// Expected times are 0.25 for 90 degrees and 1 - 0.25 = 0.75 facing left; the wand one
		// slot past the first uses zapcircle2, and sampleCount 1 means exactly one sample.
		player.SetZapAngle(90, player.firstWandSlot);
		Assert.Equal(0.25f, player._animation["zapcircle"].normalizedTime, 4);
		Assert.Equal(1, player._animation.sampleCount);
		player.faceDirection = player.moveDirection = new Vector3(-1, 0, 0);
		player.SetZapAngle(90, player.firstWandSlot + 1);
		Assert.Equal(0.75f, player._animation["zapcircle2"].normalizedTime, 4);
		Assert.True(player._animation.IsPlaying("zapcircle2"));
	}
}
