/*
 * Maps each game action to a main key, an alternate key or a joystick axis used as a button, and
 * lets players rebind and save those keys. GameInputController owns one GameInputKey per action
 * plus two raw GameInputAxis values. Its Update must run once per frame before the GUI pass.
 * Update clears forced joystick events, turns axis crossings into down/up edges, and moves the
 * focus over the buttons that Button numbered in the previous Repaint. During OnGUI, DoGUI
 * captures the next key press into the binding being edited. Bindings persist in PlayerPrefs,
 * keyed by each action's label.
 */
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
	/// <summary>
	/// Both forced flags last one frame, because ClearEvents resets them at the start of every
	/// controller Update; Down, Up and the event methods report them as presses.
	/// </summary>
	public bool joyKeyUp;

	// Cached joy results, pushed on last frame
	public bool joyAxisLastFrame;
	/// <summary>
	/// joyAxisDown is true only in the frame the axis first passes 0.1 in the bound direction, and
	/// joyAxisUp only in the frame it drops back; Update derives both by comparing with
	/// joyAxisLastFrame.
	/// </summary>
	public bool joyAxisDown;
	public bool joyAxisUp;
	
	public GameInputKey(KeyCode k, KeyCode ak, string lbl, string desc) {
		label = lbl;
		key = k;
		altKey = ak;
		description = desc;
	}
	/// <summary>
	/// Binds an axis direction instead of an alternate key: joyAxis "Horizontal" with japos false
	/// counts as pressed while the raw axis is below -0.1.
	/// </summary>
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
	/// <summary>
	/// Covers every joystick button KeyCode, from JoystickButton0 through Joystick4Button19, since
	/// those values are contiguous in the KeyCode enum.
	/// </summary>
	public static bool IsJoystick(KeyCode k) {
		return k >= KeyCode.JoystickButton0 && k <= KeyCode.Joystick4Button19;
	}
	/// <summary>
	/// Returns a short name, or an empty string for unlisted keys, which FullLabelText then leaves
	/// out. Letters keep their enum name, generic pad buttons become "J" plus the index
	/// (JoystickButton3 gives "J3"), and keypad digits drop the six-letter "Keypad" prefix (Keypad7
	/// gives "KP7"). Numbered-pad buttons such as Joystick1Button0, and KeyCode.None, give empty.
	/// </summary>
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
	/// <summary>
	/// Builds text such as "[Left] or -Horizontal" or "[Space] or [J2]". An axis binding takes the
	/// alt key's place and shows only with includeJoysticks; otherwise a joystick alt key is hidden
	/// unless includeJoysticks. With no main key label the alt text stands alone without "or", and
	/// both empty give an empty string.
	/// </summary>
	public override string FullLabelText(bool includeJoysticks) {
		var keyText = KeyLabel(key);
		if(!string.IsNullOrEmpty(keyText))
			keyText = "["+keyText+"]";
		string altText = null;
		if(!string.IsNullOrEmpty(joyAxis)) {
			if(includeJoysticks)
				altText = (joyAxisPositive ? "+" : "-")+joyAxis;
		}
		else {
			if(includeJoysticks || !IsJoystick(altKey))
				altText = KeyLabel(altKey);
			if(!string.IsNullOrEmpty(altText))
				altText = "["+altText+"]";
		}
		return (string.IsNullOrEmpty(keyText) ? string.Empty : keyText)+(string.IsNullOrEmpty(altText) ? string.Empty :
			(string.IsNullOrEmpty(keyText) ? altText : " or "+altText));
	}
	/// <summary>
	/// Level-triggered: true in every frame the axis is past 0.1 in the bound direction or either
	/// key is held, polled directly rather than from the cached edges.
	/// </summary>
	public override bool Pressed() {
		if(!string.IsNullOrEmpty(joyAxis)) {
			var a = Input.GetAxisRaw(joyAxis);
			if(joyAxisPositive ? a > .1f : a < -.1f)
				return true;
		}
		return Input.GetKey(key) || (altKey != KeyCode.None && Input.GetKey(altKey));
	}

	public override bool Down() { //checks if the button or key was pressed down. is better to use the events below for more frame specific detection.
		// Combines the axis edge from Update, a forced press and either key's key-down, so it is
		// valid only in a frame after Update has run.
		return (!string.IsNullOrEmpty(joyAxis) && joyAxisDown) || joyKeyDown ||
			Input.GetKeyDown(key) || (altKey != KeyCode.None && Input.GetKeyDown(altKey));
	}

	public override bool DownEvent() { //Checks if the button or key was pressed.
		// Joystick presses produce no IMGUI key events, so a forced press is reported only in the
		// Repaint pass to count it once per frame; the axis edge is reported in every event pass
		// of that frame.
		return (!string.IsNullOrEmpty(joyAxis) && joyAxisDown) || (Event.current.type == EventType.Repaint && joyKeyDown) ||
			(Event.current.type == EventType.KeyDown && (Event.current.keyCode == key || (altKey != KeyCode.None && Event.current.keyCode == altKey)));
	}
	public override bool DownKeyEvent() { //Checks if the keyboard button was pressed. Will ignore game pad buttons.
		// Unlike DownEvent, axis edges and forced presses are ignored here.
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
			// Forced releases count in the Repaint pass; keyboard releases come from the KeyUp
			// event of either bound key.
			return (Event.current.type == EventType.Repaint && joyKeyUp) ||
				(Event.current.type == EventType.KeyUp && (Event.current.keyCode == key || (altKey != KeyCode.None && Event.current.keyCode == altKey)));
		}
	}
}


