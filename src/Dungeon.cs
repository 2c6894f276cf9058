using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

// The dungeon level: its rooms and creatures, built from a seed, and the world rules for moving in
// it, and the saved games. Each frame every creature takes one step (Creature.Proceed).
public class Dungeon : MonoBehaviour {
	public static Dungeon instance;
	public bool debugCreatureTargeting;
	// The first ten are the player's classes and pets; the rest are the dungeon's creatures.
	public MonsterType[] monsterTypes = {
		new MonsterType("knight", 0.6f, 1.8f, 0.6f, 3, 20, 2),
		new MonsterType("valkyrie", 0.6f, 1.8f, 0.6f, 3, 20, 2),
		new MonsterType("wizard", 0.6f, 1.8f, 0.6f, 3, 12, 1),
		new MonsterType("white witch", 0.6f, 1.8f, 0.6f, 3, 12, 1),
		new MonsterType("sorcerer", 0.6f, 1.8f, 0.6f, 3, 14, 1),
		new MonsterType("sorceress", 0.6f, 1.8f, 0.6f, 3, 14, 1),
		new MonsterType("huntsman", 0.6f, 1.8f, 0.6f, 3.5f, 16, 2),
		new MonsterType("huntress", 0.6f, 1.8f, 0.6f, 3.5f, 16, 2),
		new MonsterType("dog", 0.8f, 0.7f, 0.35f, 4, 10, 2),
		new MonsterType("cat", 0.5f, 0.4f, 0.25f, 4, 6, 1),
		new MonsterType("rat", 0.5f, 0.3f, 0.25f, 3, 3, 1),
		new MonsterType("goblin", 0.6f, 1.3f, 0.5f, 2.5f, 8, 2),
		new MonsterType("giant beetle", 1.2f, 0.8f, 0.9f, 2, 12, 3),
		new MonsterType("shrieker", 0.6f, 1, 0.6f, 0, 5, 0),
	};
	public Item[] itemTypes;
	public List<Room> rooms = new List<Room>();
	public List<Creature> creatures = new List<Creature>();

	public virtual void Awake() {
		instance = this;
		if (itemTypes == null || itemTypes.Length == 0) {
			itemTypes = new Item[] { MakeItem<Weapon>("dagger", transform), MakeItem<Weapon>("short bow", transform), MakeItem<Item>("wand of striking", transform) };
			foreach (var t in itemTypes) t.gameObject.SetActive(false);
		}
	}

	public virtual void Update() {
		if (UI.instance)
			Player.ReadControl(UI.instance.input);
		// The dead take their step too: it settles their bodies. The game speed (Options) scales it.
		var deltaT = Time.deltaTime * (UI.instance ? UI.instance.gameSpeed : 1);
		foreach (var c in creatures.ToArray()) {
			if (c) c.Proceed(deltaT);
		}
		StopAtDemoEnd();
	}

	// The demo ends at the far end of the last room, the way deeper: a player who is neither in the
	// Guild nor owns the full dungeon is set back a step, and Miteren asks them to upgrade.
	void StopAtDemoEnd() {
		var pc = Player.creature;
		if (!pc || !UI.instance || rooms.Count == 0 || pc.transform.position.x < rooms[rooms.Count - 1].xMax - 1 ||
			UI.instance.LoggedIn() || InAppBilling.Owned(InAppBilling.fullProduct))
			return;
		pc.transform.position -= new Vector3(0.5f, 0, 0);
		UI.DoMainMenu();
		UI.instance.GoBackTo(UI.mobile ? Menu.PayToProceed : !string.IsNullOrEmpty(UI.instance.guildEmail) ?
			Menu.EnterGuildInfoFromMiterenCreature : Menu.JoinGuildFromMiterenCreature);
	}

	// A small level: two rooms joined by a passage, the player in the first room, by a ladder, and a
	// creature in the second.
	public void BuildLevel(int seed) {
		foreach (var r in rooms) if (r) Destroy(r.gameObject);
		foreach (var c in creatures) if (c) Destroy(c.gameObject);
		rooms.Clear();
		creatures.Clear();
		var rnd = new System.Random(seed);
		float x = 0;
		var first = AddRoom("hall", x, x += rnd.Next(8, 13), 4, false);
		var passage = AddRoom("passage", x, x += rnd.Next(4, 8), 2.5f, true);
		var second = AddRoom("cave", x, x += rnd.Next(8, 13), 4, false);
		first.climbZones = new[] { new Rect(first.xMin, first.floorY, 1, first.ceilingY - first.floorY) }; // a ladder at the hall's back wall
		for (int i = 0; i < rooms.Count; i++)
			rooms[i].BuildWalls(i > 0 ? rooms[i - 1] : null, i + 1 < rooms.Count ? rooms[i + 1] : null);

		var pc = Spawn(monsterTypes[0], first, new Vector3(first.xMin + 2, first.FloorY(), 0));
		var cc = pc.gameObject.AddComponent<CharacterController>();
		cc.radius = pc.monsterType.xSize / 2;
		cc.height = pc.monsterType.ySize;
		cc.center = new Vector3(0, cc.height / 2, 0);
		pc.controller = cc;
		pc.canJump = true;
		pc.equipmentSlots = new Item[] { MakeItem<Weapon>("dagger", pc.transform), null, null, null, null };
		Player.creature = pc;
		first.PlayerEnter();
		Player.OnChangeSection();

		Spawn(monsterTypes[10 + rnd.Next(monsterTypes.Length - 10)], second, new Vector3(second.xMin + 3, second.FloorY(), 1));
	}

