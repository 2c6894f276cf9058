/*
 * Formats a screen resolution as a "width x height" label, for example "1920 x 1080", and sends
 * one named message to every active game object that can be found.
 */
using UnityEngine;

public static class Util {
	public static string ResolutionLabel(Resolution r) {
		return r.width+" x "+r.height;
	}
	public static void BroadcastMessageAll(string message) {
		foreach(var go in Object.FindObjectsOfType<GameObject>())
			go.SendMessage(message);
	}
}
