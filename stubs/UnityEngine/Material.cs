// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.
using System.Collections.Generic;

namespace UnityEngine {
	public class Material : Object {
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();

		public void SetColor(string propertyName, Color color) {
			colors[propertyName] = color;
		}

		public Color GetColor(string propertyName) => colors.TryGetValue(propertyName, out var c) ? c : default(Color);

		public void SetFloat(string propertyName, float value) {
			floats[propertyName] = value;
		}

		public float GetFloat(string propertyName) => floats.TryGetValue(propertyName, out var f) ? f : 0f;
	}
}
