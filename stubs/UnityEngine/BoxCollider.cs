// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.

namespace UnityEngine {
	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public Bounds bounds => new Bounds(transform.position + center, size);
	}
}
