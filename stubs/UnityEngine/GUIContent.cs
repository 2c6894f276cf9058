// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.

namespace UnityEngine {
	public class GUIContent {
		public string text = "";
		public Texture image;

		public GUIContent(string text) {
			this.text = text;
		}

		public GUIContent(string text, Texture image) {
			this.text = text;
			this.image = image;
		}
	}
}