[Serializable]
public class GameInputAxis : GameInputField {
	/// <summary>
	/// Name of an input axis read raw, with no smoothing; invert flips its sign.
	/// </summary>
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
	/// <summary>
	/// Collapses the axis to -1, 0 or 1 with a 0.01 dead zone: a raw 0.005 gives 0 and -0.3 gives
	/// -1.
	/// </summary>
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

[Serializable]
public class GameInputController {
	/// <summary>
	/// ResetToDefaults creates new objects for all of these, so references taken earlier stop
	/// following the live bindings.
	/// </summary>
	public GameInputKey back, select, left, right, up, down, jump, attack, rest;
	public GameInputAxis walk, climb;

	/// <summary>
	/// Binding waiting in DoGUI for a new key, or null; while set, menu focus movement and Select
	/// are paused.
	/// </summary>
	GameInputKey editing;
	bool editingStarted; // the key being edited was chosen this frame
	KeyCode taken; // the key that the key editor took, until it is released
	/// <summary>
	/// True only in the frame Update sees the taken key released; read through TakenKeyReleased.
	/// </summary>
	bool takenReleased;

	// Keyboard/gamepad focus of the menu buttons drawn through Button, counted in the Repaint pass.
	bool hFocus;
	/// <summary>
	/// Index of the focused button among those drawn last frame, or -1 for none. focusIndex counts
	/// buttons in the current Repaint, and Update turns it into focusCount and restarts it at 0.
	/// </summary>
	int focus = -1;
	int focusCount, focusIndex;
	/// <summary>
	/// focusPressed is decided once in Update; lastSelected marks whether the button just passed to
	/// Focus was chosen.
	/// </summary>
	bool focusPressed, lastSelected;

	/// <summary>
	/// Fills every binding so a new controller works before LoadFromPrefs is called.
	/// </summary>
	public GameInputController() {
		ResetToDefaults();
	}

	/// <summary>
	/// Fixed order used by Update, DoGUI and the prefs methods; an action left out here is neither
	/// polled, shown nor saved.
	/// </summary>
	GameInputKey[] Keys() {
		return new GameInputKey[] { back, select, left, right, up, down, jump, attack, rest };
	}

	/// <summary>
	/// Also cancels any key edit in progress. The arrow keys use the Horizontal/Vertical axes as
	/// their joystick side, so they get no alternate key.
	/// </summary>
	public void ResetToDefaults() {
		back = new GameInputKey(KeyCode.Escape, KeyCode.JoystickButton1, "Back", "Leave a menu");
		select = new GameInputKey(KeyCode.Return, KeyCode.JoystickButton0, "Select", "Press the chosen menu button");
		left = new GameInputKey(KeyCode.LeftArrow, "Horizontal", false, "Left", "Walk left");
		right = new GameInputKey(KeyCode.RightArrow, "Horizontal", true, "Right", "Walk right");
		up = new GameInputKey(KeyCode.UpArrow, "Vertical", true, "Up", "Climb up");
		down = new GameInputKey(KeyCode.DownArrow, "Vertical", false, "Down", "Climb down");
		jump = new GameInputKey(KeyCode.Space, KeyCode.JoystickButton2, "Jump", "Jump over gaps and creatures");
		attack = new GameInputKey(KeyCode.A, KeyCode.JoystickButton3, "Attack", "Attack what is ahead");
		rest = new GameInputKey(KeyCode.R, "Rest", "Rest until healed");
		walk = new GameInputAxis("Horizontal", "Walk", "Stick: walk left and right");
		climb = new GameInputAxis("Vertical", false, "Climb", "Stick: climb up and down");
		editing = null;
	}

