// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine {
	public static class Engine {
		class Level {
			public string name;
			public Action build;
		}

		class PendingLoad {
			public int level, due;
			public bool additive;
			public AsyncOperation op;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> all = new List<Component>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<WWW> wwws = new List<WWW>();
		static readonly Dictionary<int, Level> levels = new Dictionary<int, Level>();
		static readonly List<PendingLoad> loads = new List<PendingLoad>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static List<Action> scheduled = new List<Action>();
		static readonly List<KeyValuePair<float, Action>> later = new List<KeyValuePair<float, Action>>();
		static List<Event> queued = new List<Event>();
		static List<KeyCode> pressQueued = new List<KeyCode>();
		static List<KeyCode> releaseNext = new List<KeyCode>();
		internal static bool inFrame;

		public static string[] screen = new string[0];
		public static bool quitRequested;
		public static Action<string> output;

		internal static int NextFrame => inFrame ? Time.frameCount + 1 : Time.frameCount;

		public static void Reset() {
			output = null;
			inFrame = false;
			foreach (var g in objects.ToArray()) {
				if ((object)g.transform.parent == null)
					DestroyNow(g);
			}
			foreach (var g in objects.ToArray())
				DestroyNow(g);
			objects.Clear();
			all.Clear();
			coroutines.Clear();
			foreach (var w in wwws.ToArray())
				w.Dispose();
			wwws.Clear();
			levels.Clear();
			loads.Clear();
			scheduled.Clear();
			later.Clear();
			queued.Clear();
			pressQueued.Clear();
			releaseNext.Clear();
			screen = new string[0];
			quitRequested = false;
			Time.Reset();
			Input.Reset();
			GUI.Reset();
			Event.current = null;
			Screen.Reset();
			QualitySettings.Reset();
			Network.Reset();
			Application.Reset();
			PlayerPrefs.Drop();
			Camera.Reset();
			AudioListener.volume = 1f;
			Random.Reset();
		}

		public static void RegisterLevel(int index, string name, Action build) {
			levels[index] = new Level { name = name, build = build };
		}

		public static void Schedule(Action a) {
			scheduled.Add(a);
		}

		// After that much game time (a stand-in's slow answer).
		public static void Schedule(Action a, float seconds) {
			later.Add(new KeyValuePair<float, Action>(Time.time + seconds, a));
		}

		public static void Click(string text) {
			queued.Add(new Event { type = EventType.MouseDown, click = text });
		}

		public static void Type(int n, string text) {
			queued.Add(new Event { type = EventType.KeyDown, typeIndex = n, typeText = text ?? "" });
		}

		public static void PressKey(KeyCode k) {
			pressQueued.Add(k);
			queued.Add(new Event { type = EventType.KeyDown, keyCode = k });
		}

		public static void SetAxis(string name, float value) {
			Input.axes[name] = value;
		}

		static bool WwwPending {
			get {
				foreach (var w in wwws) {
					if (!w.isDone && !w.disposed)
						return true;
				}
				return false;
			}
		}

		static bool WwwUnseen {
			get {
				foreach (var w in wwws) {
					if (!w.disposed)
						return true;
				}
				return false;
			}
		}

		static bool Busy => WwwUnseen || loads.Count > 0 || scheduled.Count > 0 || later.Count > 0;

		// Runs frames until nothing is pending and the screen has settled (a menu may change in its own
		// repaint). A screen that stood for ten frames or more before it changed goes to shown, if given.
		public static string[] RunUntilIdle(int maxFrames = 600, Action<string[]> shown = null) {
			var sw = Stopwatch.StartNew();
			Frame();
			Frame();
			for (int n = 2, still = 0; (Busy || still < 1) && n < maxFrames && sw.Elapsed.TotalSeconds < 15; n++) {
				if (WwwPending)
					Thread.Sleep(5);
				var last = screen;
				if (System.Linq.Enumerable.SequenceEqual(last, Frame()))
					still++;
				else {
					if (still >= 10 && last.Length > 0)
						shown?.Invoke(last);
					still = 0;
				}
			}
			return screen;
		}

		public static string[] Frame() {
			if (inFrame)
				return screen;
			inFrame = true;
			List<WWW> seen = null;
			try {
				foreach (var l in later.ToArray()) {
					if (l.Key <= Time.time) {
						later.Remove(l);
						scheduled.Add(l.Value);
					}
				}
				var acts = scheduled;
				scheduled = new List<Action>();
				foreach (var a in acts) {
					try {
						a();
					}
					catch (Exception e) {
						Debug.LogException(e);
					}
				}
				foreach (var p in loads.ToArray()) {
					if (p.due > Time.frameCount)
						continue;
					loads.Remove(p);
					DoLoad(p.level, p.additive);
					if (p.op != null)
						p.op.done = true;
				}
				var events = TakeInput();
				foreach (var c in all.ToArray()) {
					if (c is MonoBehaviour mb && c.live && !c.started) {
						c.started = true;
						if (Send(c, "Start") is IEnumerator e)
							mb.StartCoroutine(e);
					}
				}
				foreach (var c in all.ToArray()) {
					if (c is MonoBehaviour && c.live && c.started)
						Send(c, "Update");
				}
				// No LateUpdate or FixedUpdate pass runs in this frame, unlike Unity, which calls
				// both.
				foreach (var c in all.ToArray()) {
					if (c is Animation a && c.live)
						a.Advance(Time.deltaTime);
				}
				seen = wwws.FindAll(w => w.isDone || w.disposed);
				foreach (var co in coroutines.ToArray()) {
					var o = co.owner;
					if (co.done)
						continue;
					if (o.destroyed || o.dying || o.go == null) {
						co.done = true;
						continue;
					}
					// Unity stops coroutines when their object is deactivated; here they are only
					// skipped while it is inactive and go on once it is active again.
					if (o.go.activeInHierarchy && co.Ready())
						co.Step();
				}
				coroutines.RemoveAll(x => x.done);
				// Unity also sends a Layout event before each of these events; none is sent here.
				foreach (var ev in events)
					GuiPass(ev);
				GuiPass(new Event { type = EventType.Repaint });
				screen = GUI.lines.ToArray();
			}
			finally {
				Purge();
				if (seen != null)
					wwws.RemoveAll(w => seen.Contains(w) || w.disposed);
				Time.EndFrame();
				inFrame = false;
			}
			return screen;
		}

		static List<Event> TakeInput() {
			var events = new List<Event>();
			Input.down.Clear();
			Input.up.Clear();
			foreach (var k in releaseNext) {
				Input.held.Remove(k);
				Input.up.Add(k);
				events.Add(new Event { type = EventType.KeyUp, keyCode = k });
			}
			releaseNext = pressQueued;
			pressQueued = new List<KeyCode>();
			foreach (var k in releaseNext) {
				Input.held.Add(k);
				Input.down.Add(k);
			}
			events.AddRange(queued);
			queued.Clear();
			return events;
		}

		static void GuiPass(Event ev) {
			var list = new List<Component>();
			foreach (var c in all) {
				if (c is MonoBehaviour && c.live && c.started && Method(c.GetType(), "OnGUI", 0) != null)
					list.Add(c);
			}
			Event.current = ev;
			GUI.BeginPass(ev);
			foreach (var c in list) {
				if (!c.live)
					continue;
				GUI.BeginCall();
				Send(c, "OnGUI");
			}
			GUI.EndPass();
			Event.current = null;
		}

		static void Purge() {
			objects.RemoveAll(g => g.destroyed);
			all.RemoveAll(c => c.destroyed);
			foreach (var g in objects)
				g.components.RemoveAll(c => c.destroyed);
		}

		internal static void Load(int level) {
			if (inFrame)
				loads.Add(new PendingLoad { level = level, due = Time.frameCount + 1 });
			else {
				DoLoad(level, false);
				Purge();
			}
		}

		internal static AsyncOperation LoadAsync(int level, bool additive) {
			var op = new AsyncOperation();
			loads.Add(new PendingLoad { level = level, additive = additive, op = op, due = inFrame ? Time.frameCount + 2 : Time.frameCount });
			return op;
		}

		internal static bool HasLevel(int level) => levels.ContainsKey(level);

		static bool Kept(GameObject g) {
			for (var t = g.transform; (object)t != null && (object)t.go != null; t = t.parent) {
				if (t.go.keep)
					return true;
			}
			return false;
		}

		static void DoLoad(int level, bool additive) {
			if (!levels.TryGetValue(level, out var l)) {
				if (!additive)
					Debug.LogError("Level '" + level + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (!additive) {
				foreach (var g in objects.ToArray()) {
					if (!g.destroyed && !Kept(g))
						DestroyNow(g);
				}
				Application.loadedLevel = level;
				Application.loadedLevelName = l.name;
			}
			try {
				l.build?.Invoke();
			}
			catch (Exception e) {
				Debug.LogException(e);
			}
			if (!additive) {
				foreach (var c in all.ToArray()) {
					if (c is MonoBehaviour && !c.destroyed && !c.dying && c.go.activeInHierarchy)
						Send(c, "OnLevelWasLoaded", level);
				}
			}
		}

		// The scene's part: adds a component with the values a scene would set on it before Awake.
		public static T AddComponent<T>(GameObject g, Action<T> scene) where T : Component {
			var c = (T)Activator.CreateInstance(typeof(T), true);
			Attach(g, c, x => scene((T)x));
			return c;
		}

		internal static void Attach(GameObject g, Component c, Action<Component> scene = null) {
			c.go = g;
			g.components.Add(c);
			all.Add(c);
			if (c is Transform)
				return;
			if (c is MonoBehaviour)
				Fill(c, 0);
			scene?.Invoke(c);
			c.awoken = true;
			// Awake runs here even when the object is inactive; Unity waits until the object is
			// first active.
			if (c is MonoBehaviour)
				Send(c, "Awake");
			Refresh(c);
		}

		internal static void Refresh(Component c) {
			if (!(c is Behaviour b))
				return;
			bool should = c.awoken && !c.dying && !c.destroyed && b.enabled && c.go != null && !c.go.dying && c.go.activeInHierarchy;
			if (should == c.live)
				return;
			c.live = should;
			if (c is MonoBehaviour)
				Send(c, should ? "OnEnable" : "OnDisable");
		}

		internal static List<GameObject> Subtree(GameObject root) {
			var list = new List<GameObject> { root };
			for (int i = 0; i < list.Count; i++) {
				foreach (var g in objects) {
					if (!g.destroyed && ReferenceEquals(g.transform.parent, list[i].transform) && !list.Contains(g))
						list.Add(g);
				}
			}
			return list;
		}

		internal static void DestroyNow(Object o) {
			if ((object)o == null || o.destroyed)
				return;
			if (o is GameObject g) {
				if (g.dying)
					return;
				g.dying = true;
				foreach (var child in Subtree(g)) {
					if (!ReferenceEquals(child, g))
						DestroyNow(child);
				}
				var comps = g.components.ToArray();
				foreach (var c in comps) {
					c.dying = true;
					Refresh(c);
				}
				foreach (var c in comps) {
					if (c is MonoBehaviour && c.awoken)
						Send(c, "OnDestroy");
				}
				foreach (var c in comps)
					c.destroyed = true;
				g.destroyed = true;
			}
			else if (o is Component c) {
				if (c is Transform) {
					Debug.LogError("Can't destroy Transform component. Destroy the GameObject instead.");
					return;
				}
				if (c.dying)
					return;
				c.dying = true;
				Refresh(c);
				if (c is MonoBehaviour && c.awoken)
					Send(c, "OnDestroy");
				c.destroyed = true;
			}
			else
				o.destroyed = true;
		}

		internal static IEnumerable<T> LiveObjects<T>() where T : Object {
			foreach (var g in objects.ToArray()) {
				if (g is T t && !g.destroyed && !g.dying && g.activeInHierarchy)
					yield return t;
			}
			foreach (var c in all.ToArray()) {
				if (c is T t && !c.destroyed && !c.dying && c.go.activeInHierarchy)
					yield return t;
			}
		}

		internal static MethodInfo Method(Type type, string name, int argc) {
			var key = type.AssemblyQualifiedName + "|" + name + "|" + argc;
			if (methods.TryGetValue(key, out var found))
				return found;
			MethodInfo m = null;
			for (var t = type; t != null && m == null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType) {
				foreach (var c in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
					if (c.Name == name && c.GetParameters().Length == argc && !c.ContainsGenericParameters) {
						m = c;
						break;
					}
				}
			}
			methods[key] = m;
			return m;
		}

		internal static object Send(Component c, string name, params object[] args) {
			var m = Method(c.GetType(), name, args.Length);
			if (m == null)
				return null;
			try {
				return m.Invoke(c, args.Length == 0 ? null : args);
			}
			catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e) {
				Debug.LogException(e);
			}
			return null;
		}

		static void Fill(object o, int depth) {
			for (var t = o.GetType(); t != null && t != typeof(object) && t.Assembly != typeof(Engine).Assembly; t = t.BaseType) {
				foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
						continue;
					if (f.GetValue(o) != null)
						continue;
					var ft = f.FieldType;
					object v = null;
					if (ft == typeof(string))
						v = "";
					else if (ft.IsArray && ft.GetArrayRank() == 1)
						v = Array.CreateInstance(ft.GetElementType(), 0);
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
						v = Activator.CreateInstance(ft);
					else if (depth < 7 && ft.IsClass && !ft.IsAbstract && !ft.IsGenericType && ft.IsDefined(typeof(SerializableAttribute), false)
						&& !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)
						&& ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null) != null) {
						try {
							v = Activator.CreateInstance(ft, true);
						}
						catch (TargetInvocationException e) {
							Debug.LogException(e.InnerException ?? e);
							continue;
						}
						Fill(v, depth + 1);
					}
					if (v != null)
						f.SetValue(o, v);
				}
			}
		}

		internal static void Write(string text, bool stdout) {
			if (output != null)
				output(text);
			else if (stdout)
				Console.WriteLine(text);
			else
				Console.Error.WriteLine(text);
		}
	}
}
