using UnityEngine;

[System.Serializable]
public class Weapon : Item {
	public int damage = 2;
	// The weapon's own model animation (a bow's "ready" and idle poses), if it has one.
	public Animation anim;
}
