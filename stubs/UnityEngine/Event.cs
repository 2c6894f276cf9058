// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.

namespace UnityEngine {
	public enum EventType {
		MouseDown = 0,
		MouseUp = 1,
		MouseMove = 2,
		MouseDrag = 3,
		KeyDown = 4,
		KeyUp = 5,
		ScrollWheel = 6,
		Repaint = 7,
		Layout = 8,
		DragUpdated = 9,
		DragPerform = 10,
		Ignore = 11,
		Used = 12,
		ValidateCommand = 13,
		ExecuteCommand = 14,
		DragExited = 15,
		ContextClick = 16
	}

	public class Event {
		public static Event current;

		public EventType type;
		public KeyCode keyCode;
		public char character;
		internal string click;
		internal int typeIndex;
		internal string typeText;

		public void Use() {
			type = EventType.Used;
		}
	}
}
