// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine {
	/// <summary>
	/// Instead of drawing, this stub records each label, button, toggle, field and slider as a text
	/// line during a Repaint pass, and answers clicks and typed text from the current test event,
	/// matching buttons by their text and fields by their order; Unity's GUI draws and reads real
	/// input.
	/// </summary>
	public static class GUI {
		internal static readonly List<string> lines = new List<string>();
		static Event pass;
		static bool repaint, clickUsed;
		static int fieldCount;

		public static Color color = Color.white;
		public static bool enabled = true;
		public static GUISkin skin = new GUISkin();

		internal static void Reset() {
			lines.Clear();
			pass = null;
			skin = new GUISkin();
			BeginCall();
		}

		internal static void BeginPass(Event ev) {
			pass = ev;
			repaint = ev.type == EventType.Repaint;
			clickUsed = false;
			fieldCount = 0;
			if (repaint)
				lines.Clear();
		}

		internal static void EndPass() {
			pass = null;
		}

		internal static void BeginCall() {
			enabled = true;
			color = Color.white;
		}

		static string Off => enabled ? "" : " (off)";

		static bool Clicked(string text) {
			if (pass.click == null || clickUsed || !enabled || pass.type == EventType.Used || text != pass.click)
				return false;
			clickUsed = true;
			return true;
		}

		internal static string TexName(Texture t) => t ? (t.name ?? "") : "";

		internal static void DoLabel(string text) {
			if (pass != null && repaint && !string.IsNullOrEmpty(text))
				lines.Add(text);
		}

		internal static void DoLabel(Texture t) {
			if (t)
				DoLabel("<" + TexName(t) + ">");
		}

		internal static void DoLabel(GUIContent c) {
			if (c == null)
				return;
			if (!string.IsNullOrEmpty(c.text))
				DoLabel(c.text);
			else
				DoLabel(c.image);
		}

		// A button with both text and an icon shows the icon's name after the text: "[dagger] <dagger>".
		internal static bool DoButton(string text, GUIContent content = null) {
			if (pass == null)
				return false;
			text = text ?? "";
			if (repaint) {
				var icon = content != null && !string.IsNullOrEmpty(content.text) && content.image ? " <" + TexName(content.image) + ">" : "";
				lines.Add("[" + text + "]" + icon + Off);
				return false;
			}
			return Clicked(text);
		}

		internal static string ContentText(GUIContent c) {
			if (c == null)
				return "";
			return string.IsNullOrEmpty(c.text) ? TexName(c.image) : c.text;
		}

		internal static bool DoToggle(bool value, string text) {
			if (pass == null)
				return value;
			text = text ?? "";
			if (repaint) {
				lines.Add("toggle " + (value ? "on " : "off ") + text + Off);
				return value;
			}
			return Clicked(text) ? !value : value;
		}

		internal static string DoField(string value, bool password) {
			value = value ?? "";
			if (pass == null)
				return value;
			int n = ++fieldCount;
			if (repaint) {
				lines.Add("field " + n + ": " + (password ? new string('*', value.Length) : value) + Off);
				return value;
			}
			if (pass.typeIndex == n && pass.typeText != null && enabled)
				return pass.typeText;
			return value;
		}

		internal static float DoSlider(float value, float left, float right) {
			if (pass == null)
				return value;
			int n = ++fieldCount;
			if (repaint) {
				lines.Add("slider " + n + ": " + value.ToString("0.###", CultureInfo.InvariantCulture) + Off);
				return value;
			}
			if (pass.typeIndex == n && enabled && float.TryParse(pass.typeText, NumberStyles.Float, CultureInfo.InvariantCulture, out var f))
				return Mathf.Clamp(f, Mathf.Min(left, right), Mathf.Max(left, right));
			return value;
		}

		public static bool Button(Rect position, Texture image) => DoButton(TexName(image));
		/// <summary>
		/// The position and style are ignored here, where Unity uses them to place and draw the
		/// button.
		/// </summary>
		public static bool Button(Rect position, string text, GUIStyle style) => DoButton(text);

		public static void Label(Rect position, string text, GUIStyle style) {
			DoLabel(text);
		}
	}
}
