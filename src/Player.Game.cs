using UnityEngine;

public static partial class Player {
	public static bool InDebugMode() {
		return PlayerPrefs.GetInt("debugMode", 0) == 1;
	}

	// Give Up: the game ends, its save is deleted and level 0's main menu opens.
	public static void DoQuitDialog() {
		Dungeon.DeleteSavedGame(Dungeon.currentGame.id);
		Dungeon.currentGame = null;
		Application.LoadLevel(0);
	}
}
