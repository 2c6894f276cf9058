// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine {
	/// <summary>
	/// Preferences live in a text file, one escaped key=kind:value line each, read on first use and
	/// written only by Save, where Unity keeps them in the platform's own store.
	/// </summary>
	public static class PlayerPrefs {
		static Dictionary<string, object> prefs;

		public static string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") is string p && p.Length > 0 ? p : "playerprefs.txt";

		internal static void Drop() {
			prefs = null;
		}

		static Dictionary<string, object> Prefs {
			get {
				if (prefs == null) {
					prefs = new Dictionary<string, object>();
					if (File.Exists(path)) {
						foreach (var line in File.ReadAllLines(path, Encoding.UTF8))
							Parse(line);
					}
				}
				return prefs;
			}
		}

		static void Parse(string line) {
			var key = new StringBuilder();
			int i = Unescape(line, 0, key, true);
			if (i >= line.Length || line[i] != '=' || i + 2 >= line.Length || line[i + 2] != ':')
				return;
			char kind = line[i + 1];
			var value = new StringBuilder();
			Unescape(line, i + 3, value, false);
			var v = value.ToString();
			if (kind == 's')
				prefs[key.ToString()] = v;
			else if (kind == 'i' && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n))
				prefs[key.ToString()] = n;
			else if (kind == 'f' && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var f))
				prefs[key.ToString()] = f;
		}

		static int Unescape(string s, int i, StringBuilder sb, bool stopAtEquals) {
			for (; i < s.Length; i++) {
				char c = s[i];
				if (c == '=' && stopAtEquals)
					return i;
				if (c == '\\' && i + 1 < s.Length) {
					c = s[++i];
					sb.Append(c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else
					sb.Append(c);
			}
			return i;
		}

		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("=", "\\=");

		public static void Save() {
			var sb = new StringBuilder();
			foreach (var kv in Prefs) {
				string kind, text;
				if (kv.Value is int n) {
					kind = "i";
					text = n.ToString(CultureInfo.InvariantCulture);
				}
				else if (kv.Value is float f) {
					kind = "f";
					text = f.ToString("R", CultureInfo.InvariantCulture);
				}
				else {
					kind = "s";
					text = (string)kv.Value;
				}
				sb.Append(Escape(kv.Key)).Append('=').Append(kind).Append(':').Append(Escape(text)).Append('\n');
			}
			var dir = Path.GetDirectoryName(Path.GetFullPath(path));
			if (!string.IsNullOrEmpty(dir))
				Directory.CreateDirectory(dir);
			File.WriteAllText(path, sb.ToString(), new UTF8Encoding(false));
		}

		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

		public static void SetString(string key, string value) {
			Prefs[key] = value ?? "";
		}

		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) => Prefs.TryGetValue(key, out var v) && v is int n ? n : defaultValue;

		public static void SetInt(string key, int value) {
			Prefs[key] = value;
		}

		public static float GetFloat(string key, float defaultValue) => Prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue;

		public static void SetFloat(string key, float value) {
			Prefs[key] = value;
		}
	}
}
