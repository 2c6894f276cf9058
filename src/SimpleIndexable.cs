/// <summary>
/// Empty interface with no members.
/// </summary>
public interface SimpleIndexable {
}
