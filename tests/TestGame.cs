using System;
using System.IO;
using UnityEngine;

// Starts the game as the start program does (with the site stand-in running), on a fresh engine
// and, unless one is given, a PlayerPrefs file in a folder of its own.
public static class TestGame {
	public static string[] Start(string prefsFile = null, bool mobile = false) {
		GC.KeepAlive(SiteFixture.shared);
		Engine.Reset();
		PlayerPrefs.path = prefsFile ?? NewPrefsFile();
		Application.persistentDataPath = Path.GetDirectoryName(PlayerPrefs.path);
		UI.mobile = mobile;
		UI.mode = UIMode.None;
		Scenes.Register();
		return Engine.RunUntilIdle();
	}

	// A PlayerPrefs file in a folder of its own (the saved games go beside it).
	public static string NewPrefsFile() {
		var dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return Path.Combine(dir, "prefs.txt");
	}

	public static string[] Click(string text) {
		Engine.Click(text);
		return Engine.RunUntilIdle();
	}
}
