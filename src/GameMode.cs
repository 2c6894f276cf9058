/// <summary>
/// GuildFriend.Parse casts site integers 0–2 to these values.
/// </summary>
public enum GameMode {
	Single = 0,
	CoOp = 1,
	Compete = 2,
}
