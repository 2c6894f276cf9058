using System;
using System.Collections;
using UnityEngine;

public partial class UI
{
    static string quickMessage;
    static float quickMessageEnd;
    bool skinReady;
    int backOpenFrame = -1;
    string fontName;

    public virtual void Awake()
    {
        if (instance && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        quickMessage = null;

        qualityChoice = PlayerPrefs.GetInt("quality", qualityChoice);
        brightness = PlayerPrefs.GetFloat("brightness", brightness);
        uiScale = PlayerPrefs.GetFloat("uiScale", uiScale);
        fontName = PlayerPrefs.GetString("font", string.Empty);
        antiAliasingChoice = PlayerPrefs.GetInt("antiAliasing", antiAliasingChoice ? 1 : 0) != 0;
        vsyncChoice = PlayerPrefs.GetInt("vsync", vsyncChoice ? 1 : 0) != 0;
        ssaoChoice = PlayerPrefs.GetInt("ssao", ssaoChoice ? 1 : 0) != 0;
        showFps = PlayerPrefs.GetInt("showFps", showFps ? 1 : 0) != 0;
        resolutionChoice = PlayerPrefs.GetInt("resolutionChoice", resolutionChoice);
        fullScreenChoice = PlayerPrefs.GetInt("fullScreenChoice", Screen.fullScreen ? 1 : 0) != 0;
        volume = PlayerPrefs.GetFloat("volume", volume);
        volumeMusic = PlayerPrefs.GetFloat("volumeMusic", volumeMusic);
        volumeMusicSpecial = PlayerPrefs.GetFloat("volumeMusicSpecial", volumeMusicSpecial);
        volumeUI = PlayerPrefs.GetFloat("volumeUI", volumeUI);
        defaultPlayerName = PlayerPrefs.GetString("defaultPlayerName", defaultPlayerName);
        defaultDogName = PlayerPrefs.GetString("defaultDogName", defaultDogName);
        defaultCatName = PlayerPrefs.GetString("defaultCatName", defaultCatName);
        gameSpeed = PlayerPrefs.GetFloat("gameSpeed", gameSpeed);
        tutorialsDone = PlayerPrefs.GetString("tutorialsDone", string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

        // Where the screen offers one resolution only (windowed, mobile): the native one and two smaller.
        if (forcedResolutions == null || forcedResolutions.Length == 0)
        {
            var native = Screen.currentResolution;
            forcedResolutions = new Resolution[3];
            for (var r = 0; r < 3; ++r)
            {
                forcedResolutions[r].width = native.width * (r + 2) / 4;
                forcedResolutions[r].height = native.height * (r + 2) / 4;
                forcedResolutions[r].refreshRate = native.refreshRate;
            }
        }

        AudioListener.volume = volume;
        if (qualityChoice >= 0) QualitySettings.SetQualityLevel(qualityChoice);
        QualitySettings.vSyncCount = vsyncChoice ? 1 : 0;
        Application.targetFrameRate = showFps ? 500 : 60;
        Resolution[] res = Screen.resolutions;
        if (res.Length <= 1) res = forcedResolutions;
        if (resolutionChoice >= 0 && resolutionChoice < res.Length)
            if (Screen.fullScreen != fullScreenChoice || !res[resolutionChoice].Equals(Screen.currentResolution))
                Screen.SetResolution(res[resolutionChoice].width, res[resolutionChoice].height, fullScreenChoice, res[resolutionChoice].refreshRate);
        StartCoroutine(UpdateQuality());

        input.LoadFromPrefs();
        LoadGuildSettings();
        LoadNetworkSettings();
    }

    public virtual void Start()
    {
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
        screenWidth = Screen.width / uiScale;
        screenHeight = Screen.height / uiScale;

        if (mode == UIMode.Menus && versionChecked) DoMenus();

        if (quickMessage != null && Time.time < quickMessageEnd)
            GUI.Label(new Rect(0, screenHeight - 80, screenWidth, 80), quickMessage, labelCenterWrapStyle);
    }

    void SetUpSkin()
    {
        skinReady = true;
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

        foreach (Font font in fonts)
            if (font && font.name == fontName)
            {
                skin.font = font;
                labelSmallWrapStyle.font = font;
                skin.GetStyle("CursorInfo").font = font;
                skin.GetStyle("SolidFadeOut").font = font;
            }
    }

    public static void DoMainMenu()
    {
        mode = UIMode.Menus;
        instance.menuStack.Clear();
        instance.menu = Menu.Main;
    }

    public static void DoQuickMessage(string text, float secs = 3)
    {
        if (quickMessage != null && Time.time < quickMessageEnd) text = quickMessage + "\n" + text;
        quickMessage = text;
        quickMessageEnd = Mathf.Max(quickMessageEnd, Time.time + secs);
    }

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

    bool BackButton(string label)
    {
        return input.Button(label) || BackKey();
    }

    bool BackButton(GUIStyle style)
    {
        return input.Button("Back", style) || BackKey();
    }

    bool BackKey()
    {
        if (!GUI.enabled || Time.frameCount == backOpenFrame || !input.back.UpEvent()) return false;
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
        if (qualityChoice >= 0 && QualitySettings.GetQualityLevel() != qualityChoice) QualitySettings.SetQualityLevel(qualityChoice);
        QualitySettings.vSyncCount = vsyncChoice ? 1 : 0;
        QualitySettings.antiAliasing = antiAliasingChoice ? 4 : 0;
        screenWidth = Screen.width / uiScale;
        screenHeight = Screen.height / uiScale;
    }

    void SkipTutorial(string id)
    {
        if (Array.IndexOf(tutorialsDone, id) >= 0) return;
        Array.Resize(ref tutorialsDone, tutorialsDone.Length + 1);
        tutorialsDone[tutorialsDone.Length - 1] = id;
        PlayerPrefs.SetString("tutorialsDone", string.Join(",", tutorialsDone));
    }

    void GiveTutorial(string id, string text)
    {
        if (Array.IndexOf(tutorialsDone, id) >= 0) return;
        DoQuickMessage(text);
        SkipTutorial(id);
    }
}
