// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.

namespace UnityEngine {
	public class ControllerColliderHit {
		public Vector3 normal;
	}
}
