// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.

namespace UnityEngine {
	public class Material : Object {
		public void SetColor(string propertyName, Color color) { }
		public void SetFloat(string propertyName, float value) { }
	}
}
