// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.

namespace UnityEngine {
	public class Component : Object {
		internal GameObject go;
		internal bool awoken, started, live, dying;

		public GameObject gameObject => go;
		public Transform transform => go == null ? null : go.transform;

		public override string name {
			get { return go == null ? base.name : go.name; }
			set {
				if (go == null)
					base.name = value;
				else
					go.name = value;
			}
		}
	}
}
