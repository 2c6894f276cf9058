// Stand-in for the Android in-app billing plugin's event hub, written for this project.
using System;
using System.Collections;

public static class IABAndroidManager {
	public static Action<bool> billingSupportedEvent;
	public static Action<Hashtable> purchaseSignatureVerifiedEvent;
	public static Action<string, string> purchaseSucceededEvent;
	public static Action<string, string> purchaseCancelledEvent;
	public static Action<string, string> purchaseRefundedEvent;
	public static Action<string, string> purchaseFailedEvent;
	public static Action transactionsRestoredEvent;
	public static Action<string> transactionRestoreFailedEvent;
}
