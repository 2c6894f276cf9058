// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.

namespace UnityEngine {
	public class Behaviour : Component {
		bool _enabled = true;

		public bool enabled {
			get { return _enabled; }
		}
	}
}
