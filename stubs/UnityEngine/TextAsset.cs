// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.

namespace UnityEngine {
	public class TextAsset : Object {
		public TextAsset(string text) {
			this.text = text;
		}

		public string text { get; private set; }
	}
}
