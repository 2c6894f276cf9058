// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.

namespace UnityEngine {
	public struct Rect {
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public float xMin {
			get { return x; }
			set { width += x - value; x = value; }
		}

		public float yMin {
			get { return y; }
			set { height += y - value; y = value; }
		}

		public float xMax {
			get { return x + width; }
			set { width = value - x; }
		}

		public float yMax {
			get { return y + height; }
			set { height = value - y; }
		}

		public bool Contains(Vector2 point) => point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
	}
}
