/*
 * On Awake, hides or shows its GameObject by UI.mobile: deactivate hides it on mobile and shows it
 * elsewhere, activate does the reverse.
 */
using UnityEngine;

[System.Serializable]
public class IfMobile : MonoBehaviour {
	public bool deactivate;
	public bool activate;
	public IfMobile() {
		deactivate = true;
	}

	public virtual void Awake () {
		if(UI.mobile) {
			if(deactivate)
				gameObject.SetActive(false);
			if(activate)
				gameObject.SetActive(true);
		}
		else {
			if(activate)
				gameObject.SetActive(false);
			if(deactivate)
				gameObject.SetActive(true);
		}
	}
}
