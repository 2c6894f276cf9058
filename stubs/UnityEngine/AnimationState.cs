// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.

namespace UnityEngine {
	public class AnimationState {
		public float speed = 1f;
		public float time;
		public float length = 1f;

		public float normalizedTime {
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}
	}
}
