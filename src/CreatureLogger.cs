using System.Collections.Generic;

// A creature's debug trace: Creature.Log writes here while a logger is set (null turns it off).
public class CreatureLogger {
	public List<string> lines = new List<string>();

	public void Add(string s) {
		lines.Add(s);
	}
}
