// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// Keys and axes come from sets and a table that tests fill; an unknown axis gives 0 here,
	/// where Unity throws.
	/// </summary>
	public static class Input {
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		internal static void Reset() {
			held.Clear();
			down.Clear();
			up.Clear();
			axes.Clear();
		}

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);
		public static float GetAxisRaw(string axisName) => axisName != null && axes.TryGetValue(axisName, out var v) ? v : 0f;
	}
}
