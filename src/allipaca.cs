#pragma warning disable CS8981 // the name the game calls it
using System.Collections;
using UnityEngine;

// The guild login: asks the game site and keeps what its answer says.
public static class allipaca {
	public static string lastResult;
	public static bool admin;
	public static bool extendedOptions;
	static bool processing;
	static bool registered;

	public static bool IsProcessing() {
		return processing;
	}
	// A login confirmed in this run.
	public static bool IsRegistered() {
		return registered;
	}
	public static IEnumerator Login(string email, string password) {
		processing = true;
		lastResult = string.Empty;
		var form = new WWWForm();
		form.AddField("email", email);
		form.AddField("password", password);
		var www = new WWW(UI.ScriptUrl("login"), form);
		yield return www;
		processing = false;
		var ok = Accept(www);
		if(!ok)
			lastResult = Answer(www);
		UI.instance.OnLogin(ok);
	}
	public static IEnumerator ResetLoginDetails(string email) {
		processing = true;
		lastResult = string.Empty;
		var form = new WWWForm();
		form.AddField("email", email);
		var www = new WWW(UI.ScriptUrl("resetlogin"), form);
		yield return www;
		processing = false;
		lastResult = Answer(www);
	}
	// Takes an "ok KEY NICK [admin] [extended]" answer: stores the key and nick.
	public static bool Accept(WWW www) {
		if(!string.IsNullOrEmpty(www.error) || www.text == null || !www.text.StartsWith("ok "))
			return false;
		var s = www.text.Trim().Split(' ');
		if(s.Length < 3)
			return false;
		PlayerPrefs.SetString("guildKey", s[1]);
		PlayerPrefs.SetString("guildNick", s[2]);
		PlayerPrefs.Save();
		admin = System.Array.IndexOf(s, "admin", 3) >= 0;
		extendedOptions = System.Array.IndexOf(s, "extended", 3) >= 0;
		registered = true;
		return true;
	}
	// The site's answer text, or the error when there is none.
	public static string Answer(WWW www) {
		var text = www.text;
		return string.IsNullOrEmpty(text) ? www.error : text.Trim();
	}
}
