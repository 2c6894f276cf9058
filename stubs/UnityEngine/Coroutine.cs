// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal string methodName;
		internal bool done;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object wait;
		int readyFrame;
		float resumeTime;

		Coroutine() {
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName) {
			var c = new Coroutine { owner = owner, methodName = methodName };
			if (routine == null) {
				c.done = true;
				return c;
			}
			c.stack.Push(routine);
			Engine.coroutines.Add(c);
			c.Step();
			return c;
		}

		internal static void Stop(MonoBehaviour owner, string methodName) {
			foreach (var c in Engine.coroutines) {
				if (ReferenceEquals(c.owner, owner) && (methodName == null || c.methodName == methodName))
					c.done = true;
			}
		}

		internal bool Ready() {
			if (done || Time.frameCount < readyFrame)
				return false;
			if (wait is WWW w)
				return w.isDone;
			if (wait is AsyncOperation a)
				return a.isDone;
			if (wait is Coroutine c)
				return c.done;
			if (wait is WaitForSeconds)
				return Time.time >= resumeTime - 0.0001f;
			// Any other yielded value resumes the next frame; Unity resumes WaitForEndOfFrame
			// later in the same frame.
			return true;
		}

		internal void Step() {
			while (!done) {
				var top = stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				}
				catch (Exception e) {
					Debug.LogException(e);
					done = true;
					return;
				}
				if (!more) {
					stack.Pop();
					if (stack.Count == 0)
						done = true;
					continue;
				}
				var cur = top.Current;
				if (cur is IEnumerator nested) {
					stack.Push(nested);
					continue;
				}
				wait = cur;
				readyFrame = Engine.NextFrame;
				if (cur is WaitForSeconds s)
					resumeTime = Time.time + s.seconds;
				return;
			}
		}
	}
}
