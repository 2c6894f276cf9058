using System;
using System.IO;
using UnityEngine;

// Starts the game as the start program does (with the site stand-in running), on a fresh engine
// and, unless one is given, a PlayerPrefs file in a folder of its own.
public static class TestGame {
	public static string[] Start(string prefsFile = null, bool mobile = false) {
		GC.KeepAlive(SiteFixture.shared);
		Engine.Reset();
		if(prefsFile == null) {
			var dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			prefsFile = Path.Combine(dir, "prefs.txt");
		}
		PlayerPrefs.path = prefsFile;
		Application.persistentDataPath = Path.GetDirectoryName(prefsFile);
		UI.mobile = mobile;
		UI.mode = UIMode.None;
		Scenes.Register();
		return Engine.RunUntilIdle();
	}

	public static string[] Click(string text) {
		Engine.Click(text);
		return Engine.RunUntilIdle();
	}
}
