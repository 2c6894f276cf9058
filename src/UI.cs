/*
 * Draws the game's whole popup menu system with Unity's immediate-mode GUI. DoMenus picks the
 * popup size and placement from the current menu value, opens the popup and prints a build label
 * where relevant. It then runs one switch branch that lays out that screen's controls and reacts
 * to clicks in the same pass. Navigation goes through GoInto, GoBackInMenu and GoBackTo, with
 * nextMenu holding where to land after a forced save deletion. Many branches poll web requests or
 * coroutine-owned fields on every event and change text or menus once these finish, and most
 * settings reach PlayerPrefs either on change or on Back. After the switch, a class popup may
 * update the preferred class and alignment before EndPopup closes what BeginPopup opened.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions; 
using UnityEngine;

public partial class UI : MonoBehaviour
{
    /// <summary>
    /// Rebuilds the current menu on every GUI event, so each branch both draws its controls and
    /// handles their clicks. Anything that must survive between events lives in fields such as
    /// menu, nextMenu, the scroll views and the pending web requests.
    /// </summary>
    void DoMenus()
    {
        // With no menu nothing is drawn and no popup is opened, so no EndPopup is due either.
        if (menu == Menu.None) return;

        // The preview-level screen has no popup, only a 50×50 close icon in the top-right corner
        // that reloads scene 0. It returns before BeginPopup, so no EndPopup is due.
        if (menu == Menu.ShowPreviewLevel)
        {
            if (GUI.Button(new Rect(screenWidth - 50, 0, 50, 50), crossOutIcon))
                Application.LoadLevel(0);

            return;
        }

        // Default width is 450 pixels; content-heavy menus widen it, e.g. Help becomes 1000 and
        // the Store 520.
        var popupWidth = 450;
        switch (menu)
        {
            case Menu.FriendInteractLive:
                popupWidth = 720;
                break;
            case Menu.Store:
            case Menu.StoreHistory:
                popupWidth = 520;
                break;
            case Menu.Help:
            case Menu.PayToProceed:
                popupWidth = 1000;
                break;
        }
        // Keeps the popup within the screen: on an 800-wide screen Help shrinks from 1000 to 800.
        if (popupWidth > screenWidth) popupWidth = (int)screenWidth;
        var windowRect = new Rect();
        var align = MenuAlign.Center;
        // On the title scene the popup is centred horizontally and starts at mid-height. Its
        // height is 450 or 60% of the screen, whichever is larger, e.g. 600 on a 1000-high screen,
        // and on mobile it is aligned to the bottom. Loading fills the message area instead, and
        // in-game menus start at the top with a height of zero passed to BeginPopup.
        if (Application.loadedLevel == 0 && menu != Menu.Loading)
        {
            windowRect = new Rect(screenWidth / 2 - popupWidth / 2, screenHeight / 2, popupWidth, Mathf.Max(450, screenHeight * 0.6f));
            if (mobile) align = MenuAlign.Bottom;
        }
        else if (menu == Menu.Loading) windowRect = FullscreenMessageArea();
        else windowRect = new Rect(screenWidth / 2 - popupWidth / 2, 0, popupWidth, 0);

        // menuTitle is indexed by the enum's integer value, so it needs an entry for every Menu
        // member. This call pairs with the EndPopup at the end of the method.
        BeginPopup(menuTitle[(int)menu], windowRect, align);

        // The build label shows on the desktop main menu and on the mobile options screen only
        // when serverVersion is at least DevPreview, and always on the News screen. Its text
        // depends on which kind of server answered.
        if ((serverVersion >= ServerVersion.DevPreview && menu == Menu.Main && !mobile)
            || menu == Menu.News
            || (mobile && serverVersion >= ServerVersion.DevPreview && menu == Menu.Options))
        {
            if (serverVersion == ServerVersion.Next)
                GUILayout.Label("Preview Build " + buildVersion.text, labelCenterStyle);
            else if (serverVersion == ServerVersion.Old)
                GUILayout.Label("Old Version", labelCenterStyle);
            else if (serverVersion == ServerVersion.OldSave)
                GUILayout.Label("Old Save File Version", labelCenterStyle);
            else if (serverVersion == ServerVersion.Emergency)
                GUILayout.Label("Emergency Server", labelCenterStyle);
            else GUILayout.Label("Build " + buildVersion.text, labelCenterStyle);
        }

        switch (menu)
        {
            // Two layouts share this case: the title-scene menu (or a scene flagged with
            // testNoLoader) and the in-game pause menu. The Guild Hall/News, Options/Help and Quit
            // rows further down are common to both.
            case Menu.Main:
                {
                    input.AllowHFocus(true);
                    GUIStyle menuButton = menuDualButtonStyle;

                    if (Application.loadedLevel == 0 || Dungeon.testNoLoader)
                    {
                        // Preview or unknown builds outside the editor require a login first.
                        // While allipaca is processing, a status line is shown. Otherwise the
                        // switch to EnterGuildInfo waits for a Repaint event, so the menu never
                        // changes between the Layout and Repaint passes of one frame, which would
                        // make their control lists disagree.
                        if ((serverVersion == ServerVersion.Next || serverVersion == ServerVersion.Unknown)
                            && !Application.isEditor && !LoggedIn())
                        {
                            if (allipaca.IsProcessing())
                                GUILayout.Label(allipaca.IsProcessing() ? "Logging in..." : "You need to login through the Guild Hall to play the preview.", labelCenterWrapStyle);
                            else if (Event.current.type == EventType.Repaint)
                                GoInto(Menu.EnterGuildInfo);
                        }
                        else
                        {
                            // SavedGames is read again on every GUI event. A single save gets a
                            // direct Continue button, and several saves send the player to
                            // ChooseGame.
                            GameInfo[] saves = Dungeon.SavedGames();

                            if (saves.Length == 1)
                            {
                                if (GameButton("Continue ", saves[0])) LoadGame(saves[0]);
                                GUILayout.Space(8);
                            }
                            else if (saves.Length > 1)
                            {
                                if (input.Button("Continue Game...")) GoInto(Menu.ChooseGame);
                                GUILayout.Space(8);
                            }

                            // Old-save servers offer a way back to the current version in place of
                            // a new game.
                            if (serverVersion == ServerVersion.OldSave)
                            {
                                if (input.Button("Return to Latest Version"))
                                    StartCoroutine(LoadCurrentVersion());
                            }
                            else if (input.Button(saves.Length > 0 ? "New Game" : "Play"))
                            {
                                gameMode = GameMode.Single;
                                // Three saves is the cap. When it is reached, DeleteGame runs
                                // first and nextMenu remembers Starting, so the player goes
                                // straight into the new game once a save is deleted.
                                if (saves.Length == 3)
                                {
                                    nextMenu = Menu.Starting;
                                    GoInto(Menu.DeleteGame);
                                }
                                else GoInto(Menu.Starting);
                            }
                            
                            // Game download is offered only to admins or when extendedOptions is
                            // set.
                            if (IsAdmin() || extendedOptions)
                                if (input.Button("Download Game")) StartCoroutine(DownloadGame());
                        }

                        // The friend check starts without being waited on; the Multiplayer screen
                        // shows a loading line until wwwCheckFriendsWithServer clears.
                        if (input.Button("Multiplayer"))
                        {
                            StartCoroutine(CheckFriendsWithServer(false));
                            GoInto(Menu.Multiplayer);
                        }

                        // Streams scene 1 additively while on the title scene, only once it can be
                        // loaded and only outside the loader scene named here. extrasLoaded stops
                        // a second request on later events.
                        if (Application.loadedLevelName != "Loader-Steam" && Application.CanStreamedLevelBeLoaded(1) && Application.loadedLevel == 0 && !extrasLoaded)
                        {
                            extrasLoaded = true;
                            Application.LoadLevelAdditiveAsync(1);
                        }
                    }
                    else
                    {
                        // In-game branch. Resume closes the menus by clearing mode.
                        if (BackButton("Resume Game")) mode = UIMode.None;

                        // Debug-only controls. Load, Restart and Save & Reload all show the
                        // Loading menu before reloading scene 2, and Restart resets the dungeon
                        // before that reload. Pastebin Game goes through FatalError, the same path
                        // a real failure takes.
                        if (Player.InDebugMode())
                        {
                            GUILayout.BeginHorizontal();
                            if (input.Button("Save Game", menuButton))
                            {
                                mode = UIMode.None;
                                Dungeon.instance.Save();
                            }
                            GUILayout.FlexibleSpace();
                            if (input.Button("Load Game", menuButton))
                            {
                                GoInto(Menu.Loading);
                                Application.LoadLevel(2);
                            }
                            GUILayout.EndHorizontal();

                            GUILayout.BeginHorizontal();
                            if (input.Button("Restart Game", menuButton))
                            {
                                GoInto(Menu.Loading);
                                Dungeon.instance.RestartGame();
                                Application.LoadLevel(2);
                            }
                            GUILayout.FlexibleSpace();
                            if (input.Button("Pastebin Game", menuButton))
                                FatalError("Forced Failure");
                            GUILayout.EndHorizontal();
                            if (input.Button("Save & Reload Game"))
                            {
                                GoInto(Menu.Loading);
                                Dungeon.instance.Save();
                                Application.LoadLevel(2);
                            }
                        }

                        // Save & Quit only appears while a player creature exists.
                        if (Player.creature && input.Button("Save & Quit")) SaveAndQuit();

                        GUILayout.Space(8);

                        GUILayout.BeginHorizontal(GUILayout.Width(360));
                        if (input.Button("I found a bug...", menuButton))
                            GoInto(Menu.BugReport);
                        GUILayout.EndHorizontal();

                        // The Networking screen can only be reached in co-op or compete games.
                        if (Dungeon.gameMode != GameMode.Single)
                            if (input.Button("Networking...")) GoInto(Menu.Networking);
                    }

                    // Guild Hall and News are hidden on mobile until the player logs in. They are
                    // also hidden in scene 2 when the screen is 470 pixels high or less.
                    if (!mobile || LoggedIn())
                        if (Application.loadedLevel != 2 || screenHeight > 470)
                        {
                            GUILayout.BeginHorizontal(GUILayout.Width(360));

                            // RefreshGuildHighScores starts the download as the hall opens, ahead
                            // of the scores page.
                            if (input.Button("Guild Hall", menuButton))
                            {
                                RefreshGuildHighScores();
                                GoInto(Menu.GuildHall);
                            }

                            GUI.color = Color.white;

                            GUILayout.FlexibleSpace();

                            // GetNews starts the request that the News branch parses once it is
                            // done.
                            if (input.Button("News", menuButton))
                            {
                                GetNews();
                                GoInto(Menu.News);
                            }

                            GUILayout.EndHorizontal();
                        }

                    
                    GUILayout.BeginHorizontal(GUILayout.Width(360));

                    if (input.Button("Options", menuButton)) GoInto(Menu.Options);

                    GUILayout.FlexibleSpace();

                    if (input.Button("Help", menuButton)) DoHelp("index");

                    GUILayout.EndHorizontal();

                    // A Quit or Give Up button appears in game, or on the title scene of desktop
                    // standalone builds. In game with a creature it reads Give Up and hands over
                    // to Player.DoQuitDialog; otherwise it quits the application.
                    if (Application.loadedLevel != 0 || (!Application.isWebPlayer && !Application.isEditor && !mobile))
                    {
                        if (input.Button((Application.loadedLevel != 0 && Player.creature) ? "Give Up" : "Quit"))
                        {
                            mode = UIMode.None;
                            if (Application.loadedLevel == 0 || !Player.creature) Application.Quit();
                            else Player.DoQuitDialog();
                        }
                    }
                    else if (mobile && Application.loadedLevel == 0 && input.back.UpEvent())
                    {
                        // On the mobile title screen the back key opens QuitConfirm instead. Its
                        // events are cleared first so the same press is not handled again by the
                        // next menu.
                        input.back.ClearEvents();
                        GoInto(Menu.QuitConfirm);
                    }
                }
                break;
            case Menu.Help:
                {
                    // Help pages form a stack: the top page is shown and Back pops it. An empty
                    // stack returns to Main.
                    if (helpStack.Count == 0) GoBackTo(Menu.Main);
                    else
                    {
                        var page = helpStack.Peek();
                        string text = null;
                        // Each page is fetched once over WWW and polled on later events. Until the
                        // fetch finishes, the label shows progress, e.g. progress 0.42 gives
                        // "Loading... 42%".
                        if (helpCache.ContainsKey(page))
                            text = helpCache[page];
                        else if (wwwHelpText != null)
                        {
                            if (wwwHelpText.isDone)
                            {
                                // A failed request shows its error text, which is cached under the
                                // page like a normal result.
                                if (!string.IsNullOrEmpty(wwwHelpText.error)) text = wwwHelpText.error;
                                else
                                {
                                    text = wwwHelpText.text;
                                    // The HTML becomes rich text in four steps. Newlines become
                                    // spaces, and everything before the first h1 is dropped, with
                                    // Singleline letting the dot cross lines. Then the text up to
                                    // and including the last opening h1 tag becomes a size-40
                                    // marker, and the closing tag ends it.
                                    text = new Regex("\n", RegexOptions.CultureInvariant).Replace(text, " ");
                                    text = new Regex(".*<h1", RegexOptions.Singleline | RegexOptions.CultureInvariant).Replace(text, "<h1");
                                    text = new Regex(".*<h1[^>]*>", RegexOptions.CultureInvariant).Replace(text, "<size=40>\n");
                                    text = new Regex("</h1>").Replace(text, "</size>");
                                }
                                // Caching under the page name lets later events and revisits of
                                // this page skip the request.
                                helpCache.Add(page, text);
                            }
                            else text = "Loading... " + Mathf.FloorToInt(wwwHelpText.progress * 100) + "%";
                        }
                        else wwwHelpText = new WWW("http://www.game-site.example/games/MiterenHack/help/" + page + ".html");

                        helpScroll.Begin();
                        GUILayout.Label(text, "Help");
                        helpScroll.End();

                        // Popping the first page leaves the stack empty, so the next event returns
                        // to Main.
                        if (BackButton()) helpStack.Pop();
                    }
                }
                break;
            case Menu.QuitConfirm:
                {
                    if (input.Button("Quit")) Application.Quit();

                    if (BackButton()) GoBackInMenu();
                }
                break;
            case Menu.ChooseGame:
                {
                    GameInfo[] games = Dungeon.SavedGames();

                    // The list height is 55 pixels per save, capped at 190 and scaled by 1.35 on
                    // mobile. Two saves give 110 (148.5 on mobile); four or more give 190.
                    spChooseGame.Begin(GUILayout.Height((mobile ? 1.35f : 1) * Mathf.Min(190, 55 * games.Length)));
                    for (var i = 0; i < games.Length; ++i)
                    {
                        GameInfo details = games[i];
                        // On an old-save server only saves at version 216 are listed.
                        if ((serverVersion == ServerVersion.OldSave) && (details.version != 216))
                            continue;
                        
                        // Saves at another version, and preview saves from a different build, are
                        // tinted pink but stay clickable; the tint is reset after each button.
                        if ((details.version != 216) || (serverVersion == ServerVersion.Next && details.build != buildVersion.text))
                            GUI.color = new Color(1, 0.8f, 0.8f);
                        
                        if (GameButton(string.Empty, details)) LoadGame(details);
                        GUI.color = Color.white;
                    }
                    spChooseGame.End();

                    // Deleting from here comes back to ChooseGame through nextMenu.
                    if (input.Button("Delete Game..."))
                    {
                        nextMenu = Menu.ChooseGame;
                        GoInto(Menu.DeleteGame);
                    }

                    GUILayout.Space(6);

                    if (BackButton()) GoBackInMenu();
                }
                break;
            case Menu.Multiplayer:
                {
                    // When the player is not logged in, a login hint or a purchase offer is shown.
                    // GUI.enabled is then cleared, so New Game below is visible but disabled.
                    if (!LoggedIn())
                    {
                        if (allipaca.IsProcessing())
                            GUILayout.Label(new GUIContent("Logging in...", BusyIcon()));
                        else if (mobile)
                        {
                            GUILayout.Label("You need the full version play multiplayer.", labelCenterWrapStyle);
                            BuyButton("Upgrade to full dungeon");
                        }
                        else
                        {
                            GUILayout.Label("You need to be a Guild Member to play multiplayer.", labelCenterWrapStyle);
                            if (input.Button("3 memberships for $12...")) OpenURL("http://www.game-site.example/buy", false);
                            if (input.Button("Guild Hall")) GoInto(Menu.GuildHall);
                        }
                        GUI.enabled = false;
                    }
                    else if (guildFriends == null || guildFriends.Length == 0 || playerImageUrlType == ImageUrlType.Custom && playerImageUrl == string.Empty)
                    {
                        // Without friends, or with a custom avatar URL still empty, the screen
                        // waits for the friend check or points to the Guild Hall (nickname or
                        // avatar missing) or to Guild Friends. It then disables the controls that
                        // follow.
                        if (wwwCheckFriendsWithServer != null)
                            GUILayout.Label(new GUIContent("Loading...", BusyIcon()));
                        else
                        {
                            GUILayout.Label("You need to set a Nickname," + (playerImageUrlType == ImageUrlType.Custom ? " an Avatar," : string.Empty) + " and add friends in the Guild Hall before you can play multiplayer.", labelCenterWrapStyle);

                            if (string.IsNullOrEmpty(guildNick) || playerImageUrlType == ImageUrlType.Custom && playerImageUrl == string.Empty)
                            {
                                if (input.Button("Guild Hall")) GoInto(Menu.GuildHall);
                            }
                            else if (input.Button("Guild Friends")) GoInto(Menu.GuildFriends);
                            
                            GUILayout.Space(10);
                        }
                        GUI.enabled = false;
                    }

                    // New Game starts in co-op; MultiplayerSetup can switch it to compete.
                    if (input.Button("New Game"))
                    {
                        gameMode = GameMode.CoOp;
                        GoInto(Menu.MultiplayerSetup);
                    }
                    
                    // The friend list is only drawn when logged in with at least one friend; the
                    // player's own entry is skipped by nickname.
                    if (LoggedIn() && guildFriends != null && guildFriends.Length > 0)
                    {
                        spMultiplayer.Begin(GUILayout.Height(220));
                        for (var f = 0; f < guildFriends.Length; ++f)
                        {
                            if (guildFriends[f].nick == guildNick) continue;

                            // A pending membership shows a busy icon and non-members are not
                            // listed. Members get a join button, a button for a shared save, or a
                            // reason label taken from skip.
                            if (guildFriends[f].memberPending)
                                GUILayout.Label(new GUIContent(guildFriends[f].nick, BusyIcon()), "LabelIcon");
                            else if (guildFriends[f].member)
                            {
                                string skip = null;
                                // An invitegameseed of 0 means the friend has no game, giving "no
                                // game started". An "invited" invite at save version 216 gets a
                                // Play button; any other version is reported as different.
                                if (guildFriends[f].invitegameseed != 0)
                                    if (guildFriends[f].invitestatus == "invited")
                                    {
                                        if (guildFriends[f].invitesaveversion == 216)
                                        {
                                            if (input.Button("Play " + gameModeLabel[(int) guildFriends[f].invitetype] + " - " + guildFriends[f].nick))
                                            {
                                                // Joining needs a free save slot. With three saves
                                                // the player goes through DeleteGame and comes back
                                                // here via nextMenu; otherwise UseFriendInvite runs
                                                // as a coroutine.
                                                GameInfo[] saves = Dungeon.SavedGames();

                                                if (saves.Length == 3)
                                                {
                                                    nextMenu = Menu.Multiplayer;
                                                    GoInto(Menu.DeleteGame);
                                                }
                                                else StartCoroutine(UseFriendInvite(guildFriends[f]));
                                            }
                                        }
                                        else skip = "different version";
                                    }
                                    else
                                    {
                                        // Any other invite status means the game is already under
                                        // way. A local save with the same seed becomes a load
                                        // button and sets skip to an empty string; if none
                                        // matches, the label stays "you already finished".
                                        GameInfo[] saves = Dungeon.SavedGames();
                                        skip = "you already finished";
                                        foreach (GameInfo details in saves)
                                            if (details.seed == guildFriends[f].invitegameseed)
                                            {
                                                if (GameButton(string.Empty, details, gameModeLabel[(int) guildFriends[f].invitetype] + " with " + guildFriends[f].nick)) 
                                                    LoadGame(details);
                                                skip = string.Empty;
                                            }
                                    }
                                else skip = "no game started";

                                // Only a non-empty reason is printed, so a friend shown as a
                                // button gets no extra line.
                                if (!string.IsNullOrEmpty(skip))
                                    GUILayout.Label(guildFriends[f].nick + " - " + skip);
                            }
                        }
                        spMultiplayer.End();
                    }
                    
                    GUILayout.Space(6);
                    
                    GUILayout.BeginHorizontal();
                    // Refresh is disabled and shows a busy icon while a friend check is in flight.
                    // The flag passed here is true, unlike the checks started on entering the
                    // menus.
                    if (wwwCheckFriendsWithServer != null) GUI.enabled = false;
                    if (input.Button(wwwCheckFriendsWithServer == null ? new GUIContent("Refresh") : new GUIContent("Refresh", BusyIcon()), "UnspacedButton", GUILayout.Width(100)))
                        StartCoroutine(CheckFriendsWithServer(true));
                    GUI.enabled = true;

                    // Help and Back use a copy of the UnspacedButton style, the same style as
                    // Refresh on this row.
                    GUIStyle styleDual = new GUIStyle("UnspacedButton");

                    if (input.Button("Help", styleDual)) DoHelp("multiplayer");

                    if (BackButton(styleDual)) GoBackInMenu();

                    GUILayout.EndHorizontal();
                }
                break;
            case Menu.MultiplayerSetup:
                {
                    // The two toggles act as a radio pair: co-op shows as on whenever the mode is
                    // not Compete. gameModeLabel and gameModeDescription are indexed by the mode's
                    // integer value.
                    if (input.Toggle(gameMode != GameMode.Compete, gameModeLabel[1])) gameMode = GameMode.CoOp;
                    if (input.Toggle(gameMode == GameMode.Compete, gameModeLabel[2])) gameMode = GameMode.Compete;
                    GUILayout.Label(gameModeDescription[(int) gameMode], labelSmallWrapStyle);

                    GameInfo[] saves = Dungeon.SavedGames();

                    // Start follows the same three-save rule as the main menu and lands on
                    // Starting after a deletion.
                    if (input.Button("Start"))
                        if (saves.Length == 3)
                        {
                            nextMenu = Menu.Starting;
                            GoInto(Menu.DeleteGame);
                        }
                        else GoInto(Menu.Starting);

                    GUILayout.Space(6);

                    // Backing out restores single-player, so a later Play from the main menu does
                    // not start in a multiplayer mode.
                    if (BackButton())
                    {
                        gameMode = GameMode.Single;
                        GoBackInMenu();
                    }
                }
                break;
            case Menu.Networking:
                {
                    // Without a login the controls below are drawn disabled until GUI.enabled is
                    // reset.
                    if (!LoggedIn())
                    {
                        GUILayout.Label("(requires Guild Membership)");
                        GUI.enabled = false;
                    }

                    // Only the part of serverid after its first eight characters is shown; a
                    // twelve-character id shows its last four.
                    if (Dungeon.gameMode != GameMode.Single)
                        if (serverid.Length > 8) GUILayout.Label("Server ID: " + serverid.Substring(8));

                    // When connected, the screen shows the player count and a stop or disconnect
                    // button. Otherwise, in a shared game, it shows the last networkError and a
                    // Connect button. Connect is disabled while a friend check or game-sharing
                    // check runs.
                    if (Network.isServer || Network.isClient)
                    {
                        GUILayout.Label(PlayerInfo.all.Length + " players connected");

                        if (input.Button(Network.isServer ? "Stop Server" : "Disconnect from Server")) StopNetwork();
                    }
                    else if (Dungeon.gameMode != GameMode.Single)
                    {
                        if (!string.IsNullOrEmpty(networkError)) GUILayout.Label(networkError, labelWrapStyle);
                        if (wwwCheckFriendsWithServer != null || checkingGameSharing) GUI.enabled = false;
                        if (input.Button("Connect")) StartCoroutine(CheckGameSharing());
                        GUI.enabled = LoggedIn();
                    }

                    // Advanced and Resume are always enabled, with or without a login.
                    GUI.enabled = true;

                    if (input.Button("Advanced"))
                    {
                        mode = UIMode.Menus;
                        GoInto(Menu.AdvancedNetworkSetup);
                    }

                    GUILayout.Space(6);
                    if (input.Button("Resume Game")) mode = UIMode.None;
                }
                break;
            case Menu.AdvancedNetworkSetup:
                {
                    GUILayout.Label("Advanced setup allows players to connect directly to each other. This is useful if the Master Server is not available, or if you are operating in a private network. You will need to ensure that your router is configured to allow the connection, but you knew that or you would not be here.", labelWrapStyle);

                    GUILayout.BeginHorizontal();
                    GUILayout.Label("Port:", GUILayout.Width(100));
                    // int.TryParse writes 0 to serverPort when the text is not a number. Clearing
                    // the field therefore sets the port to 0 until digits are typed again.
                    int.TryParse(input.TextField(serverPort.ToString()), out serverPort);

                    var error = NetworkConnectionError.NoError;
                    if (input.Button("Host"))
                    {
                        // Any existing connection is stopped first. The server allows 32
                        // connections without NAT. Success closes the menus, and failure shows the
                        // error as a quick message.
                        StopNetwork();
                        var useNat = false;
                        error = Network.InitializeServer(32, serverPort, useNat);
                        if (error == NetworkConnectionError.NoError) mode = UIMode.None;
                        else DoQuickMessage("Network: " + error, 20);
                    }
                    GUILayout.EndHorizontal();

                    GUILayout.BeginHorizontal();
                    GUILayout.Label("Server IPv4:", GUILayout.Width(100));
                    serverAddr = input.TextField(serverAddr);
                    if (input.Button("Join"))
                    {
                        // The address is saved in PlayerPrefs before connecting. The HostData
                        // carries only the typed IPv4 address and the port, with NAT off and every
                        // other string empty.
                        PlayerPrefs.SetString("serverAddr", serverAddr);
                        StopNetwork();
                        var hostData = new HostData();
                        hostData.useNat = false;
                        hostData.ip = new[] {serverAddr};
                        hostData.port = serverPort;
                        hostData.gameType = string.Empty;
                        hostData.gameName = string.Empty;
                        hostData.guid = string.Empty;
                        hostData.comment = string.Empty;
                        error = Network.Connect(hostData);
                        if (error == NetworkConnectionError.NoError) mode = UIMode.None;
                        else DoQuickMessage("Network: " + error, 20);
                    }
                    GUILayout.EndHorizontal();

                    GUILayout.Space(6);
                    if (BackButton()) GoBackInMenu();
                }
                break;
            case Menu.GuildHall:
                {
                    // Logged-out players get purchase and login options; buying clears any stored
                    // guildKey first.
                    if (!LoggedIn())
                    {
                        GUILayout.Label("This is the Demo", labelBigCenterStyle);
                        if (input.Button("Buy Full Game"))
                        {
                            PlayerPrefs.SetString("guildKey", string.Empty);
                            OpenURL(standaloneBuyUrl, true);
                        }
                        if (input.Button("Login...")) GoInto(Menu.EnterGuildInfo);
                        if (input.Button("Join the Guild...")) GoInto(Menu.JoinGuild);
                        if (input.Button("Enter Game Key...")) GoInto(Menu.CDKey);
                    }
                    
                    if (LoggedIn())
                    {
                        GUI.color = Color.white;
                        GUILayout.BeginHorizontal();
                        GUILayout.Label("Nickname:", GUILayout.Width(120));
                        // Spaces are stripped from the typed nickname. Each change that passes
                        // ValidNick starts TryChangeGuildNick at once, so typing can send one
                        // request per valid change.
                        var nick = input.TextField(guildNickTry, 16, GUILayout.Width(100));

                        nick = nick.Replace(" ", string.Empty);
                        if (nick != guildNickTry)
                        {
                            guildNickTry = nick;
                            if (ValidNick(guildNickTry)) StartCoroutine(TryChangeGuildNick(guildNickTry));
                        }
                        // The order of these checks sets the label. An in-flight or waiting
                        // request shows busy, or "Error" if it failed. Next come empty, already
                        // registered, and valid but not registered ("Not Available"). Last come
                        // the length and character failures, e.g. "ab" gives "Too short".
                        if (wwwTryChangeGuildNick != null || wwwTryChangeGuildNickWait)
                            if (!wwwTryChangeGuildNickWait && !string.IsNullOrEmpty(wwwTryChangeGuildNick.error))
                                GUILayout.Label("Error", GUILayout.Width(100));
                            else GUILayout.Label(BusyIcon(), GUILayout.Width(100));
                        else if (guildNickTry == string.Empty) GUILayout.Label("Pick a name!", GUILayout.Width(100));
                        else if (guildNickTry == guildNick) GUILayout.Label("Registered", GUILayout.Width(100));
                        else if (ValidNick(guildNickTry)) GUILayout.Label("Not Available", GUILayout.Width(100));
                        else if (guildNickTry.Length <= 2) GUILayout.Label("Too short", GUILayout.Width(100));
                        else if (guildNickTry.Length > 16) GUILayout.Label("Too long", GUILayout.Width(100));
                        else GUILayout.Label("Bad Characters", GUILayout.Width(100));

                        GUILayout.EndHorizontal();
                    }

                    // The avatar row is drawn disabled while logged out.
                    GUI.enabled = LoggedIn();
                    GUILayout.BeginHorizontal();

                    GUILayout.Label("Avatar URL:", GUILayout.Width(120));
                    if (LoggedIn())
                    {
                        GUILayoutOption lw = GUILayout.Width(185);
                        // Only Custom avatars take a typed URL; each edit fetches the image again
                        // and marks it changed. Generated avatar types show their name in a
                        // disabled field, and GUI.enabled stays false until it is reset below.
                        switch (playerImageUrlType)
                        {
                            case ImageUrlType.Custom:
                                {
                                    var url = input.TextField(playerImageUrl, 512, lw);
                                    if (url != playerImageUrl)
                                    {
                                        playerImageUrl = url;
                                        StartCoroutine(GetPlayerImage());
                                        playerImageChanged = true;
                                    }
                                }
                                break;
                            case ImageUrlType.GravatarOrWavatar:
                                GUI.enabled = false;
                                input.TextField("Gravatar", lw);
                                break;
                            case ImageUrlType.Identicon:
                                GUI.enabled = false;
                                input.TextField("Identicon", lw);
                                break;
                            case ImageUrlType.MonsterID:
                                GUI.enabled = false;
                                input.TextField("MonsterID", lw);
                                break;
                            case ImageUrlType.Wavatar:
                                GUI.enabled = false;
                                input.TextField("Wavatar", lw);
                                break;
                            case ImageUrlType.Retro:
                                GUI.enabled = false;
                                input.TextField("Retro", lw);
                                break;
                        }
                        // Shows a busy icon while the image request exists, and the current image
                        // otherwise.
                        GUILayout.Label(wwwPlayerImage == null ? playerImage : BusyIcon(), "AvatarInDialog");
                    }
                    else GUILayout.Label("(for multiplayer)");

                    GUILayout.EndHorizontal();

                    GUI.enabled = true;
                    
                    // The friends frame is tinted with popupColor when logged in and half
                    // transparent otherwise. The tint is then reset so the buttons inside are
                    // drawn in white.
                    if (LoggedIn())
                        GUI.color = popupColor;
                    else GUI.color = new Color(1, 1, 1, 0.5f);
                    
                    GUILayout.BeginVertical(statsFrameStyle);

                    GUI.color = Color.white;
                    
                    GUILayout.Space(4);

                    GUI.enabled = LoggedIn();

                    // The friend check starts as the friends list opens, without forcing.
                    if (input.Button("Guild Friends"))
                    {
                        StartCoroutine(CheckFriendsWithServer(false));
                        GoInto(Menu.GuildFriends);
                    }
                    if (input.Button("Wish Council")) GoInto(Menu.GuildWishCouncil);
                    if (input.Button("Guild News")) GoInto(Menu.GuildNews);
                    
                    GUI.enabled = true;

                    GUILayout.EndVertical();

                    if (input.Button("Your High Scores")) GoInto(Menu.HighScores);
                    if (input.Button("Guild High Scores")) GoInto(Menu.GuildHighScores);

                    GUILayout.Space(6);

                    // Avatar settings are saved only on leaving the hall, and only if the URL was
                    // edited.
                    if (BackButton()) 
                    {
                        GoBackInMenu();
                        if (playerImageChanged)
                        {
                            playerImageChanged = false;
                            SavePlayerImageSettings();
                        }
                    }
                }
                break;
            case Menu.HighScores:
                {
                    if (highScores == null || highScores.Length == 0) GUILayout.Label("No games played.");
                    else
                    {
                        hsScroll.Begin();

                        var mStyle = new GUIStyle("HighScore");
                        var eStyle = new GUIStyle(mStyle);
                        // TextAnchor values run left, centre, right within each row, so adding 2
                        // moves e.g. UpperLeft to UpperRight.
                        eStyle.alignment += 2; //align to right
                        eStyle.fontSize -= 2;

                        foreach (HighScore hs in highScores)
                        {
                            GUILayout.BeginHorizontal();
                            GUILayout.Label(hs.score.ToString(), mStyle, GUILayout.Width(35));
                            GUILayout.Label(hs.character + ", level " + hs.level + " " + hs.race, mStyle, GUILayout.Width(250));
                            // Depth is shown in feet as (depth + 9) × 100 / 30, e.g. depth 21
                            // gives 100'.
                            GUILayout.Label(Mathf.RoundToInt((hs.depth + 9) * 100 / 30) + "'", mStyle, GUILayout.Width(35));
                            GUILayout.EndHorizontal();
                            GUILayout.Label(hs.end, eStyle, GUILayout.Width(320));
                            GUILayout.Space(5);
                        }
                        hsScroll.End();
                    }
                    GUILayout.Space(6);
                    if (BackButton()) GoBackInMenu();
                }
                break;
            case Menu.GuildFriends:
                {
                    // The gift purchase is not offered on mobile. Adding a friend starts from an
                    // empty name.
                    if (!mobile && input.Button("Buy Guild Membership Gift...")) GoInto(Menu.JoinGuildFriend);
                    if (input.Button("Add Existing Member as a Friend..."))
                    {
                        newFriend = string.Empty;
                        GoInto(Menu.AddFriend);
                    }

                    if (guildFriends != null && guildFriends.Length > 0)
                    {
                        gfScroll.Begin();
                        foreach (GuildFriend friend in guildFriends)
                        {
                            // The player's own entry is disabled. The icons show, in order: busy
                            // while membership is pending, non-member, member with a joinable
                            // invite at version 216, or plain member.
                            if (friend.nick == guildNick) GUI.enabled = false;
                            GUILayout.BeginHorizontal();
                            if (friend.memberPending)
                                GUILayout.Label(BusyIcon(), "LabelIcon", GUILayout.Height(memberIcon.height));
                            else if (!friend.member)
                                GUILayout.Label(nonMemberIcon, "LabelIcon");
                            else if (friend.invitegameseed != 0 && friend.invitestatus == "invited" && friend.invitesaveversion == 216)
                                GUILayout.Label(memberWithGameIcon, "LabelIcon");
                            else GUILayout.Label(memberIcon, "LabelIcon");
                            // Clicking a name stores that friend in editFriend for the EditFriend
                            // screen.
                            if (input.Button(friend.nick, "Label"))
                            {
                                editFriend = friend;
                                GoInto(Menu.EditFriend);
                            }
                            GUI.color = Color.white;
                            GUILayout.EndHorizontal();
                            GUI.enabled = true;
                        }
                        gfScroll.End();
                    }
                    else
                    {
                        // With no friends, the High Scores button below is disabled.
                        GUILayout.Label("No friends added.", labelCenterStyle);
                        GUI.enabled = false;
                    }

                    if (input.Button("High Scores"))
                    {
                        // Friend scores are downloaded only on the first visit; after that the
                        // Refresh button on that screen reloads them.
                        if (guildFriendHighScores == null) StartCoroutine(RefreshGuildFriendHighScores());
                        GoInto(Menu.GuildFriendHighScores);
                    }

                    GUI.enabled = true;
                    GUILayout.Space(6);
                    if (BackButton()) GoBackInMenu();
                }
                break;
            case Menu.FriendInteractLive:
                {
                    // Closes the menus as soon as there is no trade partner.
                    if (!interactingWithFriend)
                    {
                        mode = UIMode.None;
                        return;
                    }

                    // Both lists are locked while a trade awaits confirmation.
                    GUI.enabled = !PlayerInfo.confirmingTrade;
                    GUILayout.BeginHorizontal();

                    GUILayout.BeginVertical();
                    GUILayout.Label(interactingWithFriend.playerName + " offers...");
                    spTradeLeft.Begin();
                    var iconStyle = new GUIStyle("TradeItem");
                    // The received list is enabled only for ScrollWheel events, so it scrolls but
                    // its items cannot be clicked. Its returned selection is overwritten by the
                    // next call.
                    GUI.enabled = Event.current.type == EventType.ScrollWheel;
                    var item = DrawIconList(spTradeLeft, SelectionType.Single, interactingWithFriend.tradeReceiveItems.Length, TradeReceiveText, TradeReceiveIcon, iconStyle);
                    spTradeLeft.End();
                    GUILayout.EndVertical();

                    GUI.enabled = !PlayerInfo.confirmingTrade;
                    GUILayout.BeginVertical();
                    GUILayout.Label("You offer...");
                    spTradeRight.Begin();
                    // Clicking one of your own offered items removes it and sends the whole new
                    // offer to the partner.
                    item = DrawIconList(spTradeRight, SelectionType.Single, tradeOfferItems.Length, TradeOfferText, TradeOfferIcon, iconStyle);
                    if (item >= 0)
                    {
                        tradeOfferItems = UtilCS.ArrayRemoveItemAt(tradeOfferItems, item);
                        networkPlayerInfo.SendOfferItems(interactingWithFriend, tradeOfferItems);
                    }

                    spTradeRight.End();

                    if (input.Button("Trade items...")) StartCoroutine(AddTradeItems());
                    GUILayout.EndVertical();

                    GUILayout.EndHorizontal();
                    GUILayout.Space(6);

                    GUILayout.BeginHorizontal();

                    GUI.enabled = true;
                    // Cancel is always enabled. It stops the trade on the network side, clears the
                    // partner and closes the menus.
                    if (input.Button("Cancel"))
                    {
                        networkPlayerInfo.StopTradingWith(interactingWithFriend);
                        interactingWithFriend = null;
                        mode = UIMode.None;
                    }

                    GUI.enabled = !PlayerInfo.confirmingTrade;
                    // Trade! needs at least one item on either side and no pending confirmation.
                    // It completes the trade here only when the partner has already confirmed;
                    // otherwise only this side's confirmation is sent.
                    if (!interactingWithFriend || (interactingWithFriend.tradeReceiveItems.Length == 0 && tradeOfferItems.Length == 0))
                        GUI.enabled = false;
                    if (input.Button("Trade!"))
                    {
                        networkPlayerInfo.ConfirmTradeWith(interactingWithFriend);
                        if (tradeFriendConfirmed) DoTrade();
                    }
                    GUI.enabled = true;

                    GUILayout.EndHorizontal();
                }
                break;
            case Menu.EditFriend:
                {
                    GUILayout.Label(editFriend.nick, labelBigCenterStyle);
                    // Non-members can be rechecked, which adds the friend again by nickname
                    // through AddFriend.
                    if (editFriend.memberPending)
                        GUILayout.Label(BusyIcon(), labelCenterStyle);
                    else if (!editFriend.member)
                    {
                        GUILayout.BeginHorizontal();
                        GUILayout.Label("Not yet a Guild Member", labelCenterStyle);
                        GUILayout.Space(10);
                        if (input.Button("Recheck", "UnspacedButton")) StartCoroutine(AddFriend(editFriend.nick));
                        GUILayout.EndHorizontal();
                    }

                    GUILayout.Space(6);

                    GUILayout.BeginHorizontal();

                    if (BackButton(menuDualButtonStyle)) GoBackInMenu();

                    GUILayout.FlexibleSpace();

                    // Delete removes the friend and returns to the list at once.
                    if (input.Button("Delete", menuDualButtonStyle))
                    {
                        RemoveFriend(editFriend);
                        GoBackInMenu();
                    }
                    GUILayout.EndHorizontal();
                }
                break;
            case Menu.AddFriend:
                {
                    GUILayout.BeginHorizontal();
                    GUILayout.Label("Nickname:", GUILayout.ExpandWidth(false));
                    newFriend = input.TextField(newFriend, 50);
                    GUILayout.EndHorizontal();

                    GUILayout.Space(6);

                    GUILayout.BeginHorizontal();

                    if (BackButton(menuDualButtonStyle)) GoBackInMenu();

                    GUILayout.FlexibleSpace();

                    if (input.Button("Add", menuDualButtonStyle))
                    {
                        // The friend request keeps running after the screen closes, so its outcome
                        // shows up in the Guild Friends list.
                        StartCoroutine(AddFriend(newFriend));
                        GoBackInMenu();
                    }

                    GUILayout.EndHorizontal();
                }
                break;
            case Menu.GuildHighScores:
            case Menu.GuildFriendHighScores:
            case Menu.UserHighScores:
                {
                    // One branch serves three score lists. guildHighScores is the default, and the
                    // other two menus swap in their own arrays.
                    HighScore[] scores = guildHighScores;
                    if (menu == Menu.GuildFriendHighScores) scores = guildFriendHighScores;
                    else if (menu == Menu.UserHighScores) scores = userHighScores;

                    hsScroll.Begin();

                    var mStyle = new GUIStyle("HighScore");
                    var eStyle = new GUIStyle(mStyle);
                    eStyle.alignment += 2; //align to right
                    eStyle.fontSize -= 2;
                    if (scores != null)
                        foreach (HighScore hs in scores)
                        {
                            GUILayout.BeginVertical();
                            GUILayout.BeginHorizontal();
                            GUILayout.Label(hs.score.ToString(), mStyle, GUILayout.Width(35));
                            GUILayout.Label(hs.character + ", level " + hs.level + " " + hs.race, mStyle, GUILayout.Width(250));
                            GUILayout.Label(Mathf.RoundToInt((hs.depth + 9) * 100 / 30) + "'", mStyle, GUILayout.Width(35));
                            GUILayout.EndHorizontal();
                            GUILayout.Label(hs.end, eStyle, GUILayout.Width(320));
                            GUILayout.EndVertical();
                            // An invisible OverButton over the entry's rectangle makes the whole
                            // entry clickable. It opens that user's scores, except on the user
                            // list itself.
                            if ((menu != Menu.UserHighScores) && GUI.Button(GUILayoutUtility.GetLastRect(), string.Empty, "OverButton"))
                            {
                                hsUser = hs.user;
                                StartCoroutine(RefreshUserHighScores());
                                GoInto(Menu.UserHighScores);
                            }
                            GUILayout.Space(5);
                        }
                    hsScroll.End();

                    // While wwwGuildHighScores exists, Refresh is disabled, showing busy during
                    // the download and "Wait" once done. Otherwise Refresh reloads whichever list
                    // is showing.
                    if (wwwGuildHighScores != null)
                    {
                        GUI.enabled = false;
                        input.Button(!wwwGuildHighScores.isDone ? new GUIContent("Refresh", BusyIcon()) : new GUIContent("Wait"));
                        GUI.enabled = true;
                    }
                    else if (input.Button("Refresh"))
                        if (menu == Menu.GuildHighScores) RefreshGuildHighScores();
                        else if (menu == Menu.UserHighScores) StartCoroutine(RefreshUserHighScores());
                        else StartCoroutine(RefreshGuildFriendHighScores());

                    GUILayout.Space(6);
                    if (BackButton()) GoBackInMenu();
                }
                break;
            case Menu.BugReport:
                {
                    // The floor fix needs a living creature. It lifts the creature to 0.01 above
                    // its current room's floor and closes the menus.
                    if (Player.creature && Player.creature.IsAlive())
                    {
                        GUILayout.Label("There is a weird bug in the engine that I haven't managed to track down...", labelWrapStyle);

                        if (input.Button("I fell into the floor!"))
                        {
                            var pos = Player.creature.transform.position;
                            pos.y = Player.creature.CurrentRoom().FloorY() + 0.01f;
                            Player.creature.transform.position = pos;
                            mode = UIMode.None;
                        }
                    }

                    GUILayout.Space(8);
                    GUILayout.Label(
                        "An email window will open for you to describe the circumstances of the bug as best you can. Miteren will look into the bug as soon as he hears from you!",
                        labelWrapStyle);
                    // Both buttons send the current save; the first flag is true only for the
                    // screenshot option.
                    if (input.Button("Send game file...")) StartCoroutine(SendBugReport(Dungeon.instance.CurrentGameSaveData(), false, false));
                    if (input.Button("Send screenshot and game file...")) StartCoroutine(SendBugReport(Dungeon.instance.CurrentGameSaveData(), true, false));
                    GUILayout.Space(6);
                    if (BackButton()) GoBackInMenu();
                }
                break;
            case Menu.DeleteGame:
                {
                    // Three is the same save cap that the main, multiplayer and setup screens
                    // check.
                    GUILayout.Label("You can only have a maximum of " + 3 + " saved games.", labelCenterWrapStyle);

                    GameInfo[] games = Dungeon.SavedGames();

                    spChooseGame.Begin(GUILayout.Height((mobile ? 1.35f : 1) * Mathf.Min(190, 55 * games.Length)));
                    for (var i = 0; i < games.Length; ++i)
                    {
                        GameInfo details = games[i];
                        // After a deletion the menu steps back and then enters nextMenu, unless
                        // the step back already landed there; from ChooseGame the player returns
                        // to the updated list.
                        if (GameButton("Delete ", details))
                        {
                            Dungeon.DeleteSavedGame(details.id);
                            GoBackInMenu();
                            if (menu != nextMenu) GoInto(nextMenu);
                        }
                    }
                    spChooseGame.End();

                    GUILayout.Space(6);
                    if (BackButton("Cancel")) GoBackInMenu();
                }
                break;
            case Menu.News:
                {
                    newsScroll.Begin();
                    // ParseNews runs whenever the news request is done without error. It fills
                    // newsWeb and the parallel newsWebButton and newsWebUrl arrays drawn next.
                    if (news != null && string.IsNullOrEmpty(news.error) && news.isDone) ParseNews();
                    if (!string.IsNullOrEmpty(newsWeb))
                    {
                        GUILayout.Label(newsWeb, labelWrapStyle);
                        if (newsWebButton != null)
                            for (var n = 0; n < newsWebButton.Length; ++n)
                                if (input.Button(newsWebButton[n])) OpenURL(newsWebUrl[n], true);
                    }

                    // The version news and older news always follow the downloaded text, with
                    // surrounding blank space trimmed.
                    GUILayout.Label((versionNews.text + "\n\n" + oldNews.text).Trim(), labelWrapStyle);
                    newsScroll.End();

                    GUILayout.Space(6);
                    if (BackButton()) GoBackInMenu();
                }
                break;
            case Menu.GuildWishCouncil:
                {
                    ShowWishList();
                }
                break;
            case Menu.GuildNews:
                {
                    ShowGuildNews();

                    GUILayout.Space(6);
                    if (BackButton()) GoBackInMenu();
                }
                break;
            case Menu.Options:
                {
                    GUILayout.BeginHorizontal();
                    if (input.Button("Game", menuDualButtonStyle)) GoInto(Menu.OptionsGame);
                    GUILayout.FlexibleSpace();
                    if (input.Button("Controls", menuDualButtonStyle)) GoInto(Menu.OptionsControls);
                    GUILayout.EndHorizontal();

                    GUILayout.Space(8);

                    GUILayout.BeginHorizontal();
                    if (input.Button("Graphics", menuDualButtonStyle)) GoInto(Menu.OptionsVideo);
                    GUILayout.FlexibleSpace();
                    if (input.Button("Sound", menuDualButtonStyle)) GoInto(Menu.OptionsAudio);
                    GUILayout.EndHorizontal();

                    // On mobile, logged-in players get a rating button. Others get Buy and Restore
                    // buttons once billing availability is known, with Restore disabled while a
                    // billing call is waiting.
                    if (mobile)
                    {
                        if (LoggedIn())
                        {
                            if (input.Button(new GUIContent("Rate, Review, Update.", googlePlayRateButton), "GooglePlayButton"))
                                OpenURL("https://play.google.com/store/apps/details?id=YOUR_APP_ID", true);
                        }
                        else if (InAppBilling.availability != BillingAvailability.Unknown)
                        {
                            BuyButton("Buy Full Dungeon");

                            GUI.enabled = !InAppBilling.waiting;
                            if (input.Button("Restore Purchase"))
                            {
                                InAppBilling.RestoreTransactions();
                                GoInto(Menu.Purchasing);
                            }
                            GUI.enabled = true;
                        }
                    }

                    GUILayout.Space(6);

                    // Leaving Options marks the "hello2" tutorial as done and writes PlayerPrefs
                    // to disk.
                    if (BackButton())
                    {
                        SkipTutorial("hello2");
                        PlayerPrefs.Save();
                        GoBackInMenu();
                    }
                }
                break;
            case Menu.OptionsControls:
                {
                    input.DoGUI();

                    GUILayout.Space(6);

                    GUILayout.BeginHorizontal();

                    if (input.Button("Defaults", menuDualButtonStyle) || input.FocusSelected()) input.ResetToDefaults();

                    GUILayout.FlexibleSpace();

                    // Leaving ends any binding still being edited and saves the controls to
                    // PlayerPrefs.
                    if (BackButton(menuDualButtonStyle) || input.FocusSelected())
                    {
                        input.ClearEditing();
                        input.SaveToPrefs();
                        GoBackInMenu();
                    }
                    GUILayout.EndHorizontal();
                }
                break;
            case Menu.OptionsVideo:
                {
                    const int labelGap = 10;

                    if (!mobile)
                    {
                        GUILayout.BeginHorizontal();
                        GUILayout.Label("Quality:", labelRightStyle, GUILayout.Width(100));
                        GUILayout.Space(labelGap);
                        // A qualityChoice below zero means it is not yet set, so it starts from
                        // the current quality level.
                        if (qualityChoice < 0) qualityChoice = QualitySettings.GetQualityLevel();
                        qualityChoice = Mathf.RoundToInt(input.HorizontalSlider(qualityChoice, 0, QualitySettings.names.Length - 1, 1, GUILayout.Width(120)));
                        GUILayout.Label(QualitySettings.names[qualityChoice], GUILayout.Width(100));
                        // A new quality level applies at once and is saved. vSyncCount is set
                        // again afterwards because each quality level carries its own vSync
                        // setting, which would replace the player's choice.
                        if (QualitySettings.GetQualityLevel() != qualityChoice)
                        {
                            QualitySettings.SetQualityLevel(qualityChoice);
                            PlayerPrefs.SetInt("quality", qualityChoice);

                            QualitySettings.vSyncCount = vsyncChoice ? 1 : 0;

                            StartCoroutine(UpdateQuality());
                        }

                        GUILayout.EndHorizontal();
                    }

                    GUILayout.BeginHorizontal();
                    GUILayout.Label("Brightness:", labelRightStyle, GUILayout.Width(100));
                    GUILayout.Space(labelGap);
                    // The slider snaps to 0.05 steps by rounding 20 × value. The label counts
                    // steps from 1.0: 1.25 gives "+5", 0.9 gives "-2", and exactly 1.0 uses the
                    // format's zero section, "Standard".
                    float newBrightness = Mathf.Round(20 * input.HorizontalSlider(brightness, 0.5f, 1.55f, 0.05f, GUILayout.Width(120))) / 20;
                    if (newBrightness != brightness)
                    {
                        brightness = newBrightness;
                        PlayerPrefs.SetFloat("brightness", brightness);
                    }
                    GUILayout.Label((brightness * 20 - 20).ToString("+0;-0;Standard"));
                    GUILayout.EndHorizontal();

                    GUILayout.BeginHorizontal();
                    GUILayout.Label("UI Size:", labelRightStyle, GUILayout.Width(100));
                    GUILayout.Space(labelGap);
                    // UI scale moves in 0.125 steps between 0.5 and 2, and reaching either bound
                    // disables its button. For example, 1.0 lowered twice gives 0.75; each change
                    // is saved and UpdateQuality runs.
                    GUI.enabled = uiScale > 0.5f;
                    bool uiScaleChanged = false;
                    if (input.Button(minusIcon))
                    {
                        uiScale -= 0.125f;
                        uiScaleChanged = true;
                    }
                    GUI.enabled = uiScale < 2;
                    if (input.Button(plusIcon))
                    {
                        uiScale += 0.125f;
                        uiScaleChanged = true;
                    }
                    if (uiScaleChanged)
                    {
                        PlayerPrefs.SetFloat("uiScale", uiScale);
                        StartCoroutine(UpdateQuality());
                    }
                    GUI.enabled = true;
                    GUILayout.Label("x" + uiScale, GUILayout.Width(130));
                    GUILayout.EndHorizontal();

                    GUILayout.BeginHorizontal();
                    GUILayout.Label("Font:", labelRightStyle, GUILayout.Width(100));
                    GUILayout.Space(labelGap);
                    var style = new GUIStyle("FontButton");

                    // Each font is a sample toggle drawn in that font. Picking one sets it on the
                    // skin and on the styles that carry their own font, and saves the font name.
                    for (var f = 0; f < fonts.Length; ++f)
                    {
                        Font font = fonts[f];
                        var current = font == GUI.skin.font;
                        style.font = font;
                        if (input.Toggle(current, "Abc", style) && !current)
                        {
                            GUI.skin.font = font;
                            labelSmallWrapStyle.font = font;
                            skin.GetStyle("CursorInfo").font = font;
                            skin.GetStyle("SolidFadeOut").font = font;
                            PlayerPrefs.SetString("font", font.name);
                        }
                    }
                    // With fewer than four fonts the row has spare width, so flexible space pads
                    // it.
                    if (fonts.Length < 4) GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();
                    GUILayout.Space(6);

                    var toggleX = new DualButtonFolder();
                    GUILayout.BeginHorizontal();

                    // Each toggle saves a 0/1 pref on change. MSAA and SSAO start UpdateQuality,
                    // while VSync is applied directly.
                    var cAntiAliasingChoice = input.Toggle(antiAliasingChoice, "MSAA", menuDualButtonStyle);
                    if (cAntiAliasingChoice != antiAliasingChoice)
                    {
                        antiAliasingChoice = cAntiAliasingChoice;
                        PlayerPrefs.SetInt("antiAliasing", cAntiAliasingChoice ? 1 : 0);
                        StartCoroutine(UpdateQuality());
                    }
                    toggleX.Next();

                    var cVSyncChoice = input.Toggle(vsyncChoice, "VSync", menuDualButtonStyle);
                    if (cVSyncChoice != vsyncChoice)
                    {
                        vsyncChoice = cVSyncChoice;
                        PlayerPrefs.SetInt("vsync", cVSyncChoice ? 1 : 0);
                        QualitySettings.vSyncCount = cVSyncChoice ? 1 : 0;
                    }
                    toggleX.Next();

                    if (!mobile)
                    {
                        var cSSAOChoice = input.Toggle(ssaoChoice, "SSAO", menuDualButtonStyle);
                        if (cSSAOChoice != ssaoChoice)
                        {
                            ssaoChoice = cSSAOChoice;
                            PlayerPrefs.SetInt("ssao", cSSAOChoice ? 1 : 0);
                            StartCoroutine(UpdateQuality());
                        }
                        toggleX.Next();
                    }

                    // Show FPS also raises the frame rate target from 60 to 500.
                    var cShowFps = input.Toggle(showFps, "Show FPS", menuDualButtonStyle);
                    if (cShowFps != showFps)
                    {
                        showFps = cShowFps;
                        Application.targetFrameRate = showFps ? 500 : 60;
                        PlayerPrefs.SetInt("showFps", cShowFps ? 1 : 0);
                    }
                    if (!mobile)
                    {
                        toggleX.Next();
                        // Full screen is only recorded here; it takes effect together with the
                        // resolution on leaving.
                        fullScreenChoice = input.Toggle(fullScreenChoice, "Full Screen", menuDualButtonStyle);
                    }

                    GUILayout.EndHorizontal();

                    // When the platform reports one resolution or none, forcedResolutions is
                    // offered instead. The row only appears with at least two choices, and in the
                    // web player it is enabled only while full screen is chosen.
                    Resolution[] res = Screen.resolutions;
                    if (res.Length <= 1) res = forcedResolutions;
                    if (res.Length > 1)
                    {
                        GUI.enabled = !Application.isWebPlayer || fullScreenChoice;
                        GUILayout.BeginHorizontal();
                        GUILayout.Label("Resolution:", labelRightStyle, GUILayout.Width(100));
                        GUILayout.Space(labelGap);
                        // An out-of-range choice is rebuilt. An exact match of the current
                        // resolution wins, otherwise the first entry with the same width and
                        // height, otherwise index 0.
                        if (resolutionChoice < 0 || resolutionChoice >= res.Length)
                        {
                            resolutionChoice = -1;
                            for (var r = 0; r < res.Length; ++r)
                            {
                                if (!res[r].Equals(Screen.currentResolution))
                                    if (resolutionChoice >= 0) continue;
                                    else if (res[r].height != Screen.currentResolution.height) continue;
                                    else if (res[r].width != Screen.currentResolution.width) continue;
                                resolutionChoice = r;
                            }

                            if (resolutionChoice < 0) resolutionChoice = 0;
                        }
                        resolutionChoice = Mathf.RoundToInt(GUILayout.HorizontalSlider(resolutionChoice, 0, res.Length - 1, GUILayout.Width(100)));
                        // "(native)" marks entries whose width equals
                        // DisplayMetricsAndroid.WidthPixels.
                        GUILayout.Label(Util.ResolutionLabel(res[resolutionChoice]) + (res[resolutionChoice].width == DisplayMetricsAndroid.WidthPixels ? " (native)" : string.Empty), GUILayout.Width(120));
                        GUILayout.EndHorizontal();
                        GUI.enabled = true;
                    }

                    GUILayout.Space(6);

                    // On leaving, both choices are saved. The resolution is set only if full
                    // screen or the resolution differs from the current one, and UpdateQuality
                    // follows.
                    if (BackButton())
                    {
                        PlayerPrefs.SetInt("resolutionChoice", resolutionChoice);
                        PlayerPrefs.SetInt("fullScreenChoice", fullScreenChoice ? 1 : 0);

                        if (res.Length > resolutionChoice && resolutionChoice >= 0)
                            if (Screen.fullScreen != fullScreenChoice || !res[resolutionChoice].Equals(Screen.currentResolution))
                            {
                                Screen.SetResolution(res[resolutionChoice].width, res[resolutionChoice].height, fullScreenChoice, res[resolutionChoice].refreshRate);
                                StartCoroutine(UpdateQuality());
                            }

                        GoBackInMenu();
                    }
                }
                break;
            case Menu.OptionsAudio:
                {
                    // Four sliders from 0 to 1 in 0.05 steps; changed records whether any of them
                    // moved during this event.
                    GUILayout.BeginHorizontal();
                    GUILayout.Label("Volume", labelRightStyle);
                    GUILayout.Space(20);
                    var oldVolume = volume;
                    volume = input.HorizontalSlider(volume, 0, 1, 0.05f, GUILayout.Width(170));
                    var changed = oldVolume != volume;
                    GUILayout.Space(40);
                    GUILayout.EndHorizontal();

                    GUILayout.BeginHorizontal();
                    GUILayout.Label("Main Music", labelRightStyle);
                    GUILayout.Space(20);
                    oldVolume = volumeMusic;
                    volumeMusic = input.HorizontalSlider(volumeMusic, 0, 1, 0.05f, GUILayout.Width(170));
                    changed |= oldVolume != volumeMusic;
                    GUILayout.Space(40);
                    GUILayout.EndHorizontal();

                    GUILayout.BeginHorizontal();
                    GUILayout.Label("Shop Music", labelRightStyle);
                    GUILayout.Space(20);
                    oldVolume = volumeMusicSpecial;
                    volumeMusicSpecial = input.HorizontalSlider(volumeMusicSpecial, 0, 1, 0.05f, GUILayout.Width(170));
                    changed |= oldVolume != volumeMusicSpecial;
                    GUILayout.Space(40);
                    GUILayout.EndHorizontal();

                    GUILayout.BeginHorizontal();
                    GUILayout.Label("UI", labelRightStyle);
                    GUILayout.Space(20);
                    oldVolume = volumeUI;
                    volumeUI = input.HorizontalSlider(volumeUI, 0, 1, 0.05f, GUILayout.Width(170));
                    changed |= oldVolume != volumeUI;
                    GUILayout.Space(40);
                    GUILayout.EndHorizontal();

                    // Only the master volume goes to AudioListener. All four values are saved, and
                    // the change is announced through OnVolumeChange.
                    if (changed)
                    {
                        AudioListener.volume = volume;
                        PlayerPrefs.SetFloat("volume", volume);
                        PlayerPrefs.SetFloat("volumeMusic", volumeMusic);
                        PlayerPrefs.SetFloat("volumeMusicSpecial", volumeMusicSpecial);
                        PlayerPrefs.SetFloat("volumeUI", volumeUI);
                        Util.BroadcastMessageAll("OnVolumeChange");
                    }

                    GUILayout.Space(6);
                    if (BackButton()) GoBackInMenu();
                }
                break;
            case Menu.OptionsGame:
                {
                    GUILayout.BeginHorizontal();
                    GUILayout.Label("Default name:");
                    // The default player name is saved on every change, while the pet names are
                    // saved only on Back.
                    var name = input.TextField(defaultPlayerName, maxNameLength, GUILayout.Width(190));
                    if (name != defaultPlayerName)
                    {
                        defaultPlayerName = name;
                        PlayerPrefs.SetString("defaultPlayerName", defaultPlayerName);
                    }
                    GUILayout.EndHorizontal();

                    GUILayout.BeginHorizontal();
                    GUILayout.Label("Cat name:");
                    defaultCatName = input.TextField(defaultCatName, maxNameLength, GUILayout.Width(190));
                    GUILayout.EndHorizontal();

                    GUILayout.BeginHorizontal();
                    GUILayout.Label("Dog name:");
                    defaultDogName = input.TextField(defaultDogName, maxNameLength, GUILayout.Width(190));
                    GUILayout.EndHorizontal();

                    GUILayout.BeginHorizontal();
                    GUILayout.Label("Post high scores:");
                    // Each click moves the threshold through -1 (Never), 0 (Always), 5000, 20000,
                    // 50000 and back to -1. A value between steps jumps to the next one, e.g.
                    // 12000 becomes 20000.
                    if (input.Button(cycleIcon, toolButtonStyle))
                        if (postScoreThreshold < 0) postScoreThreshold = 0;
                        else if (postScoreThreshold < 5000) postScoreThreshold = 5000;
                        else if (postScoreThreshold < 20000) postScoreThreshold = 20000;
                        else if (postScoreThreshold < 50000) postScoreThreshold = 50000;
                        else postScoreThreshold = -1;
                    if (postScoreThreshold < 0) GUILayout.Label("Never", GUILayout.Width(150));
                    else if (postScoreThreshold == 0) GUILayout.Label("Always", GUILayout.Width(150));
                    else GUILayout.Label(postScoreThreshold + " and above", GUILayout.Width(150));
                    GUILayout.EndHorizontal();

                    GUILayout.BeginHorizontal();
                    GUILayout.Label("Speed:");
                    // Speed snaps to quarter steps by rounding 4 × value. The slider's lower end
                    // is 0.75, or 0.1 in debug mode.
                    gameSpeed = Mathf.RoundToInt(4 * input.HorizontalSlider(gameSpeed, !Player.InDebugMode() ? 0.75f : 0.1f, 2, 0.25f, GUILayout.Width(140))) / 4f;
                    GUILayout.Label("x" + gameSpeed, GUILayout.Width(50));
                    GUILayout.EndHorizontal();

                    // Reset is enabled only when some tutorial is done. It clears the done list
                    // and queues the two intro tutorials again.
                    GUI.enabled = tutorialsDone.Length > 0;
                    if (input.Button("Reset Tutorial"))
                    {
                        tutorialsDone = new string[0];
                        PlayerPrefs.SetString("tutorialsDone", string.Empty);
                        GiveTutorial("hello", "I'm free! I am in your debt. I will grant one wish!");
                        GiveTutorial("hello2", "Oops, sorry, I lost my wishbone.");
                    }
                    GUI.enabled = true;

                    if (input.Button("Delete Saved Game..."))
                    {
                        // Deleting a save comes back here through nextMenu.
                        nextMenu = menu;
                        GoInto(Menu.DeleteGame);
                    }

                    GUILayout.Space(6);

                    if (BackButton())
                    {
                        PlayerPrefs.SetFloat("gameSpeed", gameSpeed);
                        PlayerPrefs.SetString("defaultDogName", defaultDogName);
                        PlayerPrefs.SetString("defaultCatName", defaultCatName);
                        GoBackInMenu();
                        // Leaving saves speed and pet names and marks the "hello" tutorial as
                        // done.
                        SkipTutorial("hello");
                    }
                }
                break;
            case Menu.Store:
                {
                    // Products are read by index until GetClassProductInfo returns null. Every
                    // control is disabled while a billing call is waiting.
                    GUI.enabled = !InAppBilling.waiting;
                    for (var i = 0;; ++i)
                    {
                        ClassProductInfo product = InAppBilling.GetClassProductInfo(i);

                        if (product == null) break;

                        GUILayout.BeginHorizontal();
                        // Unowned products use the ClassChoiceSelected style.
                        GUILayout.Label(product.icons[0], !product.owned ? "ClassChoiceSelected" : "ClassChoice");
                        GUILayout.Label(product.icons[1], !product.owned ? "ClassChoiceSelected" : "ClassChoice");
                        GUILayout.Label(product.label, GUILayout.Width(250));
                        // The description is drawn over the title's rectangle, pushed down two
                        // lines so it sits beneath the title.
                        GUI.Label(GUILayoutUtility.GetLastRect(), "\n\n" + product.description, "LabelSecondLine");
                        // A busy product shows a busy icon and an owned one a tick; any other gets
                        // a price button that starts the purchase.
                        if (product.busy) GUILayout.Label(BusyIcon(), "button", GUILayout.Width(60));
                        else if (product.owned) GUILayout.Label(tickIcon, GUILayout.Width(60));
                        else if (input.Button(product.price, "ClassBuyButton", GUILayout.Width(60))) InAppBilling.Purchase(product.id);
                        GUILayout.EndHorizontal();
                    }

                    GUILayout.BeginHorizontal();
                    GUI.enabled = !InAppBilling.waiting;
                    // Recover restores earlier purchases and shows the Purchasing screen while the
                    // result is awaited.
                    if (input.Button("Recover...", menuDualButtonStyle))
                    {
                        InAppBilling.RestoreTransactions();
                        GoInto(Menu.Purchasing);
                    }
                    GUI.enabled = true;

                    GUILayout.FlexibleSpace();

                    if (BackButton(menuDualButtonStyle)) GoBackInMenu();

                    GUILayout.EndHorizontal();
                }
                break;
            case Menu.EnterGuildInfo:
            case Menu.EnterGuildInfoFromMiterenCreature:
                {
                    GUILayout.Label("If you have bought the Desura version, you can 'Connect' on Desura to get an account in the web version.", labelCenterWrapStyle);
                    if (Application.loadedLevel == 0 && !Application.isWebPlayer && !Application.isEditor)
                        GUILayout.Label("Enter the Guild Login details provided to you with this preview.", labelCenterWrapStyle);
                    else GUILayout.Label("Enter the Guild Login details that you received in email when you purchased membership.", labelCenterWrapStyle);

                    GUILayout.Space(8);

                    // The fields are disabled while allipaca is processing. The email is trimmed
                    // and saved on each change; the password stays only in memory.
                    GUI.enabled = !allipaca.IsProcessing();
                    GUILayout.BeginHorizontal();
                    GUILayout.Label("Guild Email:");
                    var email = input.TextField(guildEmail, 255, GUILayout.Width(190)).Trim();
                    if (email != guildEmail)
                    {
                        guildEmail = email;
                        PlayerPrefs.SetString("guildEmail", guildEmail);
                    }
                    GUILayout.EndHorizontal();

                    GUILayout.BeginHorizontal();
                    GUILayout.Label("Guild Password:");
                    guildPassword = input.PasswordField(guildPassword, 255, GUILayout.Width(190));
                    GUILayout.EndHorizontal();

                    if (!string.IsNullOrEmpty(allipaca.lastResult)) GUILayout.Label(allipaca.lastResult, labelCenterWrapStyle);

                    GUILayout.Space(6);

                    GUILayout.BeginHorizontal();
                    // The screen also closes once allipaca reports registration, and either way
                    // the typed password is cleared.
                    if (BackButton() || allipaca.IsRegistered())
                    {
                        guildPassword = string.Empty;
                        GoBackInMenu();
                    }

                    // GUI.enabled narrows step by step. Reset Password needs an "@" after the
                    // first character, and Login also needs a password.
                    GUI.enabled = GUI.enabled && guildEmail.IndexOf("@") > 0;
                    if (input.Button("Reset Password")) StartCoroutine(allipaca.ResetLoginDetails(guildEmail));
                    GUI.enabled = GUI.enabled && guildPassword != string.Empty;
                    if (input.Button("Login"))
                    {
                        // Only an MD5 of the email, a fixed string and the trimmed password goes
                        // to PlayerPrefs; an all-space password stores an empty value. The typed
                        // password is cleared after StartLogin.
                        guildPassword = guildPassword.Trim();

                        if (!string.IsNullOrEmpty(guildPassword))
                        {
                            var hashPass = new MD5(guildEmail + "PASSWORD_SALT" + guildPassword);
                            PlayerPrefs.SetString("guildPassword", (string) hashPass);
                        }
                        else PlayerPrefs.SetString("guildPassword", string.Empty);

                        StartLogin();
                        guildPassword = string.Empty;
                    }
                    GUI.enabled = true;

                    GUILayout.EndHorizontal();

                    // A Quit button is offered only on the standalone title scene.
                    if (Application.loadedLevel == 0 && !Application.isWebPlayer && !Application.isEditor
                        && input.Button("Quit Game"))
                        Application.Quit();
                }
                break;
            case Menu.JoinGuild:
            case Menu.JoinGuildFriend:
            case Menu.JoinGuildFromMiterenCreature:
                {
                    // Three variants share this screen. Only the gift variant keeps newFriend; the
                    // others clear it, and WaitingForPaypal reads it afterwards.
                    if (menu == Menu.JoinGuild) 
                    {
                        newFriend = string.Empty;                        
                        GUILayout.Label("Joining the Guild will give you access to extra statistics, and allow you to explore the whole of the Dungeons of MiterenHack.", labelCenterWrapStyle);
                    }
                    else if (menu == Menu.JoinGuildFriend)
                    {
                        GUILayout.BeginHorizontal();
                        GUILayout.Label("Email of friend:", GUILayout.ExpandWidth(false));
                        newFriend = input.TextField(newFriend, 100, GUILayout.ExpandWidth(true));
                        GUILayout.EndHorizontal();
                        GUI.enabled = newFriend.Length > 5 && newFriend.IndexOf('@') > 0 && newFriend.IndexOf('.') >= 0;
                    }
                    else
                    {
                        newFriend = string.Empty;                        
                        GUILayout.Label("Once you have joined the Guild, Miteren will forever let you go deep into the Dungeons.", labelCenterWrapStyle);
                    }

                    GUILayout.Label("Membership is only $5", labelBigCenterStyle);
                    GUILayout.BeginHorizontal();
                    GUILayout.FlexibleSpace();

                    // In scene 2, DoPayPal gets true and the button text describes a popup window.
                    var standalonePayPal = Application.loadedLevel == 2;
                    var payButtonLabel = !standalonePayPal ? "You will receive login details via email" : 
                        "opens in popup to preserve your game\ncheck your browser doesn't block it";
                    if (input.Button(new GUIContent(payButtonLabel, payPal), "PayPalButton"))
                    {
                        // The coroutine is started by name so that Cancel on WaitingForPaypal can
                        // stop it with StopCoroutine("DoPayPal").
                        StartCoroutine("DoPayPal", standalonePayPal);
                        GoInto(Menu.WaitingForPaypal);
                    }
                    GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();

                    if (input.Button("Bulk special: 3 accounts for $12...")) OpenURL("http://www.game-site.example/buy", true);

                    if (standalonePayPal) GUILayout.Label("You will also receive a password in email.", labelCenterWrapStyle);

                    // Re-enables the controls after the gift email check.
                    GUI.enabled = true;

                    GUILayout.Space(6);
                    if (BackButton()) GoBackInMenu();
                }
                break;
            case Menu.PayToProceed:
                {
                    GUILayout.Label(new GUIContent("\"Hi, I'm Miteren.\nI hope you've enjoyed getting this far! Well done by the way. Please upgrade to the full dungeon to keep exploring (with this and every character).", miterenIcon), labelWrapStyle);
                    // The creature count shown is monsterTypes.Length minus 10.
                    GUILayout.Label("There are 3000ft of dungeon to explore plus 2 side branches, " + (Dungeon.instance.monsterTypes.Length - 10) + " different creatures, " +
                                    Dungeon.instance.itemTypes.Length + " different items of loot, and I'm adding more all the time!\"", labelWrapStyle);
                    GUILayout.Space(5);

                    BuyButton("Upgrade to full dungeon");

                    // Once the player is logged in, this screen steps back by itself.
                    if (LoggedIn()) GoBackInMenu();

                    if (input.Button("Back")) GoBackInMenu();
                }
                break;
            case Menu.Purchasing:
                {
                    // Leaves as soon as the full product is owned. While billing is waiting it
                    // shows "Waiting...", otherwise the last billing error.
                    if (InAppBilling.Owned(InAppBilling.fullProduct)) GoBackInMenu();

                    GUILayout.Label(!InAppBilling.waiting ? "Error " + InAppBilling.lastError : "Waiting...");

                    if (BackButton()) GoBackTo(Menu.Main);
                }
                break;
            case Menu.WaitingForPaypal:
                {
                    // The welcome only shows when the player is registered and no gift email is
                    // set. A gift purchase keeps newFriend set, so this screen waits until an
                    // error appears or the player cancels.
                    if (allipaca.IsRegistered() && string.IsNullOrEmpty(newFriend))
                    {
                        GUILayout.Label("Welcome to the MiterenHackers Guild!", labelCenterStyle);
                        GUILayout.Space(6);
                        if (BackButton()) GoBackInMenu();
                    }
                    else if (!string.IsNullOrEmpty(paypalError))
                    {
                        GUILayout.Label(paypalError, labelCenterWrapStyle);
                        GUILayout.Space(6);
                        if (BackButton()) GoBackInMenu();
                    }
                    else
                    {
                        GUILayout.Label("Waiting for PayPal...", labelCenterStyle);
                        if (Application.loadedLevel == 2)
                            GUILayout.Label("(in other window)", labelCenterStyle);
                        GUILayout.Space(6);
                        if (input.Button("Cancel"))
                        {
                            // Cancel stops the coroutine by name and sets paypalError, so the next
                            // event shows the error branch with its Back button.
                            StopCoroutine("DoPayPal");
                            paypalError =
                                "PayPal did not notify of a sale. If you did confirm the purchase, you may need to wait a while. You will eventually receive an email with login details. Sorry about this!";
                        }
                    }
                }
                break;
            case Menu.CDKey:
                {
                    GUILayout.Label("Enter your game key to enable the full dungeon:", labelCenterWrapStyle);
                    // The key field takes up to 29 characters. The key is valid at 25 characters
                    // or more when CDK.Chck accepts it.
                    guildKey = input.TextField(guildKey, 29, "CDkey");
                    var valid = guildKey.Length >= 25 && CDK.Chck(guildKey);

                    GUILayout.BeginHorizontal();

                    // In scene 2, Back just closes the menus. Elsewhere, Play Demo is enabled only
                    // while the key is invalid, and it discards the key.
                    if (Application.loadedLevel == 2)
                    {
                        if (input.Button("Back", "UnspacedButton")) mode = UIMode.None;
                    }
                    else
                    {
                        GUI.enabled = !valid;
                        if (input.Button("Play Demo", "UnspacedButton"))
                        {
                            guildKey = string.Empty;
                            GoBackTo(Menu.Main);
                        }
                        GUI.enabled = true;
                    }

                    if (input.Button("Help", "UnspacedButton")) DoHelp("gamekey");

                    GUI.enabled = valid;
                    // A valid key is saved and written to disk at once, before returning to Main.
                    if (input.Button("OK", "UnspacedButton"))
                    {
                        PlayerPrefs.SetString("guildKey", guildKey);
                        PlayerPrefs.Save();
                        GoBackTo(Menu.Main);
                    }

                    GUILayout.EndHorizontal();
                }
                break;
            case Menu.Error:
                {
                    GUILayout.Label(error, labelCenterWrapStyle);
                    // On Next servers a note about save files breaking between builds is added.
                    if (serverVersion == ServerVersion.Next) 
                        GUILayout.Label("Note that with the Preview version, save files usually break across builds.", labelCenterWrapStyle);
                    if (input.Button("Send failed save file..."))
                    {
                        // Steps out of the error first, then sends the last save data that was
                        // attempted.
                        GoBackInMenu();
                        StartCoroutine(SendBugReport(Dungeon.LastGameSaveData(), false, false));
                    }
                    GUILayout.Space(6);
                    // Back may land on Loading, which a second step skips. If that closes the
                    // menus, Main is opened instead.
                    if (BackButton())
                    {
                        GoBackInMenu();
                        if (menu == Menu.Loading) GoBackInMenu();
                        if (mode != UIMode.Menus) GoBackTo(Menu.Main);
                    }
                }
                break;
            case Menu.SendGame:
                {
                    // pastebin is polled on every event. A reply starting with "Bad" is shown, and
                    // any other reply closes the screen.
                    if (pastebin != null && pastebin.isDone)
                    {
                        if (!pastebin.text.StartsWith("Bad")) GoBackInMenu();
                        else
                            GUILayout.Label(pastebin.text);

                        GUILayout.Space(6);
                        if (BackButton()) GoBackInMenu();
                    }
                    else
                    {
                        GUILayout.Label("Sending...");
                        GUILayout.Space(6);
                        if (input.Button("Cancel"))
                        {
                            // Cancel disposes the request and clears the field, so a later send
                            // starts over.
                            if (pastebin != null) pastebin.Dispose();
                            pastebin = null;
                            GoBackInMenu();
                        }
                    }
                }
                break;
            case Menu.VersionError:
                {
                    // A version above 216 means the save is newer than this code expects; older
                    // saves can only be deleted here. Both exits clear loadPending.
                    if (loadPending.version > 216)
                        GUILayout.Label("Somehow you are running an older version\nthan required for this game.", labelCenterStyle);
                    else
                    {
                        GUILayout.Label("That game file is old.\nYou will need to use an old version\nof MiterenHack to play it.", labelCenterStyle);

                        if (input.Button("Delete " + loadPending.name))
                        {
                            Dungeon.DeleteSavedGame(loadPending.id);
                            loadPending = null;
                            GoBackInMenu();
                        }
                    }

                    GUILayout.Space(6);
                    if (BackButton())
                    {
                        loadPending = null;
                        GoBackInMenu();
                    }
                }
                break;
            case Menu.Starting:
            case Menu.Loading:
                {
                    // Starting copies the chosen gameMode to Dungeon and clears testNoLoader.
                    if (menu == Menu.Starting)
                    {
                        Dungeon.gameMode = gameMode;
                        Dungeon.testNoLoader = false;
                    }

                    // Keeps the screen from sleeping while the game loads.
                    Screen.sleepTimeout = SleepTimeout.NeverSleep;
                    GUILayout.Space(20);
                    GUILayout.BeginHorizontal();
                    GUILayout.FlexibleSpace();

                    // A pending save at another version only shows "Loading..." and never starts a
                    // load.
                    if (loadPending != null && loadPending.version != 216) GUILayout.Label("Loading...");
                    else if (Application.CanStreamedLevelBeLoaded(2))
                    {
                        GUILayout.Label("Loading...");

                        // The load starts on a Repaint event. mode becomes Generation for a new
                        // game or Loading for a saved one. loadingGame is set only for a save load
                        // that is not a reload.
                        if (Event.current.type == EventType.Repaint)
                        {
                            mode = menu == Menu.Starting ? UIMode.Generation : UIMode.Loading;
                            Dungeon.loadingGame = !Dungeon.reloadingGame && menu == Menu.Loading;

                            // Mobile loads scene 2 through LoadLevelNextFrame. Desktop plays the
                            // loading animations and loads asynchronously, at low priority for
                            // both the background loader and the operation.
                            if (mobile)
                                StartCoroutine(LoadLevelNextFrame(2));
                            else
                            {
                                for (int i = 0, ni = loadingAnimations.Length; i < ni; ++i) loadingAnimations[i].Play();
                                Application.backgroundLoadingPriority = ThreadPriority.Low;
                                AsyncOperation async = Application.LoadLevelAsync(2);
                                async.priority = (int) ThreadPriority.Low;
                            }
                        }
                    }
                    else
                    {
                        // While scene 2 is still streaming, the screen shows progress and the
                        // version news, e.g. progress 0.375 gives "Loading... 37%".
                        newsScroll.Begin();
                        GUILayout.Label("Loading... " + Mathf.FloorToInt(Application.GetStreamProgressForLevel(2) * 100) + "%\n\n" + versionNews.text.Trim(), labelWrapStyle);
                        newsScroll.End();
                    }

                    GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();
                    GUILayout.Space(20);
                }
                break;
            case Menu.Credits:
                break;
        }

        // classPopup's Select result is one-based, with 0 meaning no class, so index -1 clears
        // preferredClass. A change resets the alignment popup and picks the new class's first
        // alignment.
        if (classPopup != null)
        {
            var oldClassIndex = preferredClassIndex;
            preferredClassIndex = classPopup.Select() - 1;
            if (oldClassIndex != preferredClassIndex)
            {
                preferredClass = preferredClassIndex < 0 ? null : CharacterClass.all[preferredClassIndex];
                alignmentPopup = null;
                preferredAlignmentIndex = 0;
                preferredAlignment = preferredClass == null ? null : preferredClass.alignments[preferredAlignmentIndex];
            }
        }

        // Closes the popup that BeginPopup opened.
        EndPopup();
    }
}
