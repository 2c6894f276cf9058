using UnityEngine;

// A game sound. There is no audio here: Play records the last play (place, volume, pitch).
public class Sound {
	public static Sound hitGround = new Sound("hitground");

	public string clip;
	public int plays;
	public Vector3 lastPosition;
	public float lastVolume, lastPitch;

	public Sound(string clip) {
		this.clip = clip;
	}

	// pitchRange: the pitch varies at random by up to this much either way.
	public void Play(Vector3 pos, float volume, float pitchRange) {
		plays++;
		lastPosition = pos;
		lastVolume = Mathf.Min(volume, 1) * AudioListener.volume;
		lastPitch = 1 + (UnityEngine.Random.value * 2 - 1) * pitchRange;
	}
}
