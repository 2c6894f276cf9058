// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine {
	public static class SystemInfo {
		static string id;

		public static string deviceUniqueIdentifier {
			get {
				if (id == null) {
					byte[] data;
					try {
						data = File.ReadAllBytes("/etc/machine-id");
					}
					catch (Exception) {
						data = Encoding.UTF8.GetBytes(Environment.MachineName);
					}
					id = Convert.ToHexString(SHA1.HashData(data)).ToLowerInvariant();
				}
				return id;
			}
		}
	}
}
