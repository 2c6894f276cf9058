/*
 * Keeps a GUILayout scroll position between frames; each Begin needs a matching End.
 */
using UnityEngine;

[System.Serializable]
public class ScrollArea {
	public Vector2 position;

	public void Begin(params GUILayoutOption[] options) {
		position = GUILayout.BeginScrollView(position, options);
	}
	public void End() {
		GUILayout.EndScrollView();
	}
}
