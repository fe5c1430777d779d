/*
 * These tests play scripts through HostRun.Play on saves built by prepared and check coin prices,
 * balances and screen texts. prepared applies each test's own change last, on top of a common base
 * save. screenAfter cuts out the dump that follows a given command. Some tests call Prepare again
 * on the same prefs between plays, so the next launch sees a save moved forward. Most expected
 * prices come from the starting money and the shortfall shown in the coin store.
 */
using System;
using System.Linq;
using Xunit;

// Spending coins and what earns them: trains, refuel and repair, the coin store, ground types, unlocks,
// free gift and prize spin, album, sales. Saves start past the tutorial, with one finished run.
public class SpendingTests
{
	/// <summary>
	/// Opens the train screen from the start screen. Each use is followed by a two-second wait.
	/// </summary>
	const string trainScreen = "press GameUI_StartScreen.OnTrainScreenButtonPressed";

	// A run on the first ground (the world is the same for every save prepared here): steer right to the group of
	// three, back through the barge gap and the mech door, round the fence, up to the station, then crash
	static readonly string[] runDroppingOffThree = { "tap", "seconds 9", "swipe right", "seconds 1.5", "swipe up",
		"seconds 4.5", "swipe left", "seconds 1.6", "swipe up", "seconds 3.8", "swipe left", "seconds 0.7", "swipe up",
		"seconds 3.5", "swipe right", "seconds 0.6", "swipe up", "seconds 2.3", "swipe left", "seconds 1.3", "swipe up",
		"seconds 20" };

	/// <summary>
	/// Returns a new prefs path whose save is edited before any Play. change runs last, so it can
	/// add money or records on top of the common base.
	/// </summary>
	static string prepared(Action<CLsaveData> change)
	{
		string prefs = HostRun.NewPrefs();
		HostRun.Prepare(prefs, sd => {
			sd.RecordTutorialSkipped();
			sd.SetSeenTip(202);
			sd.SetSeenTip(203);
			sd.RecordEndResult(100, 0, 0, 0);
			change(sd);
		});
		return prefs;
	}

	// What the first `screen` after the first echo of the command printed
	static string screenAfter(string output, string command)
	{
		// Gives the text from the first "> screen" after the first echo of the command, up to the
		// next echoed command. For "...> tap\nX\n> screen\n== A\n> back\n" and command tap it
		// returns "> screen\n== A\n". If the command or a later screen is missing, IndexOf gives
		// -1 and Substring throws, which fails the test.
		string s = output.Substring(output.IndexOf("> " + command + "\n"));
		s = s.Substring(s.IndexOf("> screen\n"));
		int next = s.IndexOf("\n> ");
		// next + 1 keeps the dump's last newline. If no command follows, the text runs to the end
		// of the output.
		return next < 0 ? s : s.Substring(0, next + 1);
	}

