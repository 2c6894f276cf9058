using UnityEngine;
using Xunit;

public class BillingTests {
	[Fact]
	public void PurchaseIsRefused() {
		TestGame.Start(mobile: true);
		TestGame.Click("Options");
		Engine.Click("Buy Full Dungeon");
		Assert.Contains("Waiting...", Engine.Frame()); // the store answers on a later frame
		Assert.Contains("Error Purchase Failed", Engine.RunUntilIdle());
		Assert.False(InAppBilling.Owned(InAppBilling.fullProduct));
	}

	[Fact]
	public void PaidClassProductOwnsItsTwoClasses() {
		TestGame.Start(mobile: true);
		Assert.False(InAppBilling.OwnedClass(string.Empty));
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
	public void GeneratedIconsGivesPresentIconsOnly() {
		TestGame.Start();
		Assert.Equal("sword", GeneratedIcons.Get("sword").name);
		Assert.Null(GeneratedIcons.Get("missing"));
	}
}
