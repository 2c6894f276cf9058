/*
 * Tracks ownership of purchasable products through the IABAndroid billing plugin, keeping one
 * instance alive across scene loads. Purchase and RestoreTransactions start a request and set
 * waiting; the plugin events hooked in OnEnable record the outcome in PlayerPrefs and clear
 * waiting. Ownership is a device-specific PlayerPrefs entry that Owned recomputes and compares.
 * For the full product, signed purchase data is sent to a server script, whose reply sets or
 * clears the guild key and is passed to UI.instance.OnLogin.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class ClassProductInfo {
	public string id;
	public bool busy;
	public string[] classes;
	public Texture[] icons;
	public string label;
	public string description;
	public string price;
	public bool owned;
}

[System.Serializable]
public class InAppBilling : MonoBehaviour {
	[System.NonSerialized]
	static InAppBilling instance;
	const string pubkey = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";
	public static string fullProduct = "ful"+"ldun"+"geon"; //get around the obfuscation removing the string.
	//order matters here to decide which currency product will super seed the other when selling in app:
	public static string[] classProducts = new string[] { "fighters", "goodmages", "sorcerers", "hunters" };
	//and matching classes to each product. should be 2 classes (male and female versions) sharing the same product:
	public static string[] classProductClasses = new string[] { 
		"knight", "valkyrie", "wizard", "white witch", "sorcerer", "sorceress", "huntsman", "huntress",
	};
	/// <summary>
	/// Sized to match the eight entries of classProductClasses.
	/// </summary>
	public Texture2D[] classProductIcons = new Texture2D[8];
	
	
	[System.NonSerialized]
	public static bool waiting = false;
	[System.NonSerialized]
	public static string pendingPurchase = null;
	/// <summary>
	/// Empty when the last request had no error; the cancel and failure events set a short message.
	/// </summary>
	public static string lastError = string.Empty;
	public static BillingAvailability availability = BillingAvailability.Unknown;
	
	[System.NonSerialized]
	public static string fpGS; //cached gamesave id for purchased full product
	[System.NonSerialized]
	public static string fpV; //cached purchase indicator for purchased full product

	public virtual void Awake() {
		if(instance) { //kept from an earlier load of the menus
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		IABAndroid.setShouldVerifyPurchaseReceipts(false);
		IABAndroid.init(pubkey);
	}
	public static ClassProductInfo GetClassProductInfo(int i) {
		return null;
	}
	public bool ownedInEditor = true;
	/// <summary>
	/// Validates a recorded full purchase only when no guild key is stored yet.
	/// </summary>
	public virtual void Start () {
		if(Owned(fullProduct) && string.IsNullOrEmpty(PlayerPrefs.GetString("guildKey")))
			StartCoroutine(ValidateAccountDetails());
	}

	/// <summary>
	/// Handlers are added on enable and removed on disable in matching pairs, so a disabled
	/// instance gets no plugin events and none is added twice.
	/// </summary>
	public virtual void OnEnable () {
		IABAndroidManager.billingSupportedEvent += billingSupportedEvent;
		IABAndroidManager.purchaseSignatureVerifiedEvent += purchaseSignatureVerifiedEvent;
		IABAndroidManager.purchaseSucceededEvent += purchaseSucceededEvent;
		IABAndroidManager.purchaseCancelledEvent += purchaseCancelledEvent;
		IABAndroidManager.purchaseRefundedEvent += purchaseRefundedEvent;
		IABAndroidManager.purchaseFailedEvent += purchaseFailedEvent;
		IABAndroidManager.transactionsRestoredEvent += transactionsRestoredEvent;
		IABAndroidManager.transactionRestoreFailedEvent += transactionRestoreFailedEvent;
	}
	public virtual void OnDisable () {
		IABAndroidManager.billingSupportedEvent -= billingSupportedEvent;
		IABAndroidManager.purchaseSignatureVerifiedEvent -= purchaseSignatureVerifiedEvent;
		IABAndroidManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		IABAndroidManager.purchaseCancelledEvent -= purchaseCancelledEvent;
		IABAndroidManager.purchaseRefundedEvent -= purchaseRefundedEvent;
		IABAndroidManager.purchaseFailedEvent -= purchaseFailedEvent;
		IABAndroidManager.transactionsRestoredEvent -= transactionsRestoredEvent;
		IABAndroidManager.transactionRestoreFailedEvent -= transactionRestoreFailedEvent;
	}
	
	public static void Purchase(string id) {
		// "yes" makes the next billingSupportedEvent restore transactions;
		// transactionsRestoredEvent sets it back to "no".
		PlayerPrefs.SetString("rpurchase", "yes");
		lastError = string.Empty;
		waiting = true;
		IABAndroid.purchaseProduct(id);
	}
	static string PID(string id) { //instructs us not to use a static salt, use native code :(
		return (string)new MD5(id+SystemInfo.deviceUniqueIdentifier+"WHdude");
	}
	/// <summary>
	/// An id is owned when the entry named "WHO"+PID(id) holds the MD5 string of PID(id)+"STO", the
	/// pair SetOwned writes. PID mixes in the device identifier, so the entry matches only on the
	/// device that wrote it. For the full product the name and expected value are computed once and
	/// cached in fpGS and fpV.
	/// </summary>
	public static bool Owned(string id) {
		if(id == fullProduct) {
			if(string.IsNullOrEmpty(fpGS)) {
				fpGS = "WHO"+PID(id);
				fpV = (string)new MD5(PID(id)+"STO");
				//BEGIN TOTALLY INSECURE BIT
				if(SystemInfo.deviceUniqueIdentifier == "YOUR_DEVELOPER_DEVICE_ID") {
					PlayerPrefs.SetString(fpGS, fpV);
					PlayerPrefs.SetString("guildKey", "YOUR_DEVELOPER_GUILD_KEY");
				}
				//END TOTALLY INSECURE BIT
			}
			return PlayerPrefs.GetString(fpGS,"err") == fpV;
		}
		else return PlayerPrefs.GetString("WHO"+PID(id),"err") == (string)new MD5(PID(id)+"STO");
	}
	/// <summary>
	/// With no class name, reports whether any class product is owned. Otherwise two classes share
	/// each product, so index i maps to product i/2: "sorceress" at index 5 checks
	/// classProducts[2]. Unknown classes are not owned.
	/// </summary>
	public static bool OwnedClass(string c) {
		if(string.IsNullOrEmpty(c)) {
			foreach(var p in classProducts) {
				if(Owned(p))
					return true;
			}
			return false;
		}
		for(int i=0; i<classProductClasses.Length; i++) {
			if(c == classProductClasses[i])
				return Owned(classProducts[i/2]);
		}
		return false;
	}
	public static void RestoreTransactions() {
		lastError = string.Empty;
		waiting = true;
		
		//BEGIN TOTALLY INSECURE BIT
		if(SystemInfo.deviceUniqueIdentifier == "YOUR_DEVELOPER_DEVICE_ID") {
			var id = fullProduct;
			fpGS = "WHO"+PID(id);
			fpV = (string)new MD5(PID(id)+"STO");
			PlayerPrefs.SetString(fpGS, fpV);
			PlayerPrefs.SetString("guildKey", "YOUR_DEVELOPER_GUILD_KEY");
			waiting = false;
		}
		//END TOTALLY INSECURE BIT
		else IABAndroid.restoreTransactions();
	}
	void SetOwned(string id, bool on) {
		// Revoking overwrites the entry with "N" rather than deleting it.
		PlayerPrefs.SetString("WHO"+PID(id), on ? (string)new MD5(PID(id)+"STO")+"" : "N");
	}
	IEnumerator ValidateAccountDetails() {
		var signedData = PlayerPrefs.GetString("accountData");
		var signature = PlayerPrefs.GetString("accountDataSignature");
		// Does nothing without both the stored signed data and its signature.
		if(string.IsNullOrEmpty(signedData) || string.IsNullOrEmpty(signature))
			yield break;

		//local "refund" (cancellation) and first-time-use checks. not 100% reliable, but mostly effective.
		if((signedData.IndexOf("\"purchaseState\":1")>=0 || signedData.IndexOf("\"purchaseState\":2")>=0 ||
			signedData.IndexOf("\"productId\":\""+fullProduct+"\"")<0) && signedData.IndexOf(",\"orders\":[]}")<0) {
			SetOwned(fullProduct, false);
			UI.instance.OnLogin(false);
			yield break;
		}

		var form = new WWWForm();
		form.AddField("op", "checkpaid");
		form.AddField("signedData", signedData);
		form.AddField("signature", signature);
		var www = new WWW(UI.ScriptUrl("account-android"), form);
		yield return www;
		// On a network error or any reply not starting with "ok ", the guild key is cleared, and
		// ownership is revoked only by chance: 6% for a 403 error, 1% otherwise.
		if(!string.IsNullOrEmpty(www.error) || !www.text.StartsWith("ok ")) {
			PlayerPrefs.SetString("guildKey", string.Empty);
			if(UnityEngine.Random.value < (!string.IsNullOrEmpty(www.error) && www.error.StartsWith("403") ? .06f : .01f)) //or user owns multiple devices
				SetOwned(fullProduct, false);
			if(!string.IsNullOrEmpty(www.error))
				Debug.LogError(www.error);
			else Debug.LogError(www.text);
			UI.instance.OnLogin(false);
		}
		else {
			// The reply must have at least three space-separated parts: "ok", then the guild key,
			// then the nick.
			var s = www.text.Split(' ');
			PlayerPrefs.SetString("guildKey", s[1]);
			PlayerPrefs.SetString("guildNick", s[2]);
			UI.instance.OnLogin(true);
		}
	}

	private void billingSupportedEvent(bool isSupported)
	{
		availability = isSupported ? BillingAvailability.Available : BillingAvailability.Unavailable;
		// Restores purchases once billing is available, while the full product is not owned and no
		// restore has completed.
		if(isSupported && PlayerPrefs.GetString("rpurchase") != "no" && !Owned(fullProduct))
			RestoreTransactions();
	}
	private void purchaseSignatureVerifiedEvent(Hashtable payload) {
		var signedData = payload["signedData"].ToString();
		var signedSignature = payload["signature"].ToString();

		// Saved before validating so Start can check it again in later sessions.
		PlayerPrefs.SetString("accountData", signedData);
		PlayerPrefs.SetString("accountDataSignature", signedSignature);
		PlayerPrefs.Save();

		StartCoroutine(ValidateAccountDetails());
	}
	/// <summary>
	/// Success, cancellation and refund update the owned entry; a failed purchase leaves it
	/// unchanged.
	/// </summary>
	private void purchaseSucceededEvent(string productId, string payload) {
		SetOwned(productId, true);
		Debug.Log ("purchaseSucceededEvent: " + productId);
		waiting = false;
	}
	private void purchaseCancelledEvent(string productId, string payload) {
		SetOwned(productId, false);
		Debug.Log ("purchaseCancelledEvent: " + productId);
		lastError = "Cancelled";
		waiting = false;
	}
	private void purchaseRefundedEvent(string productId, string payload) {
		SetOwned(productId, false);
		Debug.Log ("purchaseRefundedEvent: " + productId);
		waiting = false;
	}
	private void purchaseFailedEvent(string productId, string payload) {
		Debug.Log ("purchaseFailedEvent: " + productId);
		lastError = "Purchase Failed";
		waiting = false;
	}
	private void transactionsRestoredEvent() {
		PlayerPrefs.SetString("rpurchase", "no");
		Debug.Log ("transactionsRestoredEvent");
		waiting = false;
	}
	private void transactionRestoreFailedEvent(string error) {
		Debug.Log ("transactionRestoreFailedEvent: " + error);
		lastError = "Failed: "+error;
		waiting = false;
	}
}
