// The scenes' part, done by the host: what the editor's scenes would hold and set.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class Scenes {
	public static void Register() {
		// Level 0 builds the menu objects and level 2 the Dungeon. UI opens Main on Back only in
		// level 2 and closes the menus on the last Back outside level 0.
		Engine.RegisterLevel(0, "Loader", BuildMenus);
		Engine.RegisterLevel(2, "Dungeon", () => new GameObject("Dungeon").AddComponent<Dungeon>());
		Application.LoadLevel(0);
	}

	static void BuildMenus() {
		Engine.AddComponent<UI>(new GameObject("UI"), ui => {
			// Fills UI's public instance fields by type. Each Texture gets a 1×1 texture named
			// after the field. Each TextAsset gets the text of Data/<field name>.txt under the
			// base directory, and ReadAllText throws if that file is missing.
			foreach(var f in typeof(UI).GetFields(BindingFlags.Public | BindingFlags.Instance)) {
				if(f.FieldType == typeof(Texture))
					f.SetValue(ui, Placeholder(f.Name));
				else if(f.FieldType == typeof(TextAsset))
					f.SetValue(ui, new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", f.Name + ".txt"))));
			}
			// SetUpSkin matches the saved font name against these.
			ui.fonts = new[] { new Font("Sans"), new Font("Serif") };
		});
		new GameObject("Loader").AddComponent<Loader>();
		new GameObject("InAppBilling").AddComponent<InAppBilling>();
		Engine.AddComponent<GeneratedIcons>(new GameObject("GeneratedIcons"), g => g.icons = new[] { Placeholder("dagger"), Placeholder("short bow"), Placeholder("wand of striking") });
		var desktopOnly = new GameObject("DesktopOnly");
		desktopOnly.AddComponent<IfMobile>();
		var notOnDesura = new GameObject("NotOnDesura");
		notOnDesura.AddComponent<IfSupplier>();
		Debug.Log("DesktopOnly " + (desktopOnly.activeSelf ? "active" : "inactive") + ", NotOnDesura " + (notOnDesura.activeSelf ? "active" : "inactive"));
	}

	static Texture2D Placeholder(string name) {
		var t = new Texture2D(1, 1);
		t.name = name;
		return t;
	}
}
