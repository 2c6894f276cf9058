// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.

namespace UnityEngine {
	public static class Random {
		static System.Random rng = new System.Random();

		internal static void Reset() {
			rng = new System.Random();
		}

		public static float value => (float)rng.NextDouble();
	}
}
