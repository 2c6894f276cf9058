using System.Collections.Generic;
using UnityEngine;

// A room of the dungeon: a box from xMin to xMax, floorY to ceilingY and zMin to zMax (depth).
// Passages are narrow rooms that join two others end to end. The floor, ceiling and walls are
// BoxColliders, so the player's CharacterController meets them.
[System.Serializable]
public class Room : MonoBehaviour {
	public float xMin, xMax, floorY, ceilingY = 4, zMin = Creature.minCreatureZ, zMax = Creature.maxCreatureZ;
	public bool isPassage;
	public int section;
	// Ladders and the like: x from xMin to xMax, y from yMin (the bottom) to yMax.
	public Rect[] climbZones = new Rect[0];
	public List<SpecialWall> specialWalls = new List<SpecialWall>();

	public float FloorY() {
		return floorY;
	}

	public bool Contains(Vector3 p) {
		return p.x >= xMin && p.x <= xMax && p.y >= floorY - 0.5f && p.y < ceilingY && p.z >= zMin && p.z <= zMax;
	}

	public virtual void PlayerEnter() {
		Player.creature.Log("Enter " + name);
	}

	public virtual void PlayerExit() {
		Player.creature.Log("Exit " + name);
	}

	public void UpdateClimbZoneInfo(Creature c) {
		var p = c.transform.position;
		c.climbZone = false;
		c.climbZoneBottom = false;
		foreach (var z in climbZones) {
			if (p.x >= z.xMin && p.x <= z.xMax && p.y >= z.yMin - 0.01f && p.y <= z.yMax) {
				c.climbZone = true;
				c.climbZoneBottom = p.y <= z.yMin + 0.01f;
				break;
			}
		}
		// climbDir follows the up/down control while on a climb zone; 0 is crossing it sideways.
		c.climbDir = !c.climbZone || c.control.y == 0 ? 0 : c.control.y > 0 ? 1 : -1;
	}

	public SpecialWall SpecialWallsAt(float x) {
		foreach (var w in specialWalls) {
			if (w && x >= w.xMin && x <= w.xMax)
				return w;
		}
		return null;
	}

	// Floor, ceiling, back and front walls, and an end wall on each side. A room joined at an end
	// gets only the part of that end wall around the opening into the other room (none when the
	// opening is its whole end, as for a passage), so no wall juts into the other room.
	public void BuildWalls(Room left, Room right) {
		AddBox(xMin, xMax, floorY - 1, floorY, zMin - 1, zMax + 1);
		AddBox(xMin, xMax, ceilingY, ceilingY + 1, zMin - 1, zMax + 1);
		AddBox(xMin, xMax, floorY - 1, ceilingY + 1, zMin - 1, zMin);
		AddBox(xMin, xMax, floorY - 1, ceilingY + 1, zMax, zMax + 1);
		AddEnd(xMin - 1, xMin, left);
		AddEnd(xMax, xMax + 1, right);
	}

	void AddEnd(float x0, float x1, Room n) {
		if (!n) {
			AddBox(x0, x1, floorY - 1, ceilingY + 1, zMin - 1, zMax + 1);
			return;
		}
		float y0 = Mathf.Max(floorY, n.floorY), y1 = Mathf.Min(ceilingY, n.ceilingY);
		float z0 = Mathf.Max(zMin, n.zMin), z1 = Mathf.Min(zMax, n.zMax);
		AddBox(x0, x1, floorY, y0, zMin, zMax);
		AddBox(x0, x1, y1, ceilingY, zMin, zMax);
		AddBox(x0, x1, y0, y1, zMin, z0);
		AddBox(x0, x1, y0, y1, z1, zMax);
	}

	void AddBox(float x0, float x1, float y0, float y1, float z0, float z1) {
		if (x1 <= x0 || y1 <= y0 || z1 <= z0)
			return;
		var g = new GameObject(name + " wall");
		g.transform.parent = transform;
		g.transform.position = new Vector3((x0 + x1) / 2, (y0 + y1) / 2, (z0 + z1) / 2);
		g.AddComponent<BoxCollider>().size = new Vector3(x1 - x0, y1 - y0, z1 - z0);
	}
}
