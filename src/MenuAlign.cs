/// <summary>
/// Used by BeginPopup: centred on the given y, or flush with the bottom.
/// </summary>
public enum MenuAlign {
	Center, Bottom,
}