	[Fact]
	public void TrainScreenBuysATrainAddsCarriagesToTheMaximumAndMakesATrainCurrent()
	{
		// Three carriage presses are made on purpose: the third one hits the maximum. The money
		// goes from 260 coins down to 50 after the two carriages and the train bought.
		string output = HostRun.Play(prepared(sd => sd.AddMoney(260, true, false)), "seconds 6", "screen", trainScreen, "seconds 2",
			"press TrainPanel#0.OnAddCarriageButtonPressed", "press TrainPanel#0.OnAddCarriageButtonPressed",
			"press TrainPanel#0.OnAddCarriageButtonPressed", "screen",
			"press TrainPanel#1.OnBuyButtonPressed", "seconds 2", "screen", trainScreen, "seconds 2",
			"press TrainPanel#2.OnBuyButtonPressed", "seconds 1", "screen",
			"back", "seconds 1", "press TrainPanel#0.OnUseButtonPressed", "seconds 2", "screen");
		Assert.Contains("trainButtonNumberOverlayText: 2\n", screenAfter(output, "seconds 6"));
		string full = screenAfter(output, "press TrainPanel#0.OnAddCarriageButtonPressed");
		Assert.Contains("carriagesText: Carriages: 4\n", full);
		Assert.DoesNotContain("addCarriageButtonText", full);
		// Splitting on the phrase and subtracting one counts how often it occurs. Only two
		// carriage purchases were charged out of three presses.
		Assert.Equal(2, output.Split("Purchase Type=Add Carriage").Length - 1);
		Assert.Contains("Item Purchased=Buy Red Rocket", output);
		string bought = screenAfter(output, "press TrainPanel#1.OnBuyButtonPressed");
		Assert.Contains("== StartScreen\n", bought);
		Assert.Contains("trainButtonNumberOverlayText: 1\n", bought);
		// Panel 2 costs more than the coins left, so its buy opens the coin store with the
		// shortfall.
		string shortOfCoins = screenAfter(output, "press TrainPanel#2.OnBuyButtonPressed");
		Assert.Contains("trainScreenTopSection/prefab_train_screen_panel_1(Clone)/trainTypeText: Red Rocket\n", shortOfCoins);
		Assert.Contains("coinStoreUI/subtitleText: You need $350 more\n", shortOfCoins);
		Assert.Contains("USE\n", output);
		Assert.Contains("== StartScreen\n", HostRun.After(output, "screen"));
		Assert.Equal("Little Puffer", CLsaveData.GetInstance().currentTrain.trainType.editorLabel);
		Assert.Equal(50, CLsaveData.GetInstance().money);
	}

	[Fact]
	public void AnEmptyTrainSendsThePlayerToRefuelAndRepairWithCoinsAnAdOrTheFreeTimer()
	{
		// A long run empties the train, and the 25 coins pay the $20 refuel but not the repair.
		string prefs = prepared(sd => { sd.RecordEndResult(600, 0, 0, 0); sd.AddMoney(25, true, false); });
		string output = HostRun.Play(prefs, "seconds 6", "tap", "seconds 2", "screen", "press CLdialog.OnButton1Pressed", "seconds 1",
			"press TrainPanel#0.OnRefuelButtonPressed", "press TrainPanel#0.OnRepairButtonPressed", "seconds 1", "screen",
			"back", "seconds 1", "press TrainPanel#0.OnRepairAdButtonPressed", "seconds 5", "screen",
			"back", "seconds 2", "tap", "seconds 1", "state");
		string empty = screenAfter(output, "tap");
		Assert.Contains("== TrainScreen\n", empty);
		Assert.Contains("fuelLevelText: Out of fuel\n", empty);
		// The countdown may already have ticked, so any second in the first ten is accepted.
		Assert.Matches("fuelLevelText2: Free refuel in (10:00|09:5[0-9])\n", empty);
		Assert.Contains("refuelButtonText: $20\n", empty);
		Assert.Matches("repairLevelText2: Free repair in (20:00|19:5[0-9])\n", empty);
		Assert.Contains("bodyText: Your train is out of fuel! Refuel it here.\n", empty);
		string paid = screenAfter(output, "press TrainPanel#0.OnRepairButtonPressed");
		Assert.Contains("fuelLevelText: Fuel: 100%\n", paid);
		Assert.DoesNotContain("refuelButtonText", paid);
		Assert.Contains("repairLevelText: Needs repair\n", paid);
		// After the refuel 5 coins remain, and the shortfall of $25 puts the repair at $30.
		Assert.Contains("coinStoreUI/subtitleText: You need $25 more\n", paid);
		Assert.Contains("LIVE2_AdView {Ad View Reason=Repair}", output);
		Assert.Contains("repairLevelText: Condition: 100%\n", screenAfter(output, "press TrainPanel#0.OnRepairAdButtonPressed"));
		// With the train full and repaired, the tap on the start screen starts a run.
		Assert.EndsWith("== Playing\n", output);

		// Another long run, and the free refuel and repair times have passed since it ended
		HostRun.Prepare(prefs, sd => { sd.RecordEndResult(600, 0, 0, 0); sd.currentTrain.lastJourneyEndTimestamp -= 20 * 60; });
		Assert.EndsWith("== Playing\n", HostRun.Play(prefs, "seconds 6", "tap", "seconds 1", "state"));
	}

