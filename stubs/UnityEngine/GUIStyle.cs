// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.

namespace UnityEngine {
	public enum TextAnchor {
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}

	public class GUIStyle {
		public string name = "";
		public TextAnchor alignment;
		public int fontSize;
		public Font font;
		public bool wordWrap;
		public bool richText = true;

		public GUIStyle() { }

		public GUIStyle(GUIStyle other) {
			if (other == null)
				return;
			name = other.name;
			alignment = other.alignment;
			fontSize = other.fontSize;
			font = other.font;
			wordWrap = other.wordWrap;
			richText = other.richText;
		}

		public static implicit operator GUIStyle(string str) => GUI.skin.GetStyle(str);
	}
}
