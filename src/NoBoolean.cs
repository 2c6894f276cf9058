using UnityEngine;
using System;

// Base of the input fields; an input is read through its methods, never as a bool.
[Serializable]
public class NoBoolean {
	public virtual void ClearEvents() {
	}
	public virtual string FullLabelText(bool includeJoysticks) {
		return string.Empty;
	}
	public virtual bool Pressed() {
		return false;
	}
	public virtual bool Down() {
		return false;
	}
	public virtual bool DownEvent() {
		return false;
	}
	public virtual bool DownKeyEvent() {
		return false;
	}
	public virtual bool Up() {
		return false;
	}
	public virtual bool UpEvent() {
		return false;
	}
	public virtual int GetInt() {
		return 0;
	}
	public virtual float Get() {
		return 0;
	}
}
