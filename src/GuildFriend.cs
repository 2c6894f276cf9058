/*
 * Holds one guild friend and that friend's game invite, and Parse builds the list from the site's
 * reply.
 */
using System.Collections.Generic;

[System.Serializable]
public class GuildFriend {
	public string nick;
	public bool member;
	public bool memberPending;
	public int invitegameseed;
	public string invitestatus;
	public int invitesaveversion;
	public GameMode invitetype;

	// The site's friend list: one a line, tab-separated nick, member, memberPending, invitegameseed, invitestatus, invitesaveversion, invitetype.
	public static GuildFriend[] Parse(string text) {
		var list = new List<GuildFriend>();
		foreach(var line in text.Split('\n')) {
			var f = line.TrimEnd('\r').Split('\t');
			// Skips short lines and lines with an empty nick.
			if(f.Length < 7 || f[0] == string.Empty)
				continue;
			var friend = new GuildFriend();
			friend.nick = f[0];
			friend.member = f[1] == "1";
			friend.memberPending = f[2] == "1";
			// A field that fails to parse leaves its number at 0, so a bad invite type becomes
			// GameMode.Single.
			int.TryParse(f[3], out friend.invitegameseed);
			friend.invitestatus = f[4];
			int.TryParse(f[5], out friend.invitesaveversion);
			int type;
			int.TryParse(f[6], out type);
			friend.invitetype = (GameMode)type;
			list.Add(friend);
		}
		return list.ToArray();
	}
}
