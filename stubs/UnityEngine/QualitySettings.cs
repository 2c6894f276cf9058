// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.

namespace UnityEngine {
	public static class QualitySettings {
		static int level = 3;

		public static int vSyncCount = 1;
		public static int antiAliasing;

		public static string[] names => new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		public static int GetQualityLevel() => level;

		public static void SetQualityLevel(int index) {
			SetQualityLevel(index, true);
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges) {
			level = Mathf.Clamp(index, 0, 5);
		}

		internal static void Reset() {
			level = 3;
			vSyncCount = 1;
			antiAliasing = 0;
		}
	}
}
