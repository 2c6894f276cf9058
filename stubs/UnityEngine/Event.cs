// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.

namespace UnityEngine {
	public enum EventType {
		MouseDown = 0,
		KeyDown = 4,
		KeyUp = 5,
		ScrollWheel = 6,
		Repaint = 7,
		Used = 12
	}

	public class Event {
		public static Event current;

		public EventType type;
		public KeyCode keyCode;
		internal string click;
		internal int typeIndex;
		internal string typeText;

		public void Use() {
			type = EventType.Used;
		}
	}
}
