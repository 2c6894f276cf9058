// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.

namespace UnityEngine {
	public static class GUILayoutUtility {
		public static Rect GetLastRect() => new Rect(0, 0, 1, 1);
	}
}
