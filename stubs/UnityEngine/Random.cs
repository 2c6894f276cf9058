// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.

namespace UnityEngine {
	public static class Random {
		static System.Random rng = new System.Random();
		static int _seed;

		internal static void Reset() {
			rng = new System.Random();
		}

		public static int seed {
			get { return _seed; }
			set {
				_seed = value;
				rng = new System.Random(value);
			}
		}

		public static float value => (float)rng.NextDouble();
		public static float Range(float min, float max) => min + (max - min) * (float)rng.NextDouble();
		public static int Range(int min, int max) => min >= max ? min : rng.Next(min, max);
	}
}
