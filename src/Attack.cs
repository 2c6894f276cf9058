// One blow: the damage it does and the word for it.
[System.Serializable]
public class Attack {
	public int damage;
	public string verb = "hits";

	public Attack() {
	}

	public Attack(int damage) {
		this.damage = damage;
	}
}
