// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.

namespace UnityEngine {
	public class Texture2D : Texture {
		public Texture2D(int width, int height) {
			this.height = height;
		}
	}
}
