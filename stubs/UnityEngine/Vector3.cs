// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.
using System;

namespace UnityEngine {
	/// <summary>
	/// Vector math with a tolerance-based ==, normalising tiny vectors to zero, and a RotateTowards
	/// that turns within the plane of the two directions while stepping the length.
	/// </summary>
	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero => new Vector3(0f, 0f, 0f);
		public static Vector3 one => new Vector3(1f, 1f, 1f);
		public static Vector3 up => new Vector3(0f, 1f, 0f);
		public static Vector3 right => new Vector3(1f, 0f, 0f);
		public static Vector3 forward => new Vector3(0f, 0f, 1f);
		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
		public float sqrMagnitude => x * x + y * y + z * z;
		public Vector3 normalized => Normalize(this);

		public static Vector3 Normalize(Vector3 v) {
			float m = v.magnitude;
			return m > 1E-05f ? v / m : zero;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

		public static bool operator ==(Vector3 a, Vector3 b) {
			return (a - b).sqrMagnitude < 9.99999944E-11f;
		}

		public static bool operator !=(Vector3 a, Vector3 b) {
			return !(a == b);
		}

		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta) {
			var d = target - current;
			float m = d.magnitude;
			if (m <= maxDistanceDelta || m == 0f)
				return target;
			return current + d / m * maxDistanceDelta;
		}

		public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta) {
			float cm = current.magnitude, tm = target.magnitude;
			if (cm < 1E-05f || tm < 1E-05f)
				return MoveTowards(current, target, maxMagnitudeDelta);
			var cd = current / cm;
			var td = target / tm;
			double cos = Math.Max(-1.0, Math.Min(1.0, (double)Dot(cd, td)));
			double angle = Math.Acos(cos);
			double turn = maxRadiansDelta >= 0f ? Math.Min(maxRadiansDelta, angle) : Math.Max(maxRadiansDelta, angle - Math.PI);
			var ortho = td - cd * (float)cos;
			if (ortho.magnitude < 1E-06f) {
				ortho = Cross(cd, up);
				if (ortho.magnitude < 1E-06f)
					ortho = Cross(cd, right);
			}
			ortho = Normalize(ortho);
			var dir = cd * (float)Math.Cos(turn) + ortho * (float)Math.Sin(turn);
			return Normalize(dir) * Mathf.MoveTowards(cm, tm, maxMagnitudeDelta);
		}

		public override string ToString() {
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}
}
