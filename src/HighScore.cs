/*
 * Holds one score entry, and Parse builds an array from the site's text.
 */
using System.Collections.Generic;
using System.Globalization;

[System.Serializable]
public class HighScore {
	public string user;
	public int score;
	public string character;
	public int level;
	public string race;
	public float depth;
	public string end;

	// The site's list: one score a line, tab-separated user, score, character, level, race, depth, end.
	public static HighScore[] Parse(string text) {
		var list = new List<HighScore>();
		foreach(var line in text.Split('\n')) {
			var f = line.TrimEnd('\r').Split('\t');
			// Lines with fewer than seven fields are skipped, and unparsable numbers stay 0.
			if(f.Length < 7)
				continue;
			var hs = new HighScore();
			hs.user = f[0];
			int.TryParse(f[1], out hs.score);
			hs.character = f[2];
			int.TryParse(f[3], out hs.level);
			hs.race = f[4];
			// Invariant culture, so "2.5" parses the same in any locale.
			float.TryParse(f[5], NumberStyles.Float, CultureInfo.InvariantCulture, out hs.depth);
			hs.end = f[6];
			list.Add(hs);
		}
		return list.ToArray();
	}
}
