using UnityEngine;
using System.Collections.Generic;

// One connected player. The trade messages go straight to the other player's object and to the UI (the Network stand-in has no wire).
[System.Serializable]
public class PlayerInfo : MonoBehaviour {
	public static PlayerInfo[] all = new PlayerInfo[0];
	public static bool confirmingTrade;
	public string playerName;
	// What this player offers to the player trading with it.
	public Item[] tradeReceiveItems = new Item[0];

	public virtual void OnEnable() {
		var list = new List<PlayerInfo>(all);
		list.Add(this);
		all = list.ToArray();
	}
	public virtual void OnDisable() {
		var list = new List<PlayerInfo>(all);
		list.Remove(this);
		all = list.ToArray();
	}

	public void SendOfferItems(PlayerInfo to, Item[] items) {
		tradeReceiveItems = items;
		if(UI.instance)
			UI.instance.OnTradeOffer(this, to);
	}
	public void StopTradingWith(PlayerInfo other) {
		tradeReceiveItems = new Item[0];
		if(other)
			other.tradeReceiveItems = new Item[0];
		if(UI.instance)
			UI.instance.OnTradeStopped(this, other);
	}
	public void ConfirmTradeWith(PlayerInfo other) {
		if(UI.instance)
			UI.instance.OnTradeConfirmed(this, other);
	}
}
