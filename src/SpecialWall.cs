using UnityEngine;

// A stretch of a room's wall (xMin..xMax) that creatures set off by moving along it. A creature sets
// it off once when it steps onto it; Proceed resets the creature's trigger state to -1 when it
// moves where there is no special wall, so it can set it off again.
[System.Serializable]
public class SpecialWall : MonoBehaviour {
	public float xMin, xMax;

	public virtual void OnMonsterMoving(Creature c) {
		if (c.specialWallTriggerState >= 0)
			return;
		c.specialWallTriggerState = 0;
	}
}
