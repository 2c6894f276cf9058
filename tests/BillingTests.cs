/*
 * Tests of in-app purchasing after a mobile start. A store refusal first shows a wait message,
 * then an error. A paid class product grants its two classes but not the full product. The account
 * check posted after a signed purchase is refused by the site with 403 and leaves the player
 * logged out. A last test checks that generated icons exist only for names that have one.
 */
using UnityEngine;
using Xunit;

public class BillingTests {

	[Fact]
	public void PurchaseIsRefused() {
		TestGame.Start(mobile: true);
		TestGame.Click("Options");
		var shown = new System.Collections.Generic.List<string>();
		// The shown callback gathers the lines RunUntilIdle reports along the way, so a message
		// that is gone by the time the run ends can still be checked.
		Engine.Click("Buy Full Dungeon");
		Assert.Contains("Error Purchase Failed", Engine.RunUntilIdle(shown: s => shown.AddRange(s)));
		Assert.Contains("Waiting...", shown); // until the store answers, a second later
		Assert.False(InAppBilling.Owned(InAppBilling.fullProduct));
	}

	[Fact]
	public void PaidClassProductOwnsItsTwoClasses() {
		TestGame.Start(mobile: true);
		// With nothing bought, the empty class name is not owned; after the sorcerers purchase it
		// is, as asserted below.
		Assert.False(InAppBilling.OwnedClass(string.Empty));
		// Without this mark the store refuses the purchase, as PurchaseIsRefused shows.
		IABAndroid.MarkPaidForTest("sorcerers");
		InAppBilling.Purchase("sorcerers");
		Engine.RunUntilIdle();
		Assert.True(InAppBilling.Owned("sorcerers"));
		Assert.True(InAppBilling.OwnedClass("sorceress"));
		Assert.True(InAppBilling.OwnedClass(string.Empty));
		Assert.False(InAppBilling.OwnedClass("knight"));
		Assert.False(InAppBilling.Owned(InAppBilling.fullProduct));
	}

	[Fact]
	public void AccountCheckOfAPaidProductIsRefusedBySite() {
		TestGame.Start(mobile: true);
		IABAndroid.MarkPaidForTest(InAppBilling.fullProduct);
		InAppBilling.Purchase(InAppBilling.fullProduct);
		Engine.RunUntilIdle();
		Assert.True(InAppBilling.Owned(InAppBilling.fullProduct));
		PlayerPrefs.SetString("guildKey", "old");
		// The receipt imitates a verified store answer for the full product with purchaseState 0;
		// raising the event starts the account request that the site fixture records.
		var receipt = new System.Collections.Hashtable();
		receipt["signedData"] = "{\"productId\":\"" + InAppBilling.fullProduct + "\",\"purchaseState\":0}";
		receipt["signature"] = "sig";
		IABAndroidManager.purchaseSignatureVerifiedEvent(receipt);
		Engine.RunUntilIdle();
		Assert.Contains(SiteFixture.shared.log, l => l == "POST /games/MiterenHack/account-android.php 403");
		Assert.False(UI.instance.LoggedIn());
	}

	[Fact]
	public void GeneratedIconsGivesPresentIconsOnly() {
		TestGame.Start();
		Assert.Equal("dagger", GeneratedIcons.Get("dagger").name);
		Assert.Null(GeneratedIcons.Get("missing"));
	}
}
