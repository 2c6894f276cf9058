using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

// The saves half of Dungeon: new, saved and restarted games, one text file each (key=value lines).
public partial class Dungeon : MonoBehaviour {
	public static GameMode gameMode;
	public static bool testNoLoader, loadingGame, reloadingGame;
	public static GameInfo currentGame;
	static string lastSaveData;

	public virtual void Start() {
		if(reloadingGame) {
			reloadingGame = false;
			NewGame(currentGame);
			// The fresh start replaces the save, and a second load queued by the Loading menu loads it.
			Save();
			loadingGame = true;
		}
		else if(loadingGame) {
			var pending = UI.instance.TakeLoadPending();
			if(pending != null)
				currentGame = pending;
			if(!LoadGame())
				return;
		}
		else {
			var info = new GameInfo();
			info.id = DateTime.Now.Ticks.ToString("x");
			info.name = string.IsNullOrEmpty(UI.instance.defaultPlayerName) ? "Adventurer" : UI.instance.defaultPlayerName;
			info.seed = 1 + Mathf.FloorToInt(UnityEngine.Random.value * 999999999);
			info.mode = gameMode;
			NewGame(info);
		}
		UI.mode = UIMode.None;
		UI.instance.GoBackTo(Menu.Main);
	}

	void NewGame(GameInfo info) {
		currentGame = info;
		BuildLevel(info.seed);
		Player.creature.gameObject.name = info.name;
	}

	bool LoadGame() {
		lastSaveData = null;
		try {
			lastSaveData = File.ReadAllText(SavePath(currentGame.id));
			var values = ParseSaveData(lastSaveData);
			var pos = new Vector3(ParseFloat(values["x"]), ParseFloat(values["y"]), ParseFloat(values["z"]));
			var hp = int.Parse(values["hp"], CultureInfo.InvariantCulture);
			currentGame = GameInfo.Parse(currentGame.id, values);
			gameMode = currentGame.mode;
			NewGame(currentGame);
			var pc = Player.creature;
			pc.transform.position = pos;
			pc.fixedZ = pos.z;
			pc.hp = hp;
			var room = RoomAt(pos);
			if(room && room != pc.currentRoom) {
				pc.currentRoom.PlayerExit();
				pc.currentRoom = room;
				room.PlayerEnter();
			}
			return true;
		}
		catch(Exception e) {
			UI.instance.FatalError("Could not load " + currentGame.name + ": " + e.Message);
			return false;
		}
	}

	static float ParseFloat(string s) {
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	static Dictionary<string,string> ParseSaveData(string data) {
		var values = new Dictionary<string,string>();
		foreach(var line in data.Split('\n')) {
			int eq = line.IndexOf('=');
			if(eq > 0)
				values[line.Substring(0, eq)] = line.Substring(eq + 1).TrimEnd('\r');
		}
		return values;
	}

	static string SavePath(string id) {
		return Path.Combine(Application.persistentDataPath, "saves", id + ".txt");
	}

	public static GameInfo[] SavedGames() {
		var folder = Path.Combine(Application.persistentDataPath, "saves");
		if(!Directory.Exists(folder))
			return new GameInfo[0];
		return new DirectoryInfo(folder).GetFiles("*.txt").OrderByDescending(f => f.LastWriteTimeUtc).Take(3)
			.Select(f => GameInfo.Parse(Path.GetFileNameWithoutExtension(f.Name), ParseSaveData(File.ReadAllText(f.FullName)))).ToArray();
	}

	public static void StoreSavedGame(string id, string data) {
		Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "saves"));
		File.WriteAllText(SavePath(id), data);
	}

	public static void DeleteSavedGame(string id) {
		File.Delete(SavePath(id));
	}

	public void Save() {
		lastSaveData = CurrentGameSaveData();
		StoreSavedGame(currentGame.id, lastSaveData);
	}

	public void RestartGame() {
		reloadingGame = true;
	}

	public string CurrentGameSaveData() {
		var s = new StringBuilder();
		s.Append("version=216\n");
		s.Append("build=" + UI.instance.buildVersion.text.Trim() + "\n");
		s.Append("seed=" + currentGame.seed + "\n");
		s.Append("name=" + currentGame.name + "\n");
		s.Append("mode=" + gameMode + "\n");
		if(Player.creature) {
			var p = Player.creature.transform.position;
			s.Append("x=" + p.x.ToString("R", CultureInfo.InvariantCulture) + "\n");
			s.Append("y=" + p.y.ToString("R", CultureInfo.InvariantCulture) + "\n");
			s.Append("z=" + p.z.ToString("R", CultureInfo.InvariantCulture) + "\n");
			s.Append("hp=" + Player.creature.hp + "\n");
		}
		return s.ToString();
	}

	public static string LastGameSaveData() {
		return lastSaveData;
	}
}
