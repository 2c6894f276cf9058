// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.

namespace UnityEngine {
	public class AudioListener : Behaviour {
		public static float volume = 1f;
	}
}
