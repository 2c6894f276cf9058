// The start: does the engine host's part for this game and no more. It builds the scenes' objects
// (level 0: the menus; level 2: the dungeon), then reads typed commands, one a line, from standard
// input and prints the screen's text after each:
//   click TEXT | type N TEXT | key KEYCODE | axis NAME VALUE | frames N | quit
// Settings: PLAYERPREFS_FILE (the PlayerPrefs file), GAME_MOBILE=1 (mobile platform),
// GAME_SUPPLIER (the supplier name).
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class Program {
	public static void Main() {
		UI.mobile = Environment.GetEnvironmentVariable("GAME_MOBILE") == "1";
		UI.supplier = Environment.GetEnvironmentVariable("GAME_SUPPLIER") ?? string.Empty;
		Scenes.Register();
		Print(Engine.RunUntilIdle(shown: Print));
		string line;
		while(!Engine.quitRequested && (line = Console.ReadLine()) != null) {
			var parts = line.Trim().Split(' ', 2);
			var arg = parts.Length > 1 ? parts[1] : string.Empty;
			switch(parts[0]) {
			case "click": Engine.Click(arg); break;
			case "type": {
				var a = arg.Split(' ', 2);
				Engine.Type(int.Parse(a[0]), a.Length > 1 ? a[1] : string.Empty);
				break;
			}
			case "key": {
				KeyCode k;
				if(!Enum.TryParse(arg, true, out k)) {
					Console.WriteLine("unknown key: " + arg);
					continue;
				}
				Engine.PressKey(k);
				break;
			}
			case "axis": {
				var a = arg.Split(' ');
				Engine.SetAxis(a[0], float.Parse(a[1], System.Globalization.CultureInfo.InvariantCulture));
				break;
			}
			case "frames":
				Console.WriteLine("> " + line);
				for(int i = int.Parse(arg); i > 1; i--)
					Engine.Frame();
				Print(Engine.Frame());
				continue;
			case "quit": Engine.quitRequested = true; continue;
			case "": continue;
			default: Console.WriteLine("unknown command: " + line); continue;
			}
			Console.WriteLine("> " + line);
			Print(Engine.RunUntilIdle(shown: Print));
		}
		PlayerPrefs.Save();
	}

	static void Print(string[] screen) {
		foreach(var l in screen)
			Console.WriteLine(l);
		Console.WriteLine("----");
	}
}
