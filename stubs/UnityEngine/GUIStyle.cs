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
		public TextAnchor alignment;
		public int fontSize;
		public Font font;

		public GUIStyle() { }

		public GUIStyle(GUIStyle other) {
			if (other == null)
				return;
			alignment = other.alignment;
			fontSize = other.fontSize;
			font = other.font;
		}

		public static implicit operator GUIStyle(string str) => GUI.skin.GetStyle(str);
	}
}
