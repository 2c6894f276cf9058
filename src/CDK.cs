using System.Text.RegularExpressions;

public static class CDK {
	public static bool Chck(string key) {
		if(key == null || !Regex.IsMatch(key, "^[A-Za-z0-9-]{25,29}$"))
			return false;
		return false; // the key scheme is the maker's and not in this project: no key passes
	}
}
