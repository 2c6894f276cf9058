// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.

namespace UnityEngine {
	public enum NetworkConnectionError {
		EmptyConnectTarget = -4,
		IncorrectParameters = -3,
		NoError = 0
	}

	/// <summary>
	/// No socket opens: a valid call only sets a flag and, on a later frame, sends the success
	/// message to every live script.
	/// </summary>
	public static class Network {
		public static bool isServer { get; private set; }
		public static bool isClient { get; private set; }

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat) {
			if (listenPort < 1 || listenPort > 65535)
				return NetworkConnectionError.IncorrectParameters;
			isServer = true;
			Announce("OnServerInitialized");
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(HostData hostData) {
			if (hostData == null || hostData.ip == null || hostData.ip.Length == 0 || string.IsNullOrEmpty(hostData.ip[0]))
				return NetworkConnectionError.EmptyConnectTarget;
			isClient = true;
			Announce("OnConnectedToServer");
			return NetworkConnectionError.NoError;
		}

		// Unity's network messages reach every live script on a later frame.
		static void Announce(string message) {
			Engine.Schedule(() => {
				foreach (var c in new System.Collections.Generic.List<MonoBehaviour>(Engine.LiveObjects<MonoBehaviour>()))
					Engine.Send(c, message);
			});
		}

		public static void Disconnect() {
			isServer = false;
			isClient = false;
		}

		internal static void Reset() {
			Disconnect();
		}
	}
}
