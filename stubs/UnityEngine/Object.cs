// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// Destroyed objects compare equal to null and read as false; the Find calls search the stub
	/// Engine's live objects.
	/// </summary>
	public class Object {
		string _name = "";
		internal bool destroyed;

		public virtual string name {
			get { return _name; }
			set { _name = value; }
		}

		static bool IsNull(Object o) => (object)o == null || o.destroyed;
		public static implicit operator bool(Object o) => !IsNull(o);

		public static bool operator ==(Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn)
				return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public static void Destroy(Object obj) {
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object obj) {
			if (obj is GameObject g)
				g.keep = true;
			else if (obj is Component c && (object)c.gameObject != null)
				c.gameObject.keep = true;
		}

		public static T FindObjectOfType<T>() where T : Object {
			foreach (var o in Engine.LiveObjects<T>())
				return o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object {
			return new List<T>(Engine.LiveObjects<T>()).ToArray();
		}
	}
}
