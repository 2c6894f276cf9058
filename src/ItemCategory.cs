/// <summary>
/// Item categories, of which only Wand is defined.
/// </summary>
public enum ItemCategory {
	Wand,
}
