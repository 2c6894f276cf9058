/*
 * Hides or shows its GameObject by whether UI.supplier equals the supplier string, with the same
 * deactivate/activate rule, each time it is enabled.
 */
using UnityEngine;

[System.Serializable]
public class IfSupplier : MonoBehaviour {
	public string supplier;
	public bool deactivate;
	public bool activate;
	public IfSupplier() {
		supplier = "Desura";
		deactivate = true;
	}

	public virtual void OnEnable () {
		if(UI.supplier == supplier) {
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
