using UnityEngine;

// The player: the creature it controls, and the game's answers to what happens to it.
public static class Player {
	public static Creature creature;

	// Stops resting and the automatic actions (walking to a chosen place).
	public static void Interrupt() {
		if (!creature)
			return;
		creature.controlRest = false;
		creature.targetLocation = Vector3.zero;
	}

	// The player walked into a wall.
	public static void DoBumped() {
		Interrupt();
	}

	public static void OnRoomChange(Room prev, Room now) {
		creature.Log("Room change " + (prev ? prev.name : "none") + " to " + now.name);
	}

	// The player went into another section of the map: the map shows that section.
	public static void OnChangeSection() {
		MapLayer.shownSection = creature.currentRoom.section;
		creature.Log("Section " + MapLayer.shownSection);
	}

	// While no menu is open, the input keys steer the player's creature.
	public static void ReadControl(GameInputController input) {
		if (!creature)
			return;
		if (UI.mode != UIMode.None) {
			creature.control = Vector2.zero;
			return;
		}
		creature.control = new Vector2((input.right.Pressed() ? 1 : 0) - (input.left.Pressed() ? 1 : 0),
			(input.up.Pressed() ? 1 : 0) - (input.down.Pressed() ? 1 : 0));
		creature.controlJump |= input.jump.Down();
		creature.controlAttackNow |= input.attack.Down();
		creature.controlRest |= input.rest.Down();
	}

	public static bool IsResting() {
		return creature && creature.controlRest;
	}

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
