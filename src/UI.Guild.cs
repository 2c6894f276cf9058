using System;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public partial class UI
{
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
        if (www.text.StartsWith("ok"))
        {
            guildNick = nick;
            PlayerPrefs.SetString("guildNick", guildNick);
            PlayerPrefs.Save();
        }
    }

    string PlayerImageUrl()
    {
        if (playerImageUrlType == ImageUrlType.Custom) return playerImageUrl;
        return "http://www.gravatar.com/avatar/" + (string) new MD5(guildEmail.Trim().ToLowerInvariant()) + "?d="
            + (playerImageUrlType == ImageUrlType.GravatarOrWavatar ? "wavatar" : playerImageUrlType.ToString().ToLowerInvariant() + "&f=y");
    }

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
        if (!LoggedIn() || wwwCheckFriendsWithServer != null || !force && guildFriends != null) yield break;
        var www = new WWW(ScriptUrl("friends"), KeyForm());
        wwwCheckFriendsWithServer = www;
        yield return www;
        wwwCheckFriendsWithServer = null;
        if (string.IsNullOrEmpty(www.error)) guildFriends = GuildFriend.Parse(www.text);
        else Debug.LogError(www.error);
    }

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

        if (string.IsNullOrEmpty(www.error) && www.text.StartsWith("ok"))
        {
            while (wwwCheckFriendsWithServer != null) yield return null;
            yield return CheckFriendsWithServer(true);
        }
        else
        {
            if (added) guildFriends = Array.FindAll(guildFriends, f => f != friend);
            DoQuickMessage(allipaca.Answer(www));
        }
    }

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
        if (wwwGuildHighScores == www) wwwGuildHighScores = null;
    }

    void RefreshGuildHighScores()
    {
        StartCoroutine(FetchHighScores(new WWW(ScriptUrl("highscores")), scores =>
        {
            guildHighScores = scores;
            highScores = Array.FindAll(scores, hs => hs.user == guildNick);
        }));
    }

    IEnumerator RefreshGuildFriendHighScores()
    {
        return FetchHighScores(new WWW(ScriptUrl("friendscores"), KeyForm()), scores => guildFriendHighScores = scores);
    }

    IEnumerator RefreshUserHighScores()
    {
        return FetchHighScores(new WWW(ScriptUrl("highscores") + "?user=" + Uri.EscapeDataString(hsUser)), scores => userHighScores = scores);
    }

    void ShowSiteText(WWW www)
    {
        if (!www.isDone) GUILayout.Label(new GUIContent("Loading...", BusyIcon()));
        else if (!string.IsNullOrEmpty(www.error)) GUILayout.Label(www.error, labelCenterWrapStyle);
        else GUILayout.Label(www.text.Trim(), labelWrapStyle);
    }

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

    void ShowGuildNews()
    {
        if (wwwGuildNews == null) wwwGuildNews = new WWW(ScriptUrl("guildnews"));
        ShowSiteText(wwwGuildNews);
    }

    // Opens the payment page, then waits for the site to confirm the account (or the gift).
    IEnumerator DoPayPal(bool standalone)
    {
        paypalError = null;
        var gift = newFriend;
        OpenURL("http://www.game-site.example/buy", standalone);
        for (var tries = 0; tries < 120; ++tries)
        {
            yield return new WaitForSeconds(5);
            var form = new WWWForm();
            form.AddField("device", SystemInfo.deviceUniqueIdentifier);
            form.AddField("friend", gift);
            var www = new WWW(ScriptUrl("paypal"), form);
            yield return www;
            if (!string.IsNullOrEmpty(www.error) || !www.text.StartsWith("ok")) continue;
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
}
