// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// A stub GameObject that registers itself and its components with the stub's Engine, which
	/// handles activation changes and messages.
	/// </summary>
	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool keep, dying;
		bool active = true;
		Transform _transform;

		public GameObject(string name) {
			this.name = name;
			Engine.objects.Add(this);
			_transform = new Transform();
			Engine.Attach(this, _transform);
		}

		public Transform transform => _transform;
		public bool activeSelf => active;

		public bool activeInHierarchy {
			get {
				if (!active)
					return false;
				var p = _transform.parent;
				return (object)p == null || (object)p.go == null || p.go.activeInHierarchy;
			}
		}

		public T AddComponent<T>() where T : Component {
			var c = (T)Activator.CreateInstance(typeof(T), true);
			Engine.Attach(this, c);
			return c;
		}

		public void SetActive(bool value) {
			if (active == value)
				return;
			active = value;
			foreach (var g in Engine.Subtree(this)) {
				foreach (var c in g.components.ToArray())
					Engine.Refresh(c);
			}
		}

		public void SendMessage(string methodName) {
			foreach (var c in components.ToArray()) {
				if (!c.destroyed && c is MonoBehaviour)
					Engine.Send(c, methodName);
			}
		}
	}
}
