/*
 * Checks GameInputController: the labels its bindings show, how an axis becomes one-frame Down and
 * Up events, saving bindings to prefs, and rebinding keys through the Controls menu.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class InputTests {
	
	[Fact]
	public void KeyLabels() {
		Engine.Reset();
		var c = new GameInputController();
		// With true, the alternate binding, a joystick button or an axis direction, follows after
		// "or"; with false only the main key is shown.
		Assert.Equal("[Esc] or [J1]", c.back.FullLabelText(true));
		Assert.Equal("[Esc]", c.back.FullLabelText(false));
		Assert.Equal("KP7", GameInputKey.KeyLabel(KeyCode.Keypad7));
		Assert.Equal("J3", GameInputKey.KeyLabel(KeyCode.JoystickButton3));
		Assert.Equal("[Left] or -Horizontal", c.left.FullLabelText(true));
		Assert.Equal("[Left]", c.left.FullLabelText(false));
	}

	[Fact]
	public void AxisPressesOnce() {
		Engine.Reset();
		var c = new GameInputController();
		// An axis value of .5 counts as right: Down holds only on the first Update, Pressed while
		// held, and Up only on the first Update after the axis returns to 0.
		Engine.SetAxis("Horizontal", .5f);
		c.Update();
		Assert.True(c.right.Down());
		Assert.False(c.left.Down());
		c.Update();
		Assert.False(c.right.Down());
		Assert.True(c.right.Pressed());
		Engine.SetAxis("Horizontal", 0);
		c.Update();
		Assert.True(c.right.Up());
		c.Update();
		Assert.False(c.right.Up());
	}

	[Fact]
	public void BindingsRoundTripThroughPrefs() {
		Engine.Reset();
		PlayerPrefs.path = TestGame.NewPrefsFile();
		var c = new GameInputController();
		// Only the main key changes; the alternate keeps its default JoystickButton2 through the
		// save and load, and ResetToDefaults brings back Space.
		c.jump.key = KeyCode.J;
		c.SaveToPrefs();
		var d = new GameInputController();
		d.LoadFromPrefs();
		Assert.Equal(KeyCode.J, d.jump.key);
		Assert.Equal(KeyCode.JoystickButton2, d.jump.altKey);
		d.ResetToDefaults();
		Assert.Equal(KeyCode.Space, d.jump.key);
	}

	[Fact]
	public void ControlsRebindsTheChosenKey() {
		var prefs = TestGame.NewPrefsFile();
		TestGame.Start(prefs);
		TestGame.Click("Back");
		TestGame.Click("Options");
		TestGame.Click("Controls");
		// Clicking a binding waits for the next key. Escape during that wait cancels, leaving J
		// bound. The second Start with the same prefs shows that the binding was kept.
		Assert.Contains("[Press a key...]", TestGame.Click("[Space] or [J2]"));
		Engine.PressKey(KeyCode.J);
		Assert.Contains("[[J] or [J2]]", Engine.RunUntilIdle());
		TestGame.Click("[J] or [J2]");
		Engine.PressKey(KeyCode.Escape); // cancels the choice, and is not taken as Back too
		Assert.Contains("[[J] or [J2]]", Engine.RunUntilIdle());
		TestGame.Click("Back");
		TestGame.Start(prefs);
		TestGame.Click("Back");
		TestGame.Click("Options");
		Assert.Contains("[[J] or [J2]]", TestGame.Click("Controls"));
	}
}
