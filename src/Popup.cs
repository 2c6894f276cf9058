// A choice list drawn in a menu; Select() answers the chosen entry, 0 meaning none.
public class Popup {
	public int selected;

	public virtual int Select() {
		return selected;
	}
}
