// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine {
	/// <summary>
	/// By name, a coroutine method is found by reflection on classes up to MonoBehaviour; a missing
	/// one logs an error and gives null.
	/// </summary>
	public class MonoBehaviour : Behaviour {
		public MonoBehaviour() { }
		public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine, null);

		public Coroutine StartCoroutine(string methodName, object value = null) {
			MethodInfo m = null;
			for (var t = GetType(); t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (var c in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
					if (c.Name == methodName && typeof(IEnumerator).IsAssignableFrom(c.ReturnType) && c.GetParameters().Length <= 1) {
						m = c;
						break;
					}
				}
			}
			if (m == null) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator e;
			try {
				e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new object[] { value } : null);
			}
			catch (TargetInvocationException x) {
				Debug.LogException(x.InnerException ?? x);
				return null;
			}
			return e == null ? null : Coroutine.Start(this, e, methodName);
		}

		public void StopCoroutine(string methodName) {
			Coroutine.Stop(this, methodName);
		}
	}
}
