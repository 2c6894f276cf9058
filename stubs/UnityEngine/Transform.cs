// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.

namespace UnityEngine {
	public class Transform : Component {
		Transform _parent;

		public Vector3 position { get; set; }

		public Quaternion localRotation { get; set; } = Quaternion.identity;

		public Transform parent {
			get { return _parent; }
			set { _parent = value; }
		}
	}
}
