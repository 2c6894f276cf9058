using UnityEngine;

// Lays out buttons two to a row, inside a row the caller has begun.
[System.Serializable]
public class DualButtonFolder {
	int count;

	public void Next() {
		if(++count % 2 == 0) {
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
		}
	}
}
