// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.

namespace UnityEngine {
	public static class Time {
		public static float time { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;

		public static float deltaTime => 0.02f * timeScale;

		internal static void EndFrame() {
			time += deltaTime;
			frameCount++;
		}

		internal static void Reset() {
			time = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}
}
