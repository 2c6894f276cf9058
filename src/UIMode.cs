/// <summary>
/// Four named UI states; None, being zero, is the default value of any field of this type.
/// </summary>
public enum UIMode {
	None, Menus, Generation, Loading,
}
