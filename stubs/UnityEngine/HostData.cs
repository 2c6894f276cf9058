// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.

namespace UnityEngine {
	public sealed class HostData {
		public bool useNat;
		public string gameType;
		public string gameName;
		public string[] ip;
		public int port;
		public string comment;
		public string guid;
	}
}
