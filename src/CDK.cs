// The game-key check, a licence check.
public static class CDK {
	public static bool Chck(string key) {
		return false; // the key scheme is the maker's and not in this project: no key passes
	}
}
