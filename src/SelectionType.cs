/// <summary>
/// Selection mode passed to DrawIconList; only Single is defined.
/// </summary>
public enum SelectionType {
	Single,
}
