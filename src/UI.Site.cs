using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public partial class UI
{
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
        versionChecked = true;
        if (!string.IsNullOrEmpty(www.error)) yield break;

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
            if (i < pa.Length) int.TryParse(pa[i], out x);
            if (i < pb.Length) int.TryParse(pb[i], out y);
            if (x != y) return x.CompareTo(y);
        }
        return 0;
    }

    IEnumerator LoadCurrentVersion()
    {
        yield return CheckServerVersion();
        if (serverVersion == ServerVersion.OldSave) serverVersion = ServerVersion.Unknown;
        GoBackTo(Menu.Main);
        if (Dungeon.SavedGames().Length > 1) GoInto(Menu.ChooseGame);
    }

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
        // No real screen here: the screenshot is the last frame's text lines.
        if (screenshot) form.AddField("screenshot", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Join("\n", Engine.screen))));
        form.AddField("quiet", quiet ? "1" : "0");
        pastebin = new WWW(ScriptUrl("pastebin"), form);
        GoInto(Menu.SendGame);
        yield return pastebin;
    }
}
