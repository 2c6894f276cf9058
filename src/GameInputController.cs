using UnityEngine;
using System;

[Serializable]
public class GameInputField : NoBoolean {
	public string label;
	public string description;
}

[Serializable]
public class GameInputKey : GameInputField {
	public KeyCode key;
	public KeyCode altKey;
	public string joyAxis;
	public bool joyAxisPositive;

	// For when we override it internally.
	public bool joyKeyDown;
	public bool joyKeyUp;

	// Cached joy results, pushed on last frame
	public bool joyAxisLastFrame;
	public bool joyAxisDown;
	public bool joyAxisUp;
	
	public GameInputKey(KeyCode k, KeyCode ak, string lbl, string desc) {
		label = lbl;
		key = k;
		altKey = ak;
		description = desc;
	}
	public GameInputKey(KeyCode k, string ja, bool japos, string lbl, string desc) {
		label = lbl;
		key = k;
		altKey = KeyCode.None;
		joyAxis = ja;
		joyAxisPositive = japos;
		description = desc;
	}
	public GameInputKey(KeyCode k, string lbl, string desc) {
		label = lbl;
		key = k;
		altKey = KeyCode.None;
		description = desc;
	}
	public override void ClearEvents() {
		joyKeyDown = false;
		joyKeyUp = false;
	}
	public static bool IsJoystick(KeyCode k) {
		return k >= KeyCode.JoystickButton0 && k <= KeyCode.Joystick4Button19;
	}
	public static string KeyLabel(KeyCode k) {
		var rawname = k.ToString();
		return
			k >= KeyCode.A && k <= KeyCode.Z ? rawname :
			k >= KeyCode.JoystickButton0 && k <= KeyCode.JoystickButton19 ? "J" + (k - KeyCode.JoystickButton0) :
			k >= KeyCode.Keypad0 && k <= KeyCode.Keypad9 ? "KP" + rawname.Substring(6) :
			k == KeyCode.KeypadPeriod ? "KP." :
			k == KeyCode.KeypadDivide ? "KP/" :
			k == KeyCode.KeypadMultiply ? "KP*" :
			k == KeyCode.KeypadMinus ? "KP-" :
			k == KeyCode.KeypadPlus ? "KP+" :
			k == KeyCode.KeypadEquals ? "KP=" :
			k == KeyCode.UpArrow ? "Up" :
			k == KeyCode.DownArrow ? "Down" :
			k == KeyCode.LeftArrow ? "Left" :
			k == KeyCode.RightArrow ? "Right" :
			k == KeyCode.Insert ? "Ins" :
			k == KeyCode.Home ? "Home" :
			k == KeyCode.End ? "End" :
			k == KeyCode.PageUp ? "PgUp" :
			k == KeyCode.PageDown ? "PgDn" :
			k == KeyCode.Tab ? "Tab" :
			k == KeyCode.Comma ? "," :
			k == KeyCode.Period ? "." :
			k == KeyCode.Escape ? "Esc" :
			k == KeyCode.Space ? "Space" :
			k == KeyCode.Return ? "Return" :
			string.Empty;
	}
	public override string FullLabelText(bool includeJoysticks) {
		var t1 = KeyLabel(key);
		if(!string.IsNullOrEmpty(t1))
			t1 = "["+t1+"]";
		string t2 = null;
		if(!string.IsNullOrEmpty(joyAxis)) {
			if(includeJoysticks)
				t2 = (joyAxisPositive ? "+" : "-")+joyAxis;
		}
		else {
			if(includeJoysticks || !IsJoystick(altKey))
				t2 = KeyLabel(altKey);
			if(!string.IsNullOrEmpty(t2))
				t2 = "["+t2+"]";
		}
		return (string.IsNullOrEmpty(t1) ? string.Empty : t1)+(string.IsNullOrEmpty(t2) ? string.Empty :
			(string.IsNullOrEmpty(t1) ? t2 : " or "+t2));
	}
	public override bool Pressed() {
		if(!string.IsNullOrEmpty(joyAxis)) {
			var a = Input.GetAxisRaw(joyAxis);
			if(joyAxisPositive ? a > .1f : a < -.1f)
				return true;
		}
		return Input.GetKey(key) || (altKey != KeyCode.None && Input.GetKey(altKey));
	}

	public override bool Down() { //checks if the button or key was pressed down. is better to use the events below for more frame specific detection.
		return (!string.IsNullOrEmpty(joyAxis) && joyAxisDown) || joyKeyDown ||
			Input.GetKeyDown(key) || (altKey != KeyCode.None && Input.GetKeyDown(altKey));
	}

	public override bool DownEvent() { //Checks if the button or key was pressed.
		return (!string.IsNullOrEmpty(joyAxis) && joyAxisDown) || (Event.current.type == EventType.Repaint && joyKeyDown) ||
			(Event.current.type == EventType.KeyDown && (Event.current.keyCode == key || (altKey != KeyCode.None && Event.current.keyCode == altKey)));
	}
	public override bool DownKeyEvent() { //Checks if the keyboard button was pressed. Will ignore game pad buttons.
		return (Event.current.type == EventType.KeyDown && (Event.current.keyCode == key || (altKey != KeyCode.None && Event.current.keyCode == altKey)));
	}
	public override bool Up() { //checks if the button or key was released. is better to use the events below for more frame specific detection.
		return (!string.IsNullOrEmpty(joyAxis) && joyAxisUp) || joyKeyUp ||
			Input.GetKeyUp(key) || (altKey != KeyCode.None && Input.GetKeyUp(altKey));
	}

	public override bool UpEvent() { //checks if the button or key is released.
		if(!string.IsNullOrEmpty(joyAxis) && joyAxisUp)
			return true;
		if(key == KeyCode.Escape) {
			//As the escape key is also the close button of the window this event will not be send properly unless polled manually
			return Event.current.type == EventType.Repaint && Up();
		}
		else {
			return (Event.current.type == EventType.Repaint && joyKeyUp) ||
				(Event.current.type == EventType.KeyUp && (Event.current.keyCode == key || (altKey != KeyCode.None && Event.current.keyCode == altKey)));
		}
	}
}


[Serializable]
public class GameInputAxis : GameInputField {
	public string axisname;
	public bool invert;
	
	public GameInputAxis(string name, string lbl, string desc) {
		label = lbl;
		axisname = name;
		invert = false;
		description = desc;
	}
	public GameInputAxis(string name, bool inv, string lbl, string desc) {
		label = lbl;
		axisname = name;
		invert = inv;
		description = desc;
	}
	public override int GetInt() {
		var v = Get();
		return v < -.01f ? -1 : v > .01f ? 1 : 0;
	}
	public override float Get() {
		var v = Input.GetAxisRaw(axisname);
		if(invert)
			v = -v;
		return v;
	}
}
