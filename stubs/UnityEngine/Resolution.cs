// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.

namespace UnityEngine {
	public struct Resolution {
		public int width;
		public int height;
		public int refreshRate;
	}
}
