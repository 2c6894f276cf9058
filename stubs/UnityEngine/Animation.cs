// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.
using System.Collections.Generic;

namespace UnityEngine {
	public class Animation : Behaviour {
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		string playing;
		public string clip;
		public int sampleCount;

		/// <summary>
		/// An unknown name creates and stores a new state here; Unity gives null for a name that
		/// has no state.
		/// </summary>
		public AnimationState this[string name] {
			get {
				if (!states.TryGetValue(name, out var s)) {
					s = new AnimationState();
					states[name] = s;
				}
				return s;
			}
		}

		void Begin(string name, bool stopOthers) {
			var s = this[name];
			if (playing != name) {
				s.time = 0f;
				if (stopOthers) {
					foreach (var o in states.Values) {
						if (o != s)
							o.time = 0f;
					}
				}
			}
			playing = name;
		}

		public void CrossFade(string animation) {
			Begin(animation, false);
		}

		/// <summary>
		/// fadeLength is ignored, so the switch is instant; Unity blends between the clips over
		/// that time.
		/// </summary>
		public void CrossFade(string animation, float fadeLength) {
			Begin(animation, false);
		}

		public bool Play() {
			var name = playing ?? clip;
			if (string.IsNullOrEmpty(name))
				return false;
			Begin(name, true);
			return true;
		}

		public bool IsPlaying(string name) => playing != null && playing == name;

		public void Sample() {
			sampleCount++;
		}

		internal void Advance(float deltaTime) {
			if (playing != null && states.TryGetValue(playing, out var s) && s.length > 0f)
				s.time += s.speed * deltaTime;
		}
	}
}