	public void Update() {
		foreach(var k in Keys()) {
			k.ClearEvents();
			var now = false;
			if(!string.IsNullOrEmpty(k.joyAxis)) {
				var a = Input.GetAxisRaw(k.joyAxis);
				now = k.joyAxisPositive ? a > .1f : a < -.1f;
			}
			// Edge detection against last frame: the axis going from 0.0 to 0.5 gives joyAxisDown;
			// staying at 0.5 gives neither edge; falling to 0 gives joyAxisUp.
			k.joyAxisDown = now && !k.joyAxisLastFrame;
			k.joyAxisUp = !now && k.joyAxisLastFrame;
			k.joyAxisLastFrame = now;
		}
		// taken is cleared only here, after its key-up, so a key captured by the editor is flagged
		// for exactly one frame.
		takenReleased = taken != KeyCode.None && Input.GetKeyUp(taken);
		if(takenReleased)
			taken = KeyCode.None;
		// Buttons numbered during last frame's Repaint become this frame's focus range; the
		// counter restarts for the next Repaint.
		focusCount = focusIndex;
		focusIndex = 0;
		if(editing == null && focusCount > 0) {
			// Down/Right move forward and Up/Left back, with Left/Right only after
			// AllowHFocus(true) in the previous frame. From no focus, forward picks the first
			// button and back the last; otherwise the index wraps, e.g. focus 0 of 3 moving back
			// gives (0 - 1 + 3) % 3 = 2.
			var move = down.Down() || (hFocus && right.Down()) ? 1 : up.Down() || (hFocus && left.Down()) ? -1 : 0;
			if(move != 0)
				focus = focus < 0 ? (move > 0 ? 0 : focusCount - 1) : (focus + move + focusCount) % focusCount;
		}
		// Drops the focus when fewer buttons were drawn, or none, so the index never points past
		// the list.
		if(focus >= focusCount)
			focus = -1;
		// Decided once per frame so the focused button sees the same Select press in its Repaint.
		focusPressed = focus >= 0 && editing == null && select.Down();
		lastSelected = false;
		// Cleared every frame, so AllowHFocus must be called again each frame to keep Left/Right
		// moving the focus.
		hFocus = false;
		editingStarted = false;
	}

	/// <summary>
	/// Only the Repaint pass numbers buttons, because IMGUI runs several passes per frame and each
	/// would count them again. A mouse click counts in any pass; a key choice counts only for the
	/// focused index while GUI.enabled, so a disabled button keeps its number but can't be chosen.
	/// </summary>
	bool Focus(bool clicked) {
		if(Event.current.type != EventType.Repaint)
			return clicked;
		lastSelected = focusIndex++ == focus && focusPressed && GUI.enabled;
		return clicked || lastSelected;
	}
	public void AllowHFocus(bool allow) {
		hFocus = allow;
	}
	// Whether the button just drawn has the focus and was chosen by a key or gamepad press this frame.
	public bool FocusSelected() {
		return Event.current.type == EventType.Repaint && lastSelected;
	}

