// Unknown until the site answers; every later value counts as >= DevPreview.
public enum ServerVersion {
	Unknown, DevPreview, Next, Old, OldSave, Emergency,
}
