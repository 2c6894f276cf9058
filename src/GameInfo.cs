using System.Collections.Generic;

// A saved game, as the menus list it: its file id and the lines that name it.
[System.Serializable]
public class GameInfo {
	public string id, name, build;
	public int version, seed;
	public GameMode mode;

	public static GameInfo Parse(string id, Dictionary<string,string> values) {
		var info = new GameInfo();
		info.id = id;
		info.name = values.ContainsKey("name") ? values["name"] : id;
		info.build = values.ContainsKey("build") ? values["build"] : string.Empty;
		if(values.ContainsKey("version"))
			int.TryParse(values["version"], out info.version);
		if(values.ContainsKey("seed"))
			int.TryParse(values["seed"], out info.seed);
		if(values.ContainsKey("mode"))
			System.Enum.TryParse(values["mode"], out info.mode);
		return info;
	}
}