	/// <summary>
	/// Every Button overload takes a focus slot, so the number and order of Button calls must stay
	/// the same between frames for the focus to stay on the same control.
	/// </summary>
	public bool Button(string text, params GUILayoutOption[] options) {
		return Focus(GUILayout.Button(text, options));
	}
	public bool Button(string text, GUIStyle style, params GUILayoutOption[] options) {
		return Focus(GUILayout.Button(text, style, options));
	}
	public bool Button(GUIContent content, params GUILayoutOption[] options) {
		return Focus(GUILayout.Button(content, options));
	}
	public bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) {
		return Focus(GUILayout.Button(content, style, options));
	}
	public bool Button(Texture image, params GUILayoutOption[] options) {
		return Focus(GUILayout.Button(image, options));
	}
	public bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options) {
		return Focus(GUILayout.Button(image, style, options));
	}
	/// <summary>
	/// Toggles and text fields take no focus slot, so the focus keys skip them.
	/// </summary>
	public bool Toggle(bool value, string text, params GUILayoutOption[] options) {
		return GUILayout.Toggle(value, text, options);
	}
	public bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) {
		return GUILayout.Toggle(value, text, style, options);
	}
	public string TextField(string text, params GUILayoutOption[] options) {
		return GUILayout.TextField(text, options);
	}
	/// <summary>
	/// Text is cut after GUILayout returns it, so a character typed past maxLength is dropped in
	/// the same frame; a negative maxLength makes Substring throw.
	/// </summary>
	public string TextField(string text, int maxLength, params GUILayoutOption[] options) {
		return Cut(GUILayout.TextField(text, options), maxLength);
	}
	public string TextField(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options) {
		return Cut(GUILayout.TextField(text, style, options), maxLength);
	}
	public string PasswordField(string text, int maxLength, params GUILayoutOption[] options) {
		return Cut(GUILayout.PasswordField(text, '*', options), maxLength);
	}
	static string Cut(string s, int maxLength) {
		return s.Length > maxLength ? s.Substring(0, maxLength) : s;
	}
	/// <summary>
	/// Snaps to multiples of step counted from zero, not from min: step 0.25 turns 0.6 into 0.5; a
	/// step of 0 or less leaves the value unrounded.
	/// </summary>
	public float HorizontalSlider(float value, float min, float max, float step, params GUILayoutOption[] options) {
		var v = GUILayout.HorizontalSlider(value, min, max, options);
		return step > 0 ? Mathf.Round(v / step) * step : v;
	}

	// The key editor of the Controls options: choose a key, then press the new one (Escape cancels).
	public void DoGUI() {
		foreach(var k in Keys()) {
			GUILayout.BeginHorizontal();
			GUILayout.Label(k.label, GUILayout.Width(100));
			// editingStarted stops the same frame's events from being read as the new key, so the
			// press that chose this row does not bind itself.
			if(Button(k == editing ? "Press a key..." : k.FullLabelText(true), GUILayout.Width(200))) {
				editing = k;
				editingStarted = true;
			}
			GUILayout.Label(k.description);
			GUILayout.EndHorizontal();
		}
		foreach(var a in new GameInputAxis[] { walk, climb })
			GUILayout.Label(a.label + " (" + a.axisname + "): " + a.description);
		if(editing == null || editingStarted)
			return;
		var pressed = KeyCode.None;
		// The keyboard key comes from the IMGUI KeyDown event, which is used up so other GUI code
		// does not also act on it.
		if(Event.current.type == EventType.KeyDown && Event.current.keyCode != KeyCode.None) {
			pressed = Event.current.keyCode;
			Event.current.Use();
		}
		// Pad buttons send no IMGUI events, so they are polled; a pad button in the same frame
		// overrides a keyboard key, and the highest index wins.
		for(var j = KeyCode.JoystickButton0; j <= KeyCode.JoystickButton19; j++)
			if(Input.GetKeyDown(j))
				pressed = j;
		// Recorded so its later release is reported through TakenKeyReleased instead of acting as
		// that key's own action.
		if(pressed != KeyCode.None)
			taken = pressed;
		if(pressed == KeyCode.Escape)
			editing = null;
		else if(pressed != KeyCode.None) {
			// A pad button becomes altKey only for bindings with no axis; otherwise, and for every
			// keyboard key, it replaces the main key. Escape always cancels, so it can't be bound
			// here.
			if(GameInputKey.IsJoystick(pressed) && string.IsNullOrEmpty(editing.joyAxis))
				editing.altKey = pressed;
			else
				editing.key = pressed;
			editing = null;
		}
	}
	// The release of a key that the key editor took is not the key's own press (Back, say).
	public bool TakenKeyReleased() {
		return takenReleased;
	}
	public void ClearEditing() {
		editing = null;
	}

	public void SaveToPrefs() {
		foreach(var k in Keys())
			PlayerPrefs.SetString("input." + k.label, k.key + "," + k.altKey);
		PlayerPrefs.Save();
	}
	public void LoadFromPrefs() {
		foreach(var k in Keys()) {
			// Missing or malformed entries keep the current binding; both halves must parse before
			// either is applied.
			var s = PlayerPrefs.GetString("input." + k.label, string.Empty).Split(',');
			KeyCode key, altKey;
			if(s.Length == 2 && Enum.TryParse(s[0], out key) && Enum.TryParse(s[1], out altKey)) {
				k.key = key;
				k.altKey = altKey;
			}
		}
	}
}
