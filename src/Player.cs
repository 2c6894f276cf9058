using UnityEngine;

// The player: the creature it controls, and the game's answers to what happens to it.
public static partial class Player {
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

	public static bool IsResting() {
		return creature && creature.controlRest;
	}
}
