/*
 * Attribute holding two KeyCode bounds, from and to, for code that reads property attributes.
 */
using UnityEngine;
using System;

[System.Serializable]
public class KeyCodeRangeAttribute : PropertyAttribute {
	public KeyCode from;
	public KeyCode to;
	public KeyCodeRangeAttribute(KeyCode f, KeyCode t) {
		from = f;
		to = t;
	}
}
