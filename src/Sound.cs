using UnityEngine;

// A game sound. There is no audio here: Play counts the plays.
public class Sound {
	public static Sound hitGround = new Sound("hitground");

	public string clip;
	public int plays;

	public Sound(string clip) {
		this.clip = clip;
	}

	public void Play(Vector3 pos, float volume, float pitchRange) {
		plays++;
	}
}
