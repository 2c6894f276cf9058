/*
 * Runs the game's menu layer as one MonoBehaviour that lasts across level loads. Awake keeps the
 * first instance, restores saved options from PlayerPrefs and applies the resolution, and OnGUI
 * draws the menus once the site's version reply has arrived. The current screen is a Menu value
 * with a stack of earlier screens: GoInto pushes, while GoBackInMenu and GoBackTo pop. Site work
 * such as news, guild login, friends, scores, payment and bug reports runs as WWW coroutines; many
 * keep their request in a field, so a newer request can replace an older one. Trades between
 * networked players pass through PlayerInfo callbacks, and items are swapped only after both sides
 * confirm.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public partial class UI : MonoBehaviour
{
    /// <summary>
    /// The live UI. Awake destroys any later copy, and the static helpers such as DoMainMenu reach
    /// the menu state through this field.
    /// </summary>
    public static UI instance;
    /// <summary>
    /// Menus makes OnGUI draw the menu screens. None hides them, and in level 2 the Back key then
    /// opens Main.
    /// </summary>
    public static UIMode mode;
    public static bool mobile;
    public static string supplier = string.Empty;

    /// <summary>
    /// The screen drawn now. Earlier screens wait in menuStack until GoBackInMenu or GoBackTo pops
    /// them.
    /// </summary>
    Menu menu;
    public Menu nextMenu;
    readonly Stack<Menu> menuStack = new Stack<Menu>();

    public GameInputController input;

    /// <summary>
    /// There is one title per Menu value, in the enum's order, 46 of each. Adding or moving a Menu
    /// value needs the same change here.
    /// </summary>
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

    /// <summary>
    /// Screen size in UI units, which is pixels divided by uiScale. OnGUI sets it on every pass, so
    /// these defaults only hold before the first one.
    /// </summary>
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
    /// <summary>
    /// The trail of Help pages. DoHelp starts a new trail when Help is entered from another menu.
    /// </summary>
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
    /// <summary>
    /// While one of these holds a request, that request counts as pending. A coroutine that finds a
    /// different WWW stored after its yield knows a newer request replaced it.
    /// </summary>
    WWW wwwTryChangeGuildNick, wwwPlayerImage, wwwCheckFriendsWithServer, wwwGuildHighScores;
    bool wwwTryChangeGuildNickWait;
    public ImageUrlType playerImageUrlType;
    public string playerImageUrl = string.Empty;
    Texture playerImage;
    bool playerImageChanged;
    /// <summary>
    /// Null until the first friends reply arrives. An unforced CheckFriendsWithServer only fetches
    /// while this is null.
    /// </summary>
    GuildFriend[] guildFriends;
    GuildFriend editFriend;
    string newFriend = string.Empty;
    /// <summary>
    /// Each list is replaced whole by its fetch. highScores holds only the player's own entries out
    /// of the guild list.
    /// </summary>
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

    /// <summary>
    /// Static, so they survive scene loads: the message at the foot of the screen and the Time.time
    /// at which it disappears.
    /// </summary>
    static string quickMessage;
    static float quickMessageEnd;
    bool skinReady;
    /// <summary>
    /// Stays -1 until Update opens Main with Back; BackKey ignores Back in the frame stored here.
    /// </summary>
    int backOpenFrame = -1;
    string fontName;

    public virtual void Awake()
    {
        // Any later UI destroys itself, so options and menu state live only in the first one.
        if (instance && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        quickMessage = null;

        // Each saved option falls back to the value the field already holds, so a missing key
        // keeps the field's default.
        qualityChoice = PlayerPrefs.GetInt("quality", qualityChoice);
        brightness = PlayerPrefs.GetFloat("brightness", brightness);
        uiScale = PlayerPrefs.GetFloat("uiScale", uiScale);
        fontName = PlayerPrefs.GetString("font", string.Empty);
        antiAliasingChoice = PlayerPrefs.GetInt("antiAliasing", antiAliasingChoice ? 1 : 0) != 0;
        vsyncChoice = PlayerPrefs.GetInt("vsync", vsyncChoice ? 1 : 0) != 0;
        ssaoChoice = PlayerPrefs.GetInt("ssao", ssaoChoice ? 1 : 0) != 0;
        showFps = PlayerPrefs.GetInt("showFps", showFps ? 1 : 0) != 0;
        resolutionChoice = PlayerPrefs.GetInt("resolutionChoice", resolutionChoice);
        // Full-screen falls back to the screen's present state, not to the field.
        fullScreenChoice = PlayerPrefs.GetInt("fullScreenChoice", Screen.fullScreen ? 1 : 0) != 0;
        volume = PlayerPrefs.GetFloat("volume", volume);
        volumeMusic = PlayerPrefs.GetFloat("volumeMusic", volumeMusic);
        volumeMusicSpecial = PlayerPrefs.GetFloat("volumeMusicSpecial", volumeMusicSpecial);
        volumeUI = PlayerPrefs.GetFloat("volumeUI", volumeUI);
        defaultPlayerName = PlayerPrefs.GetString("defaultPlayerName", defaultPlayerName);
        defaultDogName = PlayerPrefs.GetString("defaultDogName", defaultDogName);
        defaultCatName = PlayerPrefs.GetString("defaultCatName", defaultCatName);
        gameSpeed = PlayerPrefs.GetFloat("gameSpeed", gameSpeed);
        // RemoveEmptyEntries turns an empty saved string into an empty array rather than an array
        // holding one empty id.
        tutorialsDone = PlayerPrefs.GetString("tutorialsDone", string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

        // Where the screen offers one resolution only (windowed, mobile): the native one and two smaller.
        if (forcedResolutions == null || forcedResolutions.Length == 0)
        {
            var native = Screen.currentResolution;
            forcedResolutions = new Resolution[3];
            for (var r = 0; r < 3; ++r)
            {
                // With r = 0, 1 and 2 the factors are 2/4, 3/4 and 4/4. A 1920×1080 native mode
                // gives 960×540, 1440×810 and 1920×1080, and integer division rounds down.
                forcedResolutions[r].width = native.width * (r + 2) / 4;
                forcedResolutions[r].height = native.height * (r + 2) / 4;
                forcedResolutions[r].refreshRate = native.refreshRate;
            }
        }

        AudioListener.volume = volume;
        Application.targetFrameRate = showFps ? 500 : 60;
        Resolution[] res = Screen.resolutions;
        // resolutionChoice indexes whichever list is in use: the screen's own, or the forced one
        // when it lists one mode or none.
        if (res.Length <= 1) res = forcedResolutions;
        // An out-of-range choice, including -1, changes nothing. A valid choice is applied only
        // when it differs from the current mode or full-screen state.
        if (resolutionChoice >= 0 && resolutionChoice < res.Length)
            if (Screen.fullScreen != fullScreenChoice || !res[resolutionChoice].Equals(Screen.currentResolution))
                Screen.SetResolution(res[resolutionChoice].width, res[resolutionChoice].height, fullScreenChoice, res[resolutionChoice].refreshRate);
        StartCoroutine(UpdateQuality());

        // Awake needs input assigned, since it calls it here. Update also calls it on every frame.
        input.LoadFromPrefs();
        LoadGuildSettings();
        LoadNetworkSettings();
    }

    public virtual void Start()
    {
        // The menus stay hidden until this coroutine sets versionChecked, and it sets it even when
        // the request fails.
        StartCoroutine(CheckServerVersion());
    }

    public virtual void Update()
    {
        input.Update();
        if (Application.loadedLevel == 2 && mode == UIMode.None && input.back.Up())
        {
            // Opened on the key's release; the Main menu's "Resume Game" must not answer that release.
            DoMainMenu();
            backOpenFrame = Time.frameCount;
        }
    }

    public virtual void OnGUI()
    {
        // The skin and its styles can only be had inside OnGUI.
        if (!skinReady) SetUpSkin();
        GUI.skin = skin;
        // A 1920-pixel-wide screen at uiScale 1.5 gives a layout width of 1280 units.
        screenWidth = Screen.width / uiScale;
        screenHeight = Screen.height / uiScale;

        if (mode == UIMode.Menus && versionChecked) DoMenus();

        if (quickMessage != null && Time.time < quickMessageEnd)
            GUI.Label(new Rect(0, screenHeight - 80, screenWidth, 80), quickMessage, labelCenterWrapStyle);
    }

    void SetUpSkin()
    {
        skinReady = true;
        // Without an assigned skin, the GUI skin active at the moment is used, and the named
        // styles are looked up in it.
        if (skin == null) skin = GUI.skin;
        labelBigCenterStyle = skin.GetStyle("LabelBigCenter");
        labelCenterStyle = skin.GetStyle("LabelCenter");
        labelCenterWrapStyle = skin.GetStyle("LabelCenterWrap");
        labelRightStyle = skin.GetStyle("LabelRight");
        labelSmallWrapStyle = skin.GetStyle("LabelSmallWrap");
        labelWrapStyle = skin.GetStyle("LabelWrap");
        menuDualButtonStyle = skin.GetStyle("MenuDualButton");
        statsFrameStyle = skin.GetStyle("StatsFrame");
        toolButtonStyle = skin.GetStyle("ToolButton");

        // A font whose name matches the saved "font" preference replaces the font of the skin and
        // of three styles. If several fonts match, the last one wins; if none does, the skin's
        // font stays.
        foreach (Font font in fonts)
            if (font && font.name == fontName)
            {
                skin.font = font;
                labelSmallWrapStyle.font = font;
                skin.GetStyle("CursorInfo").font = font;
                skin.GetStyle("SolidFadeOut").font = font;
            }
    }

    /// <summary>
    /// Static so that Update and other scripts can open Main. It empties the back stack, so Back
    /// from Main closes the menus anywhere but level 0.
    /// </summary>
    public static void DoMainMenu()
    {
        mode = UIMode.Menus;
        instance.menuStack.Clear();
        instance.menu = Menu.Main;
    }

    /// <summary>
    /// A message still on screen stays above the new one, and the end time only moves later. A 3 s
    /// message at t=10 followed by a 20 s one at t=11 shows both until t=31.
    /// </summary>
    public static void DoQuickMessage(string text, float secs = 3)
    {
        if (quickMessage != null && Time.time < quickMessageEnd) text = quickMessage + "\n" + text;
        quickMessage = text;
        quickMessageEnd = Mathf.Max(quickMessageEnd, Time.time + secs);
    }

    /// <summary>
    /// Opens the menus even when they were closed. The earlier screen is pushed, so Back returns to
    /// it.
    /// </summary>
    public void FatalError(string text)
    {
        error = text;
        mode = UIMode.Menus;
        GoInto(Menu.Error);
    }

    public void GoInto(Menu m)
    {
        menuStack.Push(menu);
        menu = m;
    }

    /// <summary>
    /// With an empty stack this falls back to Main, and outside level 0 it also closes the menus.
    /// </summary>
    public void GoBackInMenu()
    {
        if (menuStack.Count > 0)
        {
            menu = menuStack.Pop();
            return;
        }
        menu = Menu.Main;
        if (Application.loadedLevel != 0) mode = UIMode.None;
    }

    /// <summary>
    /// When m is on the stack, this pops down to it and drops the screens above. Otherwise m
    /// becomes the only screen and the stack is emptied. Example: with the stack [Main, GuildHall]
    /// and menu GuildFriends, GoBackTo(Main) pops GuildHall and then Main, which leaves the stack
    /// empty.
    /// </summary>
    public void GoBackTo(Menu m)
    {
        if (menu == m) return;
        if (!menuStack.Contains(m))
        {
            menuStack.Clear();
            menu = m;
            return;
        }
        while (menu != m) menu = menuStack.Pop();
    }

    /// <summary>
    /// r.y is taken as the popup's centre. A height of 120 at y 300 starts at 240, and never above
    /// 0. A height of 0 or less stretches from y to the screen bottom. Bottom alignment then
    /// overrides y. Every call needs a matching EndPopup.
    /// </summary>
    void BeginPopup(string title, Rect r, MenuAlign align)
    {
        if (r.height <= 0) r.height = screenHeight - r.y;
        else r.y = Mathf.Max(0, r.y - r.height / 2);
        if (align == MenuAlign.Bottom) r.y = screenHeight - r.height;

        GUILayout.BeginArea(r);
        GUILayout.BeginVertical("box");
        if (!string.IsNullOrEmpty(title)) GUILayout.Label(title, labelBigCenterStyle);
    }

    void EndPopup()
    {
        GUILayout.EndVertical();
        GUILayout.EndArea();
    }

    Rect FullscreenMessageArea()
    {
        return new Rect(0, 0, screenWidth, screenHeight);
    }

    bool BackButton()
    {
        return BackButton("Back");
    }

    /// <summary>
    /// Returns true on a click or on a Back key release, so each screen's Back button also answers
    /// the key.
    /// </summary>
    bool BackButton(string label)
    {
        return input.Button(label) || BackKey();
    }

    bool BackButton(GUIStyle style)
    {
        return input.Button("Back", style) || BackKey();
    }

    /// <summary>
    /// Returns false while the GUI is disabled, in the frame in which Update opened Main, when
    /// TakenKeyReleased is true, or when no release is pending. Otherwise it clears Back's events,
    /// so a second BackButton in the same pass does not fire as well.
    /// </summary>
    bool BackKey()
    {
        if (!GUI.enabled || Time.frameCount == backOpenFrame || input.TakenKeyReleased() || !input.back.UpEvent()) return false;
        input.back.ClearEvents();
        return true;
    }

    Texture BusyIcon()
    {
        return busyIcon;
    }

    public void OpenURL(string url, bool popup)
    {
        Application.OpenURL(url);
    }

    IEnumerator UpdateQuality()
    {
        // A new resolution takes effect in the next frame; changing the level resets vSync and MSAA.
        yield return null;
        // A negative choice keeps the current level, and the level is set only when it differs.
        // vSync and anti-aliasing, 4 samples or none, are reapplied after it.
        if (qualityChoice >= 0 && QualitySettings.GetQualityLevel() != qualityChoice) QualitySettings.SetQualityLevel(qualityChoice);
        QualitySettings.vSyncCount = vsyncChoice ? 1 : 0;
        QualitySettings.antiAliasing = antiAliasingChoice ? 4 : 0;
    }

    /// <summary>
    /// An id already recorded changes nothing, so repeated calls never grow the list, and the whole
    /// list is saved again on each addition. Because the list is stored comma-joined and split on
    /// commas, an id must not contain a comma.
    /// </summary>
    void SkipTutorial(string id)
    {
        if (Array.IndexOf(tutorialsDone, id) >= 0) return;
        Array.Resize(ref tutorialsDone, tutorialsDone.Length + 1);
        tutorialsDone[tutorialsDone.Length - 1] = id;
        PlayerPrefs.SetString("tutorialsDone", string.Join(",", tutorialsDone));
    }

    /// <summary>
    /// Shows the text once for each id, since the id is recorded straight after the message.
    /// </summary>
    void GiveTutorial(string id, string text)
    {
        if (Array.IndexOf(tutorialsDone, id) >= 0) return;
        DoQuickMessage(text);
        SkipTutorial(id);
    }

    public static string ScriptUrl(string script)
    {
        return "http://www.game-site.example/games/MiterenHack/" + script + ".php";
    }

    // The menus wait for the site's answer, so that Main does not judge the version before it is asked.
    bool versionChecked;

    IEnumerator CheckServerVersion()
    {
        var www = new WWW(ScriptUrl("version"));
        yield return www;
        // Set before the reply is examined, so a failed request still lets the menus open and
        // leaves serverVersion unchanged.
        versionChecked = true;
        if (!string.IsNullOrEmpty(www.error)) yield break;

        // Equal versions give DevPreview, a newer build gives Next and an older build gives Old.
        // For example, build "1.2" against the site's "1.10" compares 2 with 10 and gives Old.
        var order = CompareVersions(buildVersion.text, www.text);
        if (order == 0) serverVersion = ServerVersion.DevPreview;
        else if (order > 0) serverVersion = ServerVersion.Next;
        else serverVersion = ServerVersion.Old;
    }

    // Compares dotted build numbers part by part; a missing part counts as 0.
    static int CompareVersions(string a, string b)
    {
        var pa = a.Trim().Split('.');
        var pb = b.Trim().Split('.');
        for (var i = 0; i < Math.Max(pa.Length, pb.Length); ++i)
        {
            int x = 0, y = 0;
            // A part that is not a number also counts as 0, so "1.beta" equals "1.0". Trim drops
            // the trailing newline a text file or reply may carry.
            if (i < pa.Length) int.TryParse(pa[i], out x);
            if (i < pb.Length) int.TryParse(pb[i], out y);
            if (x != y) return x.CompareTo(y);
        }
        return 0;
    }

    /// <summary>
    /// Runs CheckServerVersion again and turns an OldSave result into Unknown. It then returns to
    /// Main and, when more than one game is saved, opens the game chooser on top of it.
    /// </summary>
    IEnumerator LoadCurrentVersion()
    {
        yield return CheckServerVersion();
        if (serverVersion == ServerVersion.OldSave) serverVersion = ServerVersion.Unknown;
        GoBackTo(Menu.Main);
        if (Dungeon.SavedGames().Length > 1) GoInto(Menu.ChooseGame);
    }

    /// <summary>
    /// A page opened from within Help extends the trail of pages. Coming from another menu starts a
    /// new trail. Clearing wwwHelpText drops the text fetched for the page shown before.
    /// </summary>
    public void DoHelp(string page)
    {
        if (menu != Menu.Help) helpStack.Clear();
        helpStack.Push(page);
        wwwHelpText = null;
        GoInto(Menu.Help);
    }

    void GetNews()
    {
        news = new WWW(ScriptUrl("news"));
        newsWeb = null;
        newsWebButton = null;
        newsWebUrl = null;
    }

    void ParseNews()
    {
        var lines = new List<string>();
        var buttons = new List<string>();
        var urls = new List<string>();
        foreach (var raw in news.text.Split('\n'))
        {
            var line = raw.TrimEnd('\r');
            if (line.StartsWith("@button "))
            {
                var parts = line.Substring(8).Split(new[] { '|' }, 2);
                buttons.Add(parts[0].Trim());
                urls.Add(parts.Length > 1 ? parts[1].Trim() : string.Empty);
            }
            else lines.Add(line);
        }
        newsWeb = string.Join("\n", lines).Trim();
        newsWebButton = buttons.ToArray();
        newsWebUrl = urls.ToArray();
        news.Dispose();
        news = null;
    }

    IEnumerator SendBugReport(string saveData, bool screenshot, bool quiet)
    {
        var form = new WWWForm();
        form.AddField("data", saveData);
        if (screenshot)
        {
            var shot = Path.Combine(Application.persistentDataPath, "screenshot.png");
            // The screenshot is taken at the end of the frame, so the file is read only after one
            // yield.
            Application.CaptureScreenshot(shot);
            yield return null;
            form.AddField("screenshot", Convert.ToBase64String(File.ReadAllBytes(shot)));
        }
        // Kept in a field, because DownloadGame falls back to the id in its "OK " reply.
        pastebin = new WWW(ScriptUrl("pastebin"), form);
        GoInto(Menu.SendGame);
        yield return pastebin;
        // The email window, for the player to describe the bug, with the link to the game file sent.
        if (!quiet && pastebin != null && pastebin.text.StartsWith("OK "))
            OpenURL("mailto:bugs@game-site.example?subject=Bug%20report&body=" + Uri.EscapeDataString(pastebin.text.Substring(3).Trim()), true);
    }

    bool GameButton(string prefix, GameInfo info)
    {
        return GameButton(prefix, info, null);
    }

    /// <summary>
    /// Example: prefix "Load ", game "Hero" and label "Lv 3" show "Load Hero - Lv 3". A null or
    /// empty label leaves off the " - " part.
    /// </summary>
    bool GameButton(string prefix, GameInfo info, string label)
    {
        return input.Button(prefix + info.name + (string.IsNullOrEmpty(label) ? string.Empty : " - " + label));
    }

    /// <summary>
    /// Only a save of version 216 goes on to Loading, and any other version shows VersionError. In
    /// both cases the game stays in loadPending.
    /// </summary>
    void LoadGame(GameInfo info)
    {
        loadPending = info;
        if (info.version != 216) GoInto(Menu.VersionError);
        else GoInto(Menu.Loading);
    }

    // The game that the Loading menu asked for, handed to Dungeon once.
    public GameInfo TakeLoadPending()
    {
        GameInfo info = loadPending;
        loadPending = null;
        return info;
    }

    void SaveAndQuit()
    {
        Dungeon.instance.Save();
        Application.LoadLevel(0);
    }

    IEnumerator LoadLevelNextFrame(int level)
    {
        yield return null;
        Application.LoadLevel(level);
    }

    // Fetches a game file stored on the site (PlayerPrefs "downloadGame": its id or URL; else the last game sent) into the saved games.
    IEnumerator DownloadGame()
    {
        if (Dungeon.SavedGames().Length == 3)
        {
            DoQuickMessage("You can only have a maximum of " + 3 + " saved games.");
            yield break;
        }

        string source = PlayerPrefs.GetString("downloadGame", string.Empty).Trim();
        // With no preference saved, the id from the last bug-report upload is used, taken from
        // after its "OK " prefix.
        if (source.Length == 0 && pastebin != null && pastebin.isDone && pastebin.text.StartsWith("OK "))
            source = pastebin.text.Substring(3).Trim();
        if (source.Length == 0)
        {
            DoQuickMessage("No game to download: set downloadGame to a game's id or URL.");
            yield break;
        }
        // A bare id such as "abc123" becomes the site's games/abc123.txt. The saved game takes the
        // file name without its extension, so it is stored as "abc123".
        if (!source.StartsWith("http")) source = "http://www.game-site.example/games/MiterenHack/games/" + source + ".txt";

        var www = new WWW(source);
        yield return www;
        if (!string.IsNullOrEmpty(www.error)) DoQuickMessage(www.error);
        else
        {
            Dungeon.StoreSavedGame(Path.GetFileNameWithoutExtension(source), www.text);
            DoQuickMessage("Downloaded " + Path.GetFileName(source));
        }
    }

    WWW wwwWishList, wwwGuildNews;

    // Guild membership: a guild key is held.
    public bool LoggedIn()
    {
        return !string.IsNullOrEmpty(PlayerPrefs.GetString("guildKey"));
    }

    bool IsAdmin()
    {
        return LoggedIn() && allipaca.admin;
    }

    /// <summary>
    /// guildNickTry starts equal to the saved nick. The password is not loaded into a field;
    /// StartLogin reads it straight from PlayerPrefs.
    /// </summary>
    void LoadGuildSettings()
    {
        guildKey = PlayerPrefs.GetString("guildKey");
        guildNick = guildNickTry = PlayerPrefs.GetString("guildNick");
        guildEmail = PlayerPrefs.GetString("guildEmail");
        playerImageUrlType = (ImageUrlType) PlayerPrefs.GetInt("playerImageUrlType");
        playerImageUrl = PlayerPrefs.GetString("playerImageUrl");
    }

    void StartLogin()
    {
        StartCoroutine(allipaca.Login(guildEmail, PlayerPrefs.GetString("guildPassword")));
    }

    /// <summary>
    /// On success this reloads the saved settings and fetches the picture and a forced friends
    /// list. On failure it wipes the saved key, so LoggedIn turns false.
    /// </summary>
    public void OnLogin(bool ok)
    {
        if (ok)
        {
            extendedOptions = allipaca.extendedOptions;
            LoadGuildSettings();
            StartCoroutine(GetPlayerImage());
            StartCoroutine(CheckFriendsWithServer(true));
        }
        else
        {
            PlayerPrefs.SetString("guildKey", string.Empty);
            PlayerPrefs.Save();
            guildKey = string.Empty;
            extendedOptions = false;
        }
    }

    public bool ValidNick(string nick)
    {
        // Accepts 3 to 16 ASCII letters or digits: "Bob" passes, while "Al" and "Bob_1" fail.
        return nick != null && Regex.IsMatch(nick, "^[A-Za-z0-9]{3,16}$");
    }

    WWWForm KeyForm()
    {
        var form = new WWWForm();
        form.AddField("key", PlayerPrefs.GetString("guildKey"));
        return form;
    }

    IEnumerator LogAnswer(WWW www)
    {
        yield return www;
        if (!string.IsNullOrEmpty(www.error)) Debug.LogError(www.error);
    }

    IEnumerator TryChangeGuildNick(string nick)
    {
        var form = KeyForm();
        form.AddField("nick", nick);
        var www = new WWW(ScriptUrl("nick"), form);
        wwwTryChangeGuildNick = www;
        yield return www;
        // A newer try replaced this one; an error stays for the menu to show.
        if (wwwTryChangeGuildNick != www || !string.IsNullOrEmpty(www.error)) yield break;
        wwwTryChangeGuildNick = null;
        // Only a reply starting with "ok" changes and saves the nick. Any other reply leaves
        // guildNick as it was.
        if (www.text.StartsWith("ok"))
        {
            guildNick = nick;
            PlayerPrefs.SetString("guildNick", guildNick);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Custom returns the typed URL. Every other type builds a Gravatar address from the string
    /// form of MD5 over the trimmed, lower-cased email. GravatarOrWavatar sets d=wavatar, and any
    /// other type uses its lower-cased name with f=y, for example d=identicon&amp;f=y.
    /// </summary>
    string PlayerImageUrl()
    {
        if (playerImageUrlType == ImageUrlType.Custom) return playerImageUrl;
        return "http://www.gravatar.com/avatar/" + (string) new MD5(guildEmail.Trim().ToLowerInvariant()) + "?d="
            + (playerImageUrlType == ImageUrlType.GravatarOrWavatar ? "wavatar" : playerImageUrlType.ToString().ToLowerInvariant() + "&f=y");
    }

    /// <summary>
    /// An empty URL clears the picture at once. Otherwise the texture is kept only if this request
    /// is still the latest one and it succeeded.
    /// </summary>
    IEnumerator GetPlayerImage()
    {
        var url = PlayerImageUrl();
        if (string.IsNullOrEmpty(url))
        {
            playerImage = null;
            wwwPlayerImage = null;
            yield break;
        }
        var www = new WWW(url);
        wwwPlayerImage = www;
        yield return www;
        if (wwwPlayerImage != www) yield break;
        wwwPlayerImage = null;
        if (string.IsNullOrEmpty(www.error)) playerImage = www.texture;
    }

    /// <summary>
    /// Saves the choice locally first, then sends the type number and URL to the site without
    /// waiting for the answer.
    /// </summary>
    void SavePlayerImageSettings()
    {
        PlayerPrefs.SetInt("playerImageUrlType", (int) playerImageUrlType);
        PlayerPrefs.SetString("playerImageUrl", playerImageUrl);
        PlayerPrefs.Save();
        var form = KeyForm();
        form.AddField("type", ((int) playerImageUrlType).ToString());
        form.AddField("url", playerImageUrl);
        StartCoroutine(LogAnswer(new WWW(ScriptUrl("avatar"), form)));
    }

    IEnumerator CheckFriendsWithServer(bool force)
    {
        // Returns at once when logged out or while a fetch is running, and also, when not forced,
        // if a list is already held. A failed fetch is logged and the old list stays.
        if (!LoggedIn() || wwwCheckFriendsWithServer != null || !force && guildFriends != null) yield break;
        var www = new WWW(ScriptUrl("friends"), KeyForm());
        wwwCheckFriendsWithServer = www;
        yield return www;
        wwwCheckFriendsWithServer = null;
        if (string.IsNullOrEmpty(www.error)) guildFriends = GuildFriend.Parse(www.text);
        else Debug.LogError(www.error);
    }

    /// <summary>
    /// The friend appears in the list at once, marked pending, before the site answers.
    /// </summary>
    IEnumerator AddFriend(string nick)
    {
        nick = nick.Trim();
        if (nick == string.Empty) yield break;

        var friend = guildFriends == null ? null : Array.Find(guildFriends, f => f.nick == nick);
        var added = friend == null;
        if (added)
        {
            friend = new GuildFriend();
            friend.nick = nick;
            guildFriends = guildFriends == null ? new[] { friend } : guildFriends.Concat(new[] { friend }).ToArray();
        }
        friend.memberPending = true;

        var form = KeyForm();
        form.AddField("nick", nick);
        var www = new WWW(ScriptUrl("addfriend"), form);
        yield return www;
        friend.memberPending = false;

        // A forced fetch returns at once while another one is running, so the code first waits for
        // that fetch to finish and then fetches again.
        if (string.IsNullOrEmpty(www.error) && www.text.StartsWith("ok"))
        {
            while (wwwCheckFriendsWithServer != null) yield return null;
            yield return CheckFriendsWithServer(true);
        }
        else
        {
            // Only an entry this call created is removed again. An existing friend stays, no
            // longer pending.
            if (added) guildFriends = Array.FindAll(guildFriends, f => f != friend);
            DoQuickMessage(allipaca.Answer(www));
        }
    }

    /// <summary>
    /// The friend is removed locally first. A failure at the site is only logged, so the list can
    /// differ from the site's until the next forced fetch.
    /// </summary>
    void RemoveFriend(GuildFriend friend)
    {
        if (guildFriends != null) guildFriends = Array.FindAll(guildFriends, f => f != friend);
        var form = KeyForm();
        form.AddField("nick", friend.nick);
        StartCoroutine(LogAnswer(new WWW(ScriptUrl("removefriend"), form)));
    }

    // The three score lists share one busy flag, wwwGuildHighScores.
    IEnumerator FetchHighScores(WWW www, Action<HighScore[]> done)
    {
        wwwGuildHighScores = www;
        yield return www;
        if (string.IsNullOrEmpty(www.error)) done(HighScore.Parse(www.text));
        else Debug.LogError(www.error);
        // Clears the flag only if no newer fetch has taken it, so an older request that finishes
        // late does not mark a running one as done.
        if (wwwGuildHighScores == www) wwwGuildHighScores = null;
    }

    void RefreshGuildHighScores()
    {
        StartCoroutine(FetchHighScores(new WWW(ScriptUrl("highscores")), scores =>
        {
            guildHighScores = scores;
            // Matches the nick exactly, case included.
            highScores = Array.FindAll(scores, hs => hs.user == guildNick);
        }));
    }

    /// <summary>
    /// Returns the coroutine without starting it, so the caller must start it or yield it. The same
    /// holds for RefreshUserHighScores.
    /// </summary>
    IEnumerator RefreshGuildFriendHighScores()
    {
        return FetchHighScores(new WWW(ScriptUrl("friendscores"), KeyForm()), scores => guildFriendHighScores = scores);
    }

    IEnumerator RefreshUserHighScores()
    {
        // hsUser is escaped into the query; a null hsUser makes EscapeDataString throw.
        return FetchHighScores(new WWW(ScriptUrl("highscores") + "?user=" + Uri.EscapeDataString(hsUser)), scores => userHighScores = scores);
    }

    void ShowSiteText(WWW www)
    {
        if (!www.isDone) GUILayout.Label(new GUIContent("Loading...", BusyIcon()));
        else if (!string.IsNullOrEmpty(www.error)) GUILayout.Label(www.error, labelCenterWrapStyle);
        else GUILayout.Label(www.text.Trim(), labelWrapStyle);
    }

    /// <summary>
    /// The request is made on the first draw and dropped on Back, so every visit fetches the list
    /// again.
    /// </summary>
    void ShowWishList()
    {
        if (wwwWishList == null) wwwWishList = new WWW(ScriptUrl("wishlist"));
        ShowSiteText(wwwWishList);

        GUILayout.Space(6);
        if (BackButton())
        {
            wwwWishList = null;
            GoBackInMenu();
        }
    }

    /// <summary>
    /// This request is never dropped, so later visits show the first reply.
    /// </summary>
    void ShowGuildNews()
    {
        if (wwwGuildNews == null) wwwGuildNews = new WWW(ScriptUrl("guildnews"));
        ShowSiteText(wwwGuildNews);
    }

    // Opens the payment page, then waits for the site to confirm the account (or the gift).
    IEnumerator DoPayPal(bool standalone)
    {
        paypalError = null;
        // The gift nick is read once, so editing newFriend during the wait does not change whose
        // gift is checked.
        var gift = newFriend;
        OpenURL("http://www.game-site.example/buy", standalone);
        // Polls every 5 s, up to 120 times or about ten minutes, before setting the failure text.
        for (var tries = 0; tries < 120; ++tries)
        {
            yield return new WaitForSeconds(5);
            var form = new WWWForm();
            form.AddField("device", SystemInfo.deviceUniqueIdentifier);
            form.AddField("friend", gift);
            var www = new WWW(ScriptUrl("paypal"), form);
            yield return www;
            if (!string.IsNullOrEmpty(www.error) || !www.text.StartsWith("ok")) continue;
            // A gift ends with the thank-you text. The buyer's own purchase logs in only if
            // allipaca.Accept takes the reply; otherwise polling continues.
            if (gift != string.Empty)
            {
                paypalError = "Thank you! Your friend will receive login details via email.";
                yield break;
            }
            if (allipaca.Accept(www))
            {
                OnLogin(true);
                yield break;
            }
        }
        paypalError = "PayPal did not confirm a sale. If you did confirm the purchase, you will receive an email with login details.";
    }

    /// <summary>
    /// Disabled while a billing purchase is waiting. The earlier GUI.enabled is restored
    /// afterwards, so later controls are not affected. Mobile buys the full product in the app and
    /// shows Purchasing; other platforms open the buy page.
    /// </summary>
    void BuyButton(string label)
    {
        var enabled = GUI.enabled;
        GUI.enabled = enabled && !InAppBilling.waiting;
        if (input.Button(label))
        {
            if (mobile)
            {
                InAppBilling.Purchase(InAppBilling.fullProduct);
                GoInto(Menu.Purchasing);
            }
            else OpenURL(standaloneBuyUrl, true);
        }
        GUI.enabled = enabled;
    }

    // The seed the next new game is built from (a friend's invite); 0 = a new seed.
    public static int pendingSeed;

    void LoadNetworkSettings()
    {
        serverAddr = PlayerPrefs.GetString("serverAddr", serverAddr);
    }

    /// <summary>
    /// Tells the site the invite is accepted. The friend's mode and seed are then taken for the
    /// next new game and Starting opens. A refusal is shown for 20 s.
    /// </summary>
    IEnumerator UseFriendInvite(GuildFriend friend)
    {
        var form = new WWWForm();
        form.AddField("key", guildKey);
        form.AddField("op", "accept");
        form.AddField("nick", friend.nick);
        form.AddField("seed", friend.invitegameseed.ToString());
        var www = new WWW(ScriptUrl("invite"), form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error) || !www.text.StartsWith("ok"))
        {
            DoQuickMessage("Invite: " + allipaca.Answer(www), 20);
            yield break;
        }

        friend.invitestatus = "accepted";
        gameMode = friend.invitetype;
        pendingSeed = friend.invitegameseed;
        GoInto(Menu.Starting);
    }

    /// <summary>
    /// The site must reply "ok &lt;address&gt; &lt;port&gt;". For example, "ok host 25001" sets
    /// serverAddr to "host" and serverPort to 25001. A shorter reply, a first word other than "ok",
    /// or a port that is not a number sets networkError from the site's answer.
    /// </summary>
    IEnumerator CheckGameSharing()
    {
        checkingGameSharing = true;
        networkError = null;
        var form = new WWWForm();
        form.AddField("key", guildKey);
        form.AddField("seed", Dungeon.currentGame.seed.ToString());
        var www = new WWW(ScriptUrl("gamesharing"), form);
        yield return www;
        checkingGameSharing = false;

        var s = string.IsNullOrEmpty(www.error) ? www.text.Trim().Split(' ') : new string[0];
        int port;
        if (s.Length < 3 || s[0] != "ok" || !int.TryParse(s[2], out port))
        {
            networkError = allipaca.Answer(www);
            yield break;
        }

        serverid = "server: " + s[1] + ":" + s[2];
        serverAddr = s[1];
        serverPort = port;
        // Drops any connection and trade already open before connecting to the new address.
        StopNetwork();
        var hostData = new HostData();
        hostData.ip = new[] {serverAddr};
        hostData.port = serverPort;
        var error = Network.Connect(hostData);
        if (error != NetworkConnectionError.NoError) networkError = "Network: " + error;
    }

    /// <summary>
    /// Each step checks its own state first, so this also runs when nothing is connected or traded.
    /// </summary>
    void StopNetwork()
    {
        if (networkPlayerInfo && interactingWithFriend) networkPlayerInfo.StopTradingWith(interactingWithFriend);
        interactingWithFriend = null;
        tradeOfferItems = new Item[0];
        tradeFriendConfirmed = false;
        PlayerInfo.confirmingTrade = false;
        if (Network.isServer || Network.isClient) Network.Disconnect();
        if (networkPlayerInfo) Destroy(networkPlayerInfo.gameObject);
        networkPlayerInfo = null;
    }

    // Unity's network messages: this player joins the game.
    public virtual void OnServerInitialized()
    {
        MakeNetworkPlayerInfo();
    }

    public virtual void OnConnectedToServer()
    {
        MakeNetworkPlayerInfo();
    }

    void MakeNetworkPlayerInfo()
    {
        networkPlayerInfo = new GameObject("PlayerInfo").AddComponent<PlayerInfo>();
        // Named after the guild nick, or after the default player name when there is no nick.
        networkPlayerInfo.playerName = string.IsNullOrEmpty(guildNick) ? defaultPlayerName : guildNick;
    }

    // Opens the trade with another player.
    public void TradeWith(PlayerInfo friend)
    {
        // Clears the previous offer and both confirmations. The trade screen is pushed only if it
        // is not already showing, so repeat calls do not stack it.
        interactingWithFriend = friend;
        tradeOfferItems = new Item[0];
        tradeFriendConfirmed = false;
        PlayerInfo.confirmingTrade = false;
        mode = UIMode.Menus;
        if (menu != Menu.FriendInteractLive) GoInto(Menu.FriendInteractLive);
    }

    // The trade messages, from PlayerInfo: a changed offer takes back both confirmations.
    public void OnTradeOffer(PlayerInfo from, PlayerInfo to)
    {
        if (from != networkPlayerInfo && to != networkPlayerInfo) return;
        PlayerInfo.confirmingTrade = false;
        tradeFriendConfirmed = false;
        // An offer to this player while no trade is open opens one with the sender.
        if (to == networkPlayerInfo && !interactingWithFriend) TradeWith(from);
    }

    public void OnTradeConfirmed(PlayerInfo from, PlayerInfo to)
    {
        // This player's own confirmation is only recorded. DoTrade runs when the partner's
        // confirmation arrives while this player's confirmation is set.
        if (from == networkPlayerInfo) PlayerInfo.confirmingTrade = true;
        else if (to == networkPlayerInfo && from == interactingWithFriend)
        {
            tradeFriendConfirmed = true;
            if (PlayerInfo.confirmingTrade) DoTrade();
        }
    }

    public void OnTradeStopped(PlayerInfo from, PlayerInfo to)
    {
        // Any stop that involves this player clears the offer and both confirmations. The partner
        // is dropped only when that partner sent the stop.
        if (from != networkPlayerInfo && to != networkPlayerInfo) return;
        tradeOfferItems = new Item[0];
        tradeFriendConfirmed = false;
        PlayerInfo.confirmingTrade = false;
        if (to == networkPlayerInfo && from == interactingWithFriend) interactingWithFriend = null;
    }

    /// <summary>
    /// Each offered item's slot is emptied, then each received item fills the first empty slot or
    /// is appended. Example: slots [sword, shield, null], offer [shield] and receive [bow, ring]
    /// give [sword, bow, ring]. The trade then stops and the menus close.
    /// </summary>
    void DoTrade()
    {
        var creature = Player.creature;
        var slots = new List<Item>(creature.equipmentSlots);
        foreach (var item in tradeOfferItems)
        {
            var i = slots.IndexOf(item);
            if (i >= 0) slots[i] = null;
        }
        foreach (var item in interactingWithFriend.tradeReceiveItems)
        {
            var i = slots.IndexOf(null);
            if (i >= 0) slots[i] = item;
            else slots.Add(item);
        }
        creature.equipmentSlots = slots.ToArray();

        networkPlayerInfo.StopTradingWith(interactingWithFriend);
        interactingWithFriend = null;
        mode = UIMode.None;
    }

    // Offers what the player carries; a click on an offered item takes it back.
    IEnumerator AddTradeItems()
    {
        if (!Player.creature || !interactingWithFriend) yield break;
        var offer = new List<Item>(tradeOfferItems);
        // Keeps the items already offered and appends each non-empty slot not yet offered, so a
        // repeated call sends the same list.
        foreach (var item in Player.creature.equipmentSlots)
            if (item && !offer.Contains(item)) offer.Add(item);
        tradeOfferItems = offer.ToArray();
        networkPlayerInfo.SendOfferItems(interactingWithFriend, tradeOfferItems);
    }

    /// <summary>
    /// Returns the index clicked in this pass, the last one if several were clicked, or -1 when
    /// none was.
    /// </summary>
    int DrawIconList(ScrollArea scroll, SelectionType selection, int count, Func<int, string> text, Func<int, Texture> icon, GUIStyle style)
    {
        var clicked = -1;
        for (var i = 0; i < count; ++i)
            if (input.Button(new GUIContent(text(i), icon(i)), style)) clicked = i;
        return clicked;
    }

    string TradeReceiveText(int i)
    {
        return interactingWithFriend.tradeReceiveItems[i].name;
    }

    Texture TradeReceiveIcon(int i)
    {
        // Icons are looked up in GeneratedIcons by item name.
        return GeneratedIcons.Get(TradeReceiveText(i));
    }

    string TradeOfferText(int i)
    {
        return tradeOfferItems[i].name;
    }

    Texture TradeOfferIcon(int i)
    {
        return GeneratedIcons.Get(TradeOfferText(i));
    }
}
