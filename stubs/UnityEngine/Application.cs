// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.
using System.IO;

namespace UnityEngine {
	public enum ThreadPriority {
		Low = 0,
		Normal = 2
	}

	public static class Application {
		static string _dataPath;

		public static int loadedLevel { get; internal set; } = -1;
		public static string loadedLevelName { get; internal set; } = "";

		public static bool isEditor => false;
		public static bool isWebPlayer => false;

		public static int targetFrameRate { get; set; } = -1;
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;

		public static string dataPath {
			get { return _dataPath ?? Path.GetDirectoryName(Path.GetFullPath(PlayerPrefs.path)); }
			set { _dataPath = value; }
		}

		public static string persistentDataPath {
			get { return Directory.CreateDirectory(dataPath).FullName; }
			// Settable here, unlike Unity, where persistentDataPath and dataPath are read-only.
			set { dataPath = value; }
		}

		internal static void Reset() {
			_dataPath = null;
			loadedLevel = -1;
			loadedLevelName = "";
			targetFrameRate = -1;
			backgroundLoadingPriority = ThreadPriority.Normal;
		}

		public static void LoadLevel(int index) {
			Engine.Load(index);
		}

		public static AsyncOperation LoadLevelAsync(int index) => Engine.LoadAsync(index, false);
		public static AsyncOperation LoadLevelAdditiveAsync(int index) => Engine.LoadAsync(index, true);
		public static bool CanStreamedLevelBeLoaded(int index) => Engine.HasLevel(index);
		public static float GetStreamProgressForLevel(int index) => Engine.HasLevel(index) ? 1f : 0f;

		public static void Quit() {
			Engine.quitRequested = true;
		}

		/// <summary>
		/// Only writes the address out; Unity opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) {
			Engine.Write("Open URL: " + url, true);
		}

		// No renderer here: the shot is the screen's text lines.
		public static void CaptureScreenshot(string filename) {
			File.WriteAllLines(filename, Engine.screen);
		}
	}
}
