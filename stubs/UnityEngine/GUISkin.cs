// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.
using System.Collections.Generic;

namespace UnityEngine {
	public class GUISkin : Object {
		readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

		public Font font { get; set; }

		public GUIStyle GetStyle(string styleName) {
			styleName = styleName ?? "";
			if (!styles.TryGetValue(styleName, out var s)) {
				s = new GUIStyle();
				styles[styleName] = s;
			}
			return s;
		}
	}
}