	Room AddRoom(string label, float x0, float x1, float height, bool isPassage) {
		var r = new GameObject(label).AddComponent<Room>();
		r.transform.parent = transform;
		r.xMin = x0;
		r.xMax = x1;
		r.floorY = 0;
		r.ceilingY = height;
		r.isPassage = isPassage;
		if (isPassage) {
			r.zMin = -Creature.maxCreatureZPassage;
			r.zMax = Creature.maxCreatureZPassage;
		}
		rooms.Add(r);
		return r;
	}

	public Creature Spawn(MonsterType type, Room room, Vector3 pos) {
		var g = new GameObject(type.name);
		g.transform.parent = transform;
		g.transform.position = pos;
		var c = g.AddComponent<Creature>();
		c.monsterType = type;
		c.hp = type.hp;
		c.walkSpeed = type.walkSpeed;
		c.fixedZ = pos.z;
		c.currentRoom = room;
		c.faceDirection = Vector3.right;
		// The model hangs under a pivot, which tilts it (Proceed) while the body turns.
		var pivot = new GameObject(type.name + " pivot");
		pivot.transform.parent = g.transform;
		var model = new GameObject(type.name + " model");
		model.transform.parent = pivot.transform;
		c._animation = model.AddComponent<Animation>();
		creatures.Add(c);
		return c;
	}

	static T MakeItem<T>(string label, Transform parent) where T : Item {
		var g = new GameObject(label);
		g.transform.parent = parent;
		return g.AddComponent<T>();
	}

	public Room RoomAt(Vector3 p) {
		foreach (var r in rooms) {
			if (r && r.Contains(p))
				return r;
		}
		return null;
	}

	// Moves the creature to `to` when its body fits there: both ends and the middle inside rooms that
	// hold its height and depth, and no living creature's body in the way (moving away from one it
	// already overlaps is allowed). Otherwise it stays, and the answer names the blocking creature,
	// if any.
	public ObstructionInfo TryMoveCreatureAt(Vector3 from, Vector3 to, Creature c) {
		var info = new ObstructionInfo();
		var t = c.monsterType;
		for (int i = -1; i <= 1; i++) {
			var r = RoomAt(to + new Vector3(i * t.xSize / 2, 0, 0));
			if (!r || to.y < r.floorY - 0.001f || to.y + t.ySize > r.ceilingY || to.z - t.zSize / 2 < r.zMin || to.z + t.zSize / 2 > r.zMax) {
				info.hit = true;
				return info;
			}
		}
		foreach (var o in creatures) {
			if (!o || o == c || !o.IsAlive() || !Overlap(c, to, o))
				continue;
			var op = o.transform.position;
			if (!Overlap(c, from, o) || Mathf.Abs(to.x - op.x) + Mathf.Abs(to.z - op.z) < Mathf.Abs(from.x - op.x) + Mathf.Abs(from.z - op.z)) {
				info.hit = true;
				info.creature = o;
				return info;
			}
		}
		c.transform.position = to;
		var room = RoomAt(to);
		if (room) c.currentRoom = room;
		return info;
	}

	static bool Overlap(Creature c, Vector3 p, Creature o) {
		MonsterType a = c.monsterType, b = o.monsterType;
		var q = o.transform.position;
		return Mathf.Abs(p.x - q.x) < (a.xSize + b.xSize) / 2 && Mathf.Abs(p.z - q.z) < (a.zSize + b.zSize) / 2 &&
			p.y < q.y + b.ySize && q.y < p.y + a.ySize;
	}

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
			info.seed = UI.pendingSeed != 0 ? UI.pendingSeed : 1 + Mathf.FloorToInt(UnityEngine.Random.value * 999999999);
			UI.pendingSeed = 0;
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
		if(File.Exists(SavePath(id))) // a game given up before its first save has no file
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
