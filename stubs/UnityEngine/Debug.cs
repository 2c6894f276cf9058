// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.
using System;

namespace UnityEngine {
	public static class Debug {
		public static void Log(object message) {
			Engine.Write(message == null ? "Null" : message.ToString(), false);
		}

		public static void LogError(object message) {
			Engine.Write("Error: " + (message == null ? "Null" : message.ToString()), false);
		}

		public static void LogException(Exception exception) {
			LogError(exception);
		}
	}
}