	[Fact]
	public void ACoinPackPurchaseGoesToBillingWhichAnswersUnpaid()
	{
		// With 50 coins, the train on panel 1 opens the coin store, $100 short. Coin pack 0 is
		// then bought without approval.
		string output = HostRun.Play(prepared(sd => sd.AddMoney(50, true, false)), "seconds 6", trainScreen, "seconds 2",
			"press TrainPanel#1.OnBuyButtonPressed", "seconds 1", "screen", "press GameUI_CoinStore.OnBuyButtonPressed 0", "seconds 3", "screen",
			"back", "seconds 1", "back", "seconds 1", "screen");
		Assert.Contains("coinStoreUI/subtitleText: You need $100 more\n", screenAfter(output, "press TrainPanel#1.OnBuyButtonPressed"));
		Assert.Contains("CoinPack0/highlightText: Best choice\n", screenAfter(output, "press TrainPanel#1.OnBuyButtonPressed"));
		string failed = screenAfter(output, "press GameUI_CoinStore.OnBuyButtonPressed 0");
		Assert.Contains("Purchase declined (unpaid): com.example.trainsgame.coins1000\n", output);
		Assert.Contains("bodyText: Purchase failed. Please try again later.\n", failed);
		// The declined purchase leaves the balance at 50.
		Assert.Contains("GameUI_Game/moneyText: 50\n", failed);
		// The two backs close the failure dialog and the coin store, which leaves the train
		// screen.
		string closed = HostRun.After(output, "screen");
		Assert.Contains("== TrainScreen\n", closed);
		Assert.DoesNotContain("coinStoreUI", closed);
		Assert.Equal(50, CLsaveData.GetInstance().money);
	}

	[Fact]
	public void GroundTypesShowWhatIsUnlockedAndLetThePlayerBuyOneAndStartOnIt()
	{
		// Ground 1 is pressed twice: the first press buys it for $250 out of 300, and the second
		// chooses it to start on.
		string output = HostRun.Play(prepared(sd => sd.AddMoney(300, true, false)), "seconds 6",
			"press GameUI_StartScreen.OnGroundTypesButtonPressed", "seconds 2", "screen",
			"press GameUI_GroundTypesScreen.OnGroundTypeButtonPressed 2", "seconds 1", "screen", "back", "seconds 1",
			"press GameUI_GroundTypesScreen.OnGroundTypeButtonPressed 1", "seconds 1", "screen",
			"press GameUI_GroundTypesScreen.OnGroundTypeButtonPressed 1", "seconds 8", "state");
		string list = screenAfter(output, "press GameUI_StartScreen.OnGroundTypesButtonPressed");
		Assert.Contains("GroundType0/nameText: Alpine\n", list);
		Assert.Contains("GroundType0/statusText: Selected\n", list);
		Assert.Contains("GroundType1/statusText: Locked\n", list);
		Assert.Contains("GroundType1/costText: Unlock for $250\n", list);
		// Ground 2 with 300 coins is $100 short, so it costs 400.
		Assert.Contains("coinStoreUI/subtitleText: You need $100 more\n", screenAfter(output, "press GameUI_GroundTypesScreen.OnGroundTypeButtonPressed 2"));
		string bought = screenAfter(output, "press GameUI_GroundTypesScreen.OnGroundTypeButtonPressed 1");
		Assert.Contains("Item Purchased=Buy Desert", output);
		Assert.Contains("GroundType1/statusText: Unlocked\n", output);
		// From the purchase log on, no cost text for ground 1 is dumped.
		Assert.DoesNotContain("GroundType1/costText", output.Substring(output.IndexOf("Item Purchased=Buy Desert")));
		Assert.Contains("Chose to start on ground type 1\n", HostRun.After(output, "press GameUI_GroundTypesScreen.OnGroundTypeButtonPressed 1"));
		Assert.EndsWith("== StartScreen\n", output);
		Assert.Equal(50, CLsaveData.GetInstance().money);
	}

