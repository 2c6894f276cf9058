/*
 * Opens the main menu through UI.DoMainMenu when the object's Start runs.
 */
using UnityEngine;

[System.Serializable]
public class Loader : MonoBehaviour {

	public virtual void Start () {
		UI.DoMainMenu();
	}
}
