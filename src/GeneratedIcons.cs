/*
 * Puts the icon textures assigned to the component into a static name lookup on Awake, so any code
 * can fetch an icon by texture name.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GeneratedIcons : MonoBehaviour {
	public Texture2D[] icons;
	[System.NonSerialized]
	static Dictionary<string,Texture2D> dict;
	
	public virtual void Awake() {
		dict = new Dictionary<string,Texture2D>();
		foreach(var f in icons) {
			if(f)
				dict.Add(f.name, f);
		}
	}
	/// <summary>
	/// Needs Awake to have run first; unknown names are logged and give null.
	/// </summary>
	public static Texture2D Get(string key) {
		Texture2D icon = null;
		if(dict.TryGetValue(key, out icon))
			return icon;
		Debug.LogError("Icon not found: "+key);
		return null;
	}
	public virtual void Clear() {
		dict = new Dictionary<string,Texture2D>();
	}
}