	[Fact]
	public void DroppingOffEnoughPassengersUnlocksAGroundThatTheNextRunStartsOn()
	{
		// The out value from ProcessUnlocks is dropped. The call only sets the save's starting
		// progress toward unlocks.
		string output = HostRun.Play(prepared(sd => { int id; sd.ProcessUnlocks(124, out id); }),
			"seconds 6", runDroppingOffThree, "screen", "press GameUI_GameOverEnd.OnRestartButtonPressed", "seconds 8", "state");
		string end = screenAfter(output, "screen");
		Assert.Contains("passengersResultText: Passengers dropped off: 3\n", end);
		Assert.Contains("unlockText: Unlocked: Desert!\n", end);
		// The next objective starts counting again at 0.
		Assert.Contains("objectiveText: Drop off 175 passengers to unlock Ice: 0/175\n", end);
		Assert.Contains("Analytics: LIVE2_Unlock {Unlock ID=1, Unlock Name=Desert", output);
		Assert.Contains("Chose to start on ground type 1\n", HostRun.After(output, "press GameUI_GameOverEnd.OnRestartButtonPressed"));
		Assert.EndsWith("== StartScreen\n", output);
	}

	[Fact]
	public void TheEndOfARunGivesTheDueGiftAndPaysASpinButNeitherTwice()
	{
		// A 30-second run ends the game. The free gift is opened and closed, and a second gift
		// press only leaves the state on GameOver_End. Then one spin is paid and one refused.
		string output = HostRun.Play(prepared(sd => { }), "seconds 6", "tap", "seconds 30", "screen",
			"press GameUI_GameOverEnd.OnFreeGiftButtonPressed", "seconds 2", "screen", "press GameUI_FreeGift.OnCloseButtonPressed", "seconds 2",
			"press GameUI_GameOverEnd.OnFreeGiftButtonPressed", "seconds 1", "state", "press GameUI_GameOverEnd.OnSpinButtonPressed", "seconds 1",
			"press GameUI_Fruity.OnSpinButtonPressed", "back", "seconds 5", "screen", "press GameUI_Fruity.OnSpinButtonPressed", "seconds 1", "screen",
			"back", "seconds 2", "screen");
		Assert.Contains("== GameOver_End\n", screenAfter(output, "seconds 30"));
		string gift = screenAfter(output, "press GameUI_GameOverEnd.OnFreeGiftButtonPressed");
		Assert.Contains("== FreeGift\n", gift);
		Assert.Contains("Free gift: Coin Doubler 10 min\n", output);
		Assert.Contains("giftNameText: Double Coins\n", gift);
		Assert.Matches("nextGiftText: Next gift in (05:00|04:5[0-9])\n", gift);
		Assert.Contains("> state\n== GameOver_End\n", output);
		// The first back, pressed just after the spin, does not leave the Fruity screen: the dump
		// five seconds later still shows it with the win.
		string spun = screenAfter(output, "back");
		Assert.Contains("== Fruity\n", spun);
		Assert.Contains("spinsText: Spins left: 0\n", spun);
		Assert.Contains("resultText: You won $200!\n", spun);
		Assert.Contains("resultText: No spins left. Collect boxes on your rides to win more.\n", HostRun.After(output, "press GameUI_Fruity.OnSpinButtonPressed"));
		string end = HostRun.After(output, "screen");
		Assert.Contains("== GameOver_End\n", end);
		// Neither the gift nor the spin button is shown again after each has been used once.
		Assert.DoesNotContain("freeGiftButton", end);
		Assert.DoesNotContain("spinButton", end);
		Assert.Contains("moneyText: 203\n", end);
		// The 10-minute Coin Doubler gift sets the coin multiplier to 2.
		Assert.Equal(2, CLsaveData.GetInstance().GetCoinMultiplier());
	}

