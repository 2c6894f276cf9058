using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class UI : MonoBehaviour
{
    public static UI instance;
    public static UIMode mode;
    public static bool mobile;
    public static string supplier = string.Empty;

    Menu menu;
    public Menu nextMenu;
    readonly Stack<Menu> menuStack = new Stack<Menu>();

    public GameInputController input;

    public string[] menuTitle =
    {
        "", "", "MiterenHack", "Loading", "Starting", "Choose Game", "Delete Game", "Quit", "Help", "News",
        "Multiplayer", "Multiplayer Game", "Networking", "Advanced Network Setup", "Guild Hall", "Your High Scores", "Guild Friends",
        "Trade", "Guild Friend", "Add Friend", "Guild High Scores", "Friends' High Scores", "High Scores",
        "Wish Council", "Guild News", "Bug Report", "Options", "Game Options", "Controls", "Graphics", "Sound",
        "Store", "Purchase History", "Purchasing", "Upgrade", "Guild Login", "Guild Login",
        "Join the Guild", "Membership Gift", "Join the Guild", "PayPal", "Game Key", "Error", "Sending Game",
        "Version Error", "Credits",
    };

    public GUISkin skin;
    public Font[] fonts;
    public Color popupColor = Color.white;
    public GUIStyle labelBigCenterStyle, labelCenterStyle, labelCenterWrapStyle, labelRightStyle, labelSmallWrapStyle,
        labelWrapStyle, menuDualButtonStyle, statsFrameStyle, toolButtonStyle;
    public Texture crossOutIcon, cycleIcon, googlePlayRateButton, memberIcon, memberWithGameIcon, minusIcon, miterenIcon,
        nonMemberIcon, payPal, plusIcon, tickIcon, busyIcon;
    public Animation[] loadingAnimations;
    public Resolution[] forcedResolutions;
    public TextAsset buildVersion, versionNews, oldNews;

    float screenWidth = 1280, screenHeight = 720;
    string error = string.Empty;
    bool extrasLoaded;

    // Options
    public string[] tutorialsDone = new string[0];
    public int maxNameLength = 16;
    public string defaultPlayerName = string.Empty, defaultDogName = string.Empty, defaultCatName = string.Empty;
    public int postScoreThreshold;
    public float gameSpeed = 1;
    public int qualityChoice = -1, resolutionChoice = -1;
    public bool antiAliasingChoice, vsyncChoice, ssaoChoice, showFps, fullScreenChoice;
    public float brightness = 1, uiScale = 1, volume = 1, volumeMusic = 1, volumeMusicSpecial = 1, volumeUI = 1;

    // Scroll areas
    ScrollArea gfScroll = new ScrollArea(), helpScroll = new ScrollArea(), hsScroll = new ScrollArea(), newsScroll = new ScrollArea(),
        spChooseGame = new ScrollArea(), spMultiplayer = new ScrollArea(), spTradeLeft = new ScrollArea(), spTradeRight = new ScrollArea();

    // Site: help, news, version, bug reports
    public ServerVersion serverVersion;
    Stack<string> helpStack = new Stack<string>();
    Dictionary<string, string> helpCache = new Dictionary<string, string>();
    WWW wwwHelpText, news, pastebin;
    string newsWeb;
    string[] newsWebButton, newsWebUrl;

    // Games
    GameMode gameMode;
    GameInfo loadPending;

    // Guild
    public string standaloneBuyUrl = "http://www.game-site.example/buy";
    public string guildEmail = string.Empty, guildPassword = string.Empty, guildKey = string.Empty, guildNick = string.Empty,
        guildNickTry = string.Empty;
    public bool extendedOptions;
    WWW wwwTryChangeGuildNick, wwwPlayerImage, wwwCheckFriendsWithServer, wwwGuildHighScores;
    bool wwwTryChangeGuildNickWait;
    public ImageUrlType playerImageUrlType;
    public string playerImageUrl = string.Empty;
    Texture playerImage;
    bool playerImageChanged;
    GuildFriend[] guildFriends;
    GuildFriend editFriend;
    string newFriend = string.Empty;
    HighScore[] highScores, guildHighScores, guildFriendHighScores, userHighScores;
    string hsUser;
    string paypalError;

    // Multiplayer
    public string[] gameModeLabel = { "Single Player", "Co-op", "Compete" };
    public string[] gameModeDescription =
    {
        "A game of your own.",
        "Explore the same dungeon together with your friends, and share what you find.",
        "Race your friends through the same dungeon: the deepest wins.",
    };
    public string serverid = string.Empty, networkError, serverAddr = string.Empty;
    public int serverPort = 25000;
    bool checkingGameSharing, tradeFriendConfirmed;
    PlayerInfo interactingWithFriend, networkPlayerInfo;
    Item[] tradeOfferItems = new Item[0];

    // Class choice
    Popup classPopup, alignmentPopup;
    int preferredClassIndex = -1, preferredAlignmentIndex;
    CharacterClass preferredClass;
    Alignment preferredAlignment;
}
