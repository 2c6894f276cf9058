// Stand-in for the Android in-app billing plugin, written for this project: there is no store here,
// so every purchase fails and a restore finds nothing, each answered a second later as by a store.
// Only a test's own call of MarkPaidForTest makes a product's purchase succeed.
using System.Collections.Generic;
using UnityEngine;

public static class IABAndroid {
	static readonly HashSet<string> paidForTest = new HashSet<string>();

	public static void MarkPaidForTest(string productId) {
		paidForTest.Add(productId);
	}

	public static void setShouldVerifyPurchaseReceipts(bool verify) {
	}

	public static void init(string publicKey) {
		paidForTest.Clear();
		Engine.Schedule(() => IABAndroidManager.billingSupportedEvent?.Invoke(true));
	}

	public static void purchaseProduct(string productId) {
		if(paidForTest.Contains(productId))
			Engine.Schedule(() => IABAndroidManager.purchaseSucceededEvent?.Invoke(productId, string.Empty), 1);
		else Engine.Schedule(() => IABAndroidManager.purchaseFailedEvent?.Invoke(productId, string.Empty), 1);
	}

	public static void restoreTransactions() {
		Engine.Schedule(() => IABAndroidManager.transactionRestoreFailedEvent?.Invoke("no purchases to restore"), 1);
	}
}
