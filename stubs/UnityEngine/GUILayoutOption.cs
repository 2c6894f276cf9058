// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.

namespace UnityEngine {
	public sealed class GUILayoutOption {
		internal enum Type {
			Width,
			Height,
			ExpandWidth
		}

		internal readonly Type type;
		internal readonly object value;

		internal GUILayoutOption(Type type, object value) {
			this.type = type;
			this.value = value;
		}
	}
}
