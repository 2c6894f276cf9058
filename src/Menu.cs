/// <summary>
/// Every screen UI can show. UI.menuTitle holds one title for each value in this order, so a value
/// added or moved here needs its title added or moved there.
/// </summary>
public enum Menu {
	None, ShowPreviewLevel, Main, Loading, Starting, ChooseGame, DeleteGame, QuitConfirm, Help, News,
	Multiplayer, MultiplayerSetup, Networking, AdvancedNetworkSetup, GuildHall, HighScores, GuildFriends,
	FriendInteractLive, EditFriend, AddFriend, GuildHighScores, GuildFriendHighScores, UserHighScores,
	GuildWishCouncil, GuildNews, BugReport, Options, OptionsGame, OptionsControls, OptionsVideo, OptionsAudio,
	Store, StoreHistory, Purchasing, PayToProceed, EnterGuildInfo, EnterGuildInfoFromMiterenCreature,
	JoinGuild, JoinGuildFriend, JoinGuildFromMiterenCreature, WaitingForPaypal, CDKey, Error, SendGame,
	VersionError, Credits,
}
