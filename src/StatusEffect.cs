using UnityEngine;

// A status effect on a creature (paralysis, sleep, tame, burden, ...): its total strength, on while above 0.
[System.Serializable]
public class StatusEffect {
	public float total;

	public bool On() {
		return total > 0;
	}

	public bool Off() {
		return total <= 0;
	}

	public void Set(bool on) {
		total = on ? Mathf.Max(total, 1) : 0;
	}

	public float Total() {
		return total;
	}
}
