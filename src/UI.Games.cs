using System.Collections;
using System.IO;
using UnityEngine;

public partial class UI : MonoBehaviour
{
    bool GameButton(string prefix, GameInfo info)
    {
        return GameButton(prefix, info, null);
    }

    bool GameButton(string prefix, GameInfo info, string label)
    {
        return input.Button(prefix + info.name + (string.IsNullOrEmpty(label) ? string.Empty : " - " + label));
    }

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
        if (source.Length == 0 && pastebin != null && pastebin.isDone && pastebin.text.StartsWith("OK "))
            source = pastebin.text.Substring(3).Trim();
        if (source.Length == 0)
        {
            DoQuickMessage("No game to download: set downloadGame to a game's id or URL.");
            yield break;
        }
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
}
