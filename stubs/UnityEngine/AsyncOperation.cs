// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.

namespace UnityEngine {
	public class AsyncOperation : YieldInstruction {
		internal bool done;

		public bool isDone => done;

		public int priority { get; set; }
	}
}
