// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.

namespace UnityEngine {
	/// <summary>
	/// Every layout call forwards to the recording GUI stub; options, styles and spacing are
	/// ignored, group and area calls do nothing, and BeginScrollView hands back the position it
	/// got, whereas Unity lays out and draws the controls.
	/// </summary>
	public static class GUILayout {
		public static void Label(string text, params GUILayoutOption[] options) => GUI.DoLabel(text);
		public static void Label(Texture image, params GUILayoutOption[] options) => GUI.DoLabel(image);
		public static void Label(GUIContent content, params GUILayoutOption[] options) => GUI.DoLabel(content);
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.DoLabel(text);
		public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options) => GUI.DoLabel(image);
		public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => GUI.DoLabel(content);
		public static bool Button(string text, params GUILayoutOption[] options) => GUI.DoButton(text);
		public static bool Button(Texture image, params GUILayoutOption[] options) => GUI.DoButton(GUI.TexName(image));
		public static bool Button(GUIContent content, params GUILayoutOption[] options) => GUI.DoButton(GUI.ContentText(content), content);
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.DoButton(text);
		public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options) => GUI.DoButton(GUI.TexName(image));
		public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => GUI.DoButton(GUI.ContentText(content), content);
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => GUI.DoToggle(value, text);
		// Text drawn in a style's own font shows that font's name, so toggles in several fonts can be told apart.
		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) =>
			GUI.DoToggle(value, style != null && style.font ? text + " (" + style.font.name + ")" : text);
		public static string TextField(string text, params GUILayoutOption[] options) => GUI.DoField(text, false);
		public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.DoField(text, false);
		/// <summary>
		/// The recorded line always masks with '*', whatever maskChar is given, where Unity draws
		/// maskChar.
		/// </summary>
		public static string PasswordField(string password, char maskChar, params GUILayoutOption[] options) => GUI.DoField(password, true);
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) => GUI.DoSlider(value, leftValue, rightValue);
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
		public static void EndScrollView() { }
		public static GUILayoutOption Width(float width) => new GUILayoutOption(GUILayoutOption.Type.Width, width);
		public static GUILayoutOption Height(float height) => new GUILayoutOption(GUILayoutOption.Type.Height, height);
		public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption(GUILayoutOption.Type.ExpandWidth, expand);
	}
}
