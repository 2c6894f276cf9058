// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.

namespace UnityEngine {
	public enum RenderingPath {
		UsePlayerSettings = -1,
		VertexLit = 0,
		Forward = 1
	}

	public class Camera : Behaviour {
		static Camera _main;

		public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;

		public RenderingPath actualRenderingPath => renderingPath == RenderingPath.UsePlayerSettings ? RenderingPath.Forward : renderingPath;

		/// <summary>
		/// Creates a camera when none exists, where Unity returns null.
		/// </summary>
		public static Camera main {
			get {
				if (!_main)
					_main = FindObjectOfType<Camera>();
				if (!_main) {
					var g = new GameObject("Main Camera");
					DontDestroyOnLoad(g);
					_main = g.AddComponent<Camera>();
				}
				return _main;
			}
		}

		internal static void Reset() {
			_main = null;
		}
	}
}
