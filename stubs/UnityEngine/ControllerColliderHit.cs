// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.

namespace UnityEngine {
	public class ControllerColliderHit {
		public CharacterController controller;
		public Collider collider;
		public GameObject gameObject;
		public Vector3 point;
		public Vector3 normal;
		public Vector3 moveDirection;
		public float moveLength;
	}
}
