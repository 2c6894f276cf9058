// The map's layers: rooms are grouped into sections, and the map shows the player's section.
public static class MapLayer {
	public static int shownSection = -1;

	public static bool SameSection(Room a, Room b) {
		return a && b && a.section == b.section;
	}
}
