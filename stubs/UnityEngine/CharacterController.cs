// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	[Flags]
	public enum CollisionFlags {
		None = 0,
		Sides = 1,
		Above = 2,
		Below = 4
	}

	public class CharacterController : Collider {
		public float radius = 0.5f;
		public float height = 2f;
		public Vector3 center;

		Vector3 Extents() {
			return new Vector3(radius, height * 0.5f, radius);
		}

		static float Get(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;

		static Vector3 Set(Vector3 v, int axis, float value) {
			if (axis == 0)
				v.x = value;
			else if (axis == 1)
				v.y = value;
			else
				v.z = value;
			return v;
		}

		/// <summary>
		/// Blocks only against enabled BoxColliders, one axis at a time, with no slopes, step
		/// offset or skin width as in Unity.
		/// </summary>
		public CollisionFlags Move(Vector3 motion) {
			var flags = CollisionFlags.None;
			var hits = new List<ControllerColliderHit>();
			var ext = Extents();
			var boxes = new List<BoxCollider>();
			foreach (var c in Engine.all) {
				if (c is BoxCollider b && b.enabled && !b.destroyed && !b.dying && !ReferenceEquals(b.go, go) && b.go.activeInHierarchy)
					boxes.Add(b);
			}
			for (int axis = 0; axis < 3; axis++) {
				float d = Get(motion, axis);
				if (d == 0f)
					continue;
				var pos = transform.position;
				var c0 = pos + center;
				float from = Get(c0, axis), to = from + d;
				float stop = to;
				BoxCollider hitBox = null;
				foreach (var b in boxes) {
					var bb = b.bounds;
					bool overlap = true;
					for (int o = 0; o < 3 && overlap; o++) {
						if (o == axis)
							continue;
						overlap = Get(c0, o) + Get(ext, o) > Get(bb.min, o) && Get(c0, o) - Get(ext, o) < Get(bb.max, o);
					}
					if (!overlap)
						continue;
					float e = Get(ext, axis);
					if (d > 0f) {
						float face = Get(bb.min, axis) - e;
						if (from <= face + 1E-04f && to > face && face < stop) {
							stop = face;
							hitBox = b;
						}
					}
					else {
						float face = Get(bb.max, axis) + e;
						if (from >= face - 1E-04f && to < face && face > stop) {
							stop = face;
							hitBox = b;
						}
					}
				}
				transform.position = Set(pos, axis, Get(pos, axis) + (stop - from));
				if (hitBox == null)
					continue;
				flags |= axis != 1 ? CollisionFlags.Sides : d < 0f ? CollisionFlags.Below : CollisionFlags.Above;
				var normal = Set(Vector3.zero, axis, d > 0f ? -1f : 1f);
				// Only normal is set; Unity's hit also carries the collider, point and move
				// details.
				hits.Add(new ControllerColliderHit { normal = normal });
			}
			foreach (var h in hits) {
				foreach (var c in go.components.ToArray()) {
					if (c is MonoBehaviour && !c.destroyed)
						Engine.Send(c, "OnControllerColliderHit", h);
				}
			}
			return flags;
		}
	}
}
