// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.

namespace UnityEngine {
	/// <summary>
	/// Screen values are plain fields starting at 1280 by 720, and SetResolution only stores its
	/// arguments, with 60 Hz when no rate is given.
	/// </summary>
	public static class SleepTimeout {
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen {
		public static int width = 1280;
		public static int height = 720;
		public static bool fullScreen;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
		public static Resolution currentResolution = Res(1280, 720);

		static Resolution Res(int w, int h) => new Resolution { width = w, height = h, refreshRate = 60 };
		public static Resolution[] resolutions => new[] { Res(1024, 768), Res(1280, 720), Res(1920, 1080) };

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) {
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
			currentResolution = new Resolution { width = width, height = height, refreshRate = preferredRefreshRate > 0 ? preferredRefreshRate : 60 };
		}

		internal static void Reset() {
			width = 1280;
			height = 720;
			fullScreen = false;
			sleepTimeout = SleepTimeout.SystemSetting;
			currentResolution = Res(1280, 720);
		}
	}
}
