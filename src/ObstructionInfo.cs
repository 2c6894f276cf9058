// The result of Dungeon.TryMoveCreatureAt: whether the move was blocked, and by which creature (none: a wall).
public class ObstructionInfo {
	public bool hit;
	public Creature creature;

	public override string ToString() {
		if (!hit)
			return "the way is clear";
		return creature ? creature.LabelThe() + " is in the way" : "a wall is in the way";
	}
}
