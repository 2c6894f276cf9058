using UnityEngine;

// A kind of creature: its body box (x wide, y high, z deep, feet at the position), its depth speed,
// walking speed, hit points and bare-handed damage.
[System.Serializable]
public class MonsterType {
	public string name = string.Empty;
	public float xSize = 0.6f, ySize = 1.8f, zSize = 0.6f, zSpeed = 2, walkSpeed = 3;
	public int hp = 10, damage = 1;

	public MonsterType() {
	}

	public MonsterType(string name, float xSize, float ySize, float zSize, float walkSpeed, int hp, int damage) {
		this.name = name;
		this.xSize = xSize;
		this.ySize = ySize;
		this.zSize = zSize;
		this.walkSpeed = walkSpeed;
		this.hp = hp;
		this.damage = damage;
	}
}
