/*
 * Tests the multiplayer menus and trading. StartAsMember gives each test a fresh prefs file
 * holding a guildKey. The trade tests start a server so the player gets a PlayerInfo, then a
 * second PlayerInfo offers an item, and the trade menu is driven by clicks and by that second
 * player's calls.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// Multiplayer sits behind guild membership: each test logs in by setting its own guildKey.
public class MultiTests {
	/// <summary>
	/// The key is saved to a new prefs file before Start reads it, so nothing from an earlier test
	/// carries over.
	/// </summary>
	static void StartAsMember() {
		Engine.Reset();
		PlayerPrefs.path = TestGame.NewPrefsFile();
		PlayerPrefs.SetString("guildKey", "test-member");
		PlayerPrefs.Save();
		TestGame.Start(PlayerPrefs.path);
	}

	[Fact]
	public void SetupTogglesChooseTheGameMode() {
		StartAsMember();
		UI.instance.GoInto(Menu.MultiplayerSetup);
		// Co-op is toggled on at first; clicking Compete moves the toggle and shows that mode's
		// entry in gameModeDescription, indexed by the enum value.
		Assert.Contains("toggle on Co-op", Engine.RunUntilIdle());
		var screen = TestGame.Click("Compete");
		Assert.Contains("toggle on Compete", screen);
		Assert.Contains(UI.instance.gameModeDescription[(int)GameMode.Compete], screen);
		TestGame.Click("Start");
		Assert.Equal(2, Application.loadedLevel);
		Assert.Equal(GameMode.Compete, Dungeon.gameMode);
	}

	[Fact]
	public void HostAndJoinReportTheNetwork() {
		StartAsMember();
		UI.instance.GoInto(Menu.MultiplayerSetup);
		TestGame.Click("Start");
		Engine.PressKey(KeyCode.Escape);
		Engine.RunUntilIdle();
		TestGame.Click("Networking...");
		TestGame.Click("Advanced");
		// Join with an empty address reports EmptyConnectTarget; after field 2 holds an address,
		// Join makes a client and stores the address under serverAddr, and Host later makes a
		// server that is not a client.
		Assert.Contains("Network: EmptyConnectTarget", TestGame.Click("Join"));
		Engine.Type(2, "127.0.0.1");
		TestGame.Click("Join");
		Assert.True(Network.isClient);
		Assert.Equal("127.0.0.1", PlayerPrefs.GetString("serverAddr"));
		Engine.PressKey(KeyCode.Escape);
		Engine.RunUntilIdle();
		TestGame.Click("Networking...");
		TestGame.Click("Advanced");
		TestGame.Click("Host");
		Assert.True(Network.isServer && !Network.isClient);
		Assert.Equal(UIMode.None, UI.mode);
	}

	// In a game with a server up, Bob offers a bow and the trade menu opens; the player offers what he carries.
	static (PlayerInfo me, PlayerInfo bob, Item dagger, Item bow) StartTrade() {
		StartAsMember();
		TestGame.Click("Play");
		var dagger = new GameObject("dagger").AddComponent<Item>();
		var bow = new GameObject("short bow").AddComponent<Item>();
		// The dagger fills the first slot and the second stays empty; the dagger is what the
		// player offers, and a completed trade puts the bow in its place.
		Player.creature.equipmentSlots = new[] { dagger, null };
		// Starts a server for 32 connections on port 25000 without NAT.
		Network.InitializeServer(32, 25000, false);
		Engine.RunUntilIdle(); // the server's start reaches the UI, which makes the player's PlayerInfo
		var me = PlayerInfo.all[0];
		var bob = new GameObject("Bob").AddComponent<PlayerInfo>();
		bob.playerName = "Bob";
		bob.SendOfferItems(me, new[] { bow });
		var screen = Engine.RunUntilIdle();
		Assert.Contains("Bob offers...", screen);
		Assert.Contains("[short bow] <short bow> (off)", screen); // the icon that GeneratedIcons gives for its name
		TestGame.Click("Trade items...");
		return (me, bob, dagger, bow);
	}

	[Fact]
	public void OfferReachesFriendAndConfirmedTradeSwaps() {
		var (me, bob, dagger, bow) = StartTrade();
		Assert.Equal(new[] { dagger }, me.tradeReceiveItems);
		// Bob confirms before Trade! is clicked; then the dagger leaves, the bow takes the first
		// slot, the menus close and Bob's receive list is empty.
		bob.ConfirmTradeWith(me);
		TestGame.Click("Trade!");
		Assert.Equal(new[] { bow, null }, Player.creature.equipmentSlots);
		Assert.Equal(UIMode.None, UI.mode);
		Assert.Empty(bob.tradeReceiveItems);
	}

	[Fact]
	public void ClickingAnOfferedItemTakesItBack() {
		var (me, bob, dagger, bow) = StartTrade();
		Assert.Contains("[dagger] <dagger>", Engine.screen);
		// Clicking an item already offered withdraws it from the offer while Trade! stays
		// available.
		var screen = TestGame.Click("dagger");
		Assert.Empty(me.tradeReceiveItems);
		Assert.DoesNotContain("[dagger] <dagger>", screen);
		Assert.Contains("[Trade!]", screen);
	}
}
