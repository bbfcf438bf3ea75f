/*
 * Tokens are checked through a prefs file written before Start, so the game loads a set balance
 * and last refill time. Purchases go through the store screen, and SoomlaStore.MarketAnswersPaid
 * chooses whether the market pays or cancels. SocialGlobalVar holds the balance and unlock flag
 * the asserts read.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Soomla.Store;
using Soomla.Store.Example;
using UnityEngine;
using Xunit;

public class TokenTests : GameTest {
	void SavedDevice(int tokens, DateTime lastRefill) {
		// DateTime is written with its default format and read back by DateTime.Parse, both in the
		// current culture.
		File.WriteAllText(Prefs, "PlayedBefore=1\nsoomla.balance.tokens_currency=" + tokens + "\nLastRefillTime=" + lastRefill + "\n");
	}

	[Fact]
	public void ARoundSpendsATokenAndWithNoneLeftNoRoundStarts() {
		// Starting a round spends one token, 5 to 4.
		Start("splash", "wait 4", "press start");
		Assert.Equal(4, SocialGlobalVar.tokens);

		NewProcess();
		// With a zero balance start shows a popup and the menu stays.
		SavedDevice(0, DateTime.Now);
		string refused = Start("splash", "wait 4", "press start", "show");
		Assert.Contains("[popup] Sorry...: You have no tokens left.", refused);
		Assert.DoesNotContain("text score", refused);
		Assert.Contains("buttons: free start store", refused);
	}

	[Fact]
	public void TokensRefillOneEachQuarterHourUpToFiveKeepingThePartPassed() {
		// 30.5 minutes give two quarter-hour refills, 2 to 4, and the half minute passed is kept,
		// so the saved refill time is about 30 seconds ago.
		SavedDevice(2, DateTime.Now.AddMinutes(-30.5));
		string shown = Start("splash", "wait 4", "show");
		Assert.Contains("text tokensLeft: 4 / 5", shown);
		Assert.Contains("text refillTime: 15minutes", shown);
		string kept = Regex.Match(File.ReadAllText(Prefs), "LastRefillTime=(.*)").Groups[1].Value;
		Assert.InRange((DateTime.Now - DateTime.Parse(kept)).TotalSeconds, 25, 40);

		NewProcess();
		// Two hours give eight refills, capped at five, and no refill time is shown.
		SavedDevice(3, DateTime.Now.AddHours(-2));
		string full = Start("splash", "wait 4", "show");
		Assert.Contains("text tokensLeft: 5 / 5", full);
		Assert.DoesNotContain("refillTime", full);
	}

	[Fact]
	public void TheStoreOpensEveryPurchaseIsCancelledUnpaidAndRestoreAndCloseWork() {
		string store = Start("splash", "wait 4", "press store", "show");
		Assert.Contains("buttons: free start store 10 50 unlimited restore close", store);
		foreach (string item in new[] { "10", "50", "unlimited" })
			Assert.Contains("[popup] Game Store: You have cancelled your purchase!", Run("press " + item));
		Assert.Equal(5, SocialGlobalVar.tokens);
		Assert.False(SocialGlobalVar.boughtUnlock);
		Assert.Contains("Restored Successfully!", Run("press restore"));
		Assert.DoesNotContain("storeTitle", Run("press close", "show"));

		Assert.DoesNotContain("tokensLeft", Run("press start", "wait 1", "show"));
		Assert.Contains("text tokensLeft: 4 / 5", EndRound());
	}

	[Fact]
	public void APaidMarketGivesTheTokensAndTheUnlimitedItemMakesRoundsFree() {
		Start("splash", "wait 4", "press store");
		// A paid market adds the tokens: 5 + 10 = 15.
		SoomlaStore.MarketAnswersPaid = true;
		Assert.Contains("[popup] Game Store: You have purchased '10 Tokens'!", Run("press 10"));
		Assert.Equal(15, SocialGlobalVar.tokens);

		Assert.Contains("You have purchased 'Unlimited Tokens'!", Run("press unlimited"));
		Assert.True(SocialGlobalVar.boughtUnlock);
		Assert.False(GameStore.Instance.gameObject.activeSelf);
		string free = Run("wait 0.1", "show", "press start", "wait 1", "show");
		Assert.DoesNotContain("tokensLeft", free);
		Assert.Contains("text score: 0", free);
		// After the unlimited item a round spends nothing, so the balance stays 15.
		Assert.Equal(15, SocialGlobalVar.tokens);
	}

	[Fact]
	public void APurchaseBeforeTheStoreIsInitialisedIsIgnoredAndAStoreCreatedAgainSellsAtOnce() {
		GameStore store = new GameObject("store").AddComponent<GameStore>();
		// A store made outside any scene was never initialised, so it refuses the buy and stays
		// idle.
		string said = Do(() => store.StartBuy(StoreItem.TOKENS10));
		Assert.Contains("Store not ready", said);
		Assert.DoesNotContain("START BUY", said);
		Assert.False(store.IsProcessingBuy());

		Start("boot", "wait 1");
		// Loading boot again creates a second store, whose first purchase still completes and
		// clears the busy flag.
		Do(() => Application.LoadLevel("boot"), "wait 1", "press store");
		Assert.Contains("[popup] Game Store: You have cancelled your purchase!", Run("press 10"));
		Assert.False(GameStore.Instance.IsProcessingBuy());
	}

	[Fact]
	public void TheStoreButtonRunsOnePurchaseAtATime() {
		Start("splash", "wait 4", "press store");
		// Clearing this flag holds the first press, so the second press arrives while a buy is
		// pending and must not start another.
		SocialGlobalVar.isIAPStoreInstantiated = false;
		string waiting = Run("press 10", "press 50");
		SocialGlobalVar.isIAPStoreInstantiated = true;
		Assert.True(Regex.Matches(waiting + Run("wait 0.5"), "START BUY").Count < 2);
	}
}