	[Fact]
	public void TheAlbumShowsThePassengersMetNewOnesFirstWithTheirCounts()
	{
		// Three passengers are picked up but only two are dropped off. Passenger 5 is already
		// marked seen, so the badge counts one new entry.
		string output = HostRun.Play(prepared(sd => {
				foreach (int id in new[] { 2, 5, 0 }) sd.IncrementPassengerTimesPickedUp(id);
				sd.IncrementPassengerTimesDroppedOff(2);
				sd.IncrementPassengerTimesDroppedOff(5);
				sd.SetSeenCharacterInAlbum(5);
			}), "seconds 6", "tap", "seconds 30", "screen", "press GameUI_GameOverEnd.OnAlbumButtonPressed", "seconds 2", "screen",
			"swipe left", "seconds 2", "screen", "back", "seconds 2", "screen");
		Assert.Contains("albumBadgeText: 1\n", screenAfter(output, "seconds 30"));
		string first = screenAfter(output, "press GameUI_GameOverEnd.OnAlbumButtonPressed");
		// Only the two dropped off count as collected.
		Assert.Contains("albumSubtitleText: 2 of 12 passengers collected\n", first);
		Assert.Contains("albumCharacterNewText: New!\n", first);
		Assert.Contains("albumCharacterDetailsText: Dropped off 1 times\n", first);
		string swiped = screenAfter(output, "swipe left");
		Assert.Contains("albumCharacterNameText: Businessman\nGameUI_Album/albumUI/albumCharacterDetailsText: Picked up 1 times\n", swiped);
		// The next entry is not new, so the new one is shown first.
		Assert.DoesNotContain("albumCharacterNewText", swiped);
		string end = screenAfter(output, "back");
		Assert.Contains("== GameOver_End\n", end);
		// Once the album has been viewed, the badge is no longer dumped.
		Assert.DoesNotContain("albumBadgeText", end);
	}

	[Fact]
	public void ASaleStartsOnceThePlayerQualifiesAndOpensTheCoinStoreOnItsPack()
	{
		// Nine runs, two hours of play and an install five days ago are not yet enough for a sale.
		// installTime is set by reflection.
		string prefs = prepared(sd => {
			for (int i = 0; i < 8; i++) sd.RecordEndResult(100, 0, 0, 0);
			sd.IncrementTotalGameTime(2 * 3600);
			typeof(CLsaveData).GetProperty("installTime").SetValue(sd, CLutil.GetCurrentTimestamp() - 5 * 24 * 3600);
		});
		Assert.DoesNotContain("saleButtonText", HostRun.Play(prefs, "seconds 6", "screen"));

		// One more recorded run is enough for a sale, and the start screen then shows a
		// minutes:seconds countdown.
		HostRun.Prepare(prefs, sd => sd.RecordEndResult(100, 0, 0, 0));
		string output = HostRun.Play(prefs, "seconds 6", "screen", "press GameUI_StartScreen.OnSaleButtonPressed", "seconds 1", "screen");
		Assert.Matches("saleButtonText: [0-9]{2}:[0-9]{2}\n", screenAfter(output, "seconds 6"));
		string store = screenAfter(output, "press GameUI_StartScreen.OnSaleButtonPressed");
		Assert.Contains("coinStoreUI/subtitleText: Sale! More coins for less\n", store);
		Assert.Contains("CoinPack0/saleText: Sale\n", store);
		Assert.Contains("CoinPack0/highlightText: Best choice\n", store);
		Assert.Contains("CoinPack0/priceText: $0.69\n", store);
		// Only pack 0 is marked as on sale, at the reduced price.
		Assert.DoesNotContain("CoinPack2/saleText", store);
	}
}
