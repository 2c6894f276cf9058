// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.
using System.Diagnostics;

namespace UnityEngine {
	public static class Time {
		static Stopwatch clock = Stopwatch.StartNew();

		public static float time { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;

		public static float deltaTime => 0.02f * timeScale;
		public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;

		internal static void EndFrame() {
			time += deltaTime;
			frameCount++;
		}

		internal static void Reset() {
			time = 0f;
			frameCount = 0;
			timeScale = 1f;
			clock = Stopwatch.StartNew();
		}
	}
}
