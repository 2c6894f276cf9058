using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class UI
{
    // The seed the next new game is built from (a friend's invite); 0 = a new seed.
    public static int pendingSeed;

    void LoadNetworkSettings()
    {
        serverAddr = PlayerPrefs.GetString("serverAddr", serverAddr);
    }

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
            DoQuickMessage("Invite: " + AnswerError(www), 20);
            yield break;
        }

        friend.invitestatus = "accepted";
        gameMode = friend.invitetype;
        pendingSeed = friend.invitegameseed;
        GoInto(Menu.Starting);
    }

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
            networkError = AnswerError(www);
            yield break;
        }

        serverid = "server: " + s[1] + ":" + s[2];
        serverAddr = s[1];
        serverPort = port;
        StopNetwork();
        var hostData = new HostData();
        hostData.useNat = false;
        hostData.ip = new[] {serverAddr};
        hostData.port = serverPort;
        hostData.gameType = string.Empty;
        hostData.gameName = string.Empty;
        hostData.guid = string.Empty;
        hostData.comment = string.Empty;
        var error = Network.Connect(hostData);
        if (error != NetworkConnectionError.NoError) networkError = "Network: " + error;
    }

    // The site's refusal text, else the transfer error.
    static string AnswerError(WWW www)
    {
        return string.IsNullOrEmpty(www.text) ? www.error : www.text.Trim();
    }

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
        networkPlayerInfo.playerName = string.IsNullOrEmpty(guildNick) ? defaultPlayerName : guildNick;
    }

    // Opens the trade with another player.
    public void TradeWith(PlayerInfo friend)
    {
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
        if (to == networkPlayerInfo && !interactingWithFriend) TradeWith(from);
    }

    public void OnTradeConfirmed(PlayerInfo from, PlayerInfo to)
    {
        if (from == networkPlayerInfo) PlayerInfo.confirmingTrade = true;
        else if (to == networkPlayerInfo && from == interactingWithFriend)
        {
            tradeFriendConfirmed = true;
            if (PlayerInfo.confirmingTrade) DoTrade();
        }
    }

    public void OnTradeStopped(PlayerInfo from, PlayerInfo to)
    {
        if (from != networkPlayerInfo && to != networkPlayerInfo) return;
        tradeOfferItems = new Item[0];
        tradeFriendConfirmed = false;
        PlayerInfo.confirmingTrade = false;
        if (to == networkPlayerInfo && from == interactingWithFriend) interactingWithFriend = null;
    }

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
        foreach (var item in Player.creature.equipmentSlots)
            if (item && !offer.Contains(item)) offer.Add(item);
        tradeOfferItems = offer.ToArray();
        networkPlayerInfo.SendOfferItems(interactingWithFriend, tradeOfferItems);
    }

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
        return null;
    }

    string TradeOfferText(int i)
    {
        return tradeOfferItems[i].name;
    }

    Texture TradeOfferIcon(int i)
    {
        return null;
    }
}
