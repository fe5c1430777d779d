// Settings, store, language, credits, debug menu, rewarded ads, leaderboards, notifications and analytics, played
// through the host with the plug-in stand-ins.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.iOS;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Every test builds a prefs store with HostRun.NewPrefs and passes it to HostRun.Play together
/// with script steps. The steps are strings, which appear in the output after "&gt; ", and Actions,
/// which run in order between them. Each test then checks the text that comes back. A second Play
/// on the same prefs starts the game again from what the first one saved.
/// </summary>
public class ServicesTests
{
	/// <summary>
	/// Start-screen command shared by most tests. Each use is followed by a one-second wait so the
	/// settings screen is up before its buttons are pressed.
	/// </summary>
	const string openSettings = "press GameUI_StartScreen.OnSettingsButtonPressed";
	/// <summary>
	/// Given as a step, this lets the next store purchase succeed. A purchase made without it is
	/// declined as unpaid, which is why the first coin-multiplier press in the store test fails and
	/// the later ones go through.
	/// </summary>
	static readonly Action approve = UnityPurchasing.ApproveNextPurchase;

	/// <summary>
	/// Each settings button is pressed once. The screen step before the dialog press captures the
	/// disable-ads prompt, and button 2 of that prompt leads to the store that the final state step
	/// reports.
	/// </summary>
	[Fact]
	public void SettingsChangeAndAreSavedAcrossARestart()
	{
		// The path is kept so the second Play below starts from what the first one saved.
		string prefs = HostRun.NewPrefs();
		string output = HostRun.Play(prefs, "seconds 10", openSettings, "seconds 1",
			"press GameUI_Settings.OnControlsButtonPressed", "press GameUI_Settings.OnBatterySaverButtonPressed",
			"press GameUI_Settings.OnMuteButtonPressed", "press GameUI_Settings.OnNotificationsButtonPressed",
			"press GameUI_Settings.OnGPGSSignInOutButtonPressed", "press GameUI_Settings.OnRestorePurchasesButtonPressed",
			"press GameUI_Settings.OnDisableAdsButtonPressed", "seconds 1", "screen", "press CLdialog.OnButton2Pressed", "seconds 2", "state");
		Assert.Contains("SET TO 30FPS, FULL RES, QUALITY 0 AA False", output);
		// The exact text is checked: the notifications toggle logs its cancel just before the
		// sign-in/out press appears, and that press signs out at once.
		Assert.Contains("Notifications cancelled\n> press GameUI_Settings.OnGPGSSignInOutButtonPressed\nSocial: signed out", output);
		Assert.Contains("restore not supported on this platform (Android)", output);
		Assert.Contains("bodyText: Turn off ads for good? You will be taken to the store.", HostRun.After(output, "screen"));
		Assert.Contains("== Store", HostRun.After(output, "state"));

		// After a restart every choice holds, and a signed-out player is not signed in until asking again.
		output = HostRun.Play(prefs, "seconds 10", openSettings, "seconds 1", "screen",
			"press GameUI_Settings.OnGPGSSignInOutButtonPressed", "frames 1", "screen");
		// This play has two screen steps but three parts are read. screens[0] is the start-up log
		// before the first dump, and each later part runs up to the next dump.
		string[] screens = HostRun.Screens(output);
		// The saved sign-out holds: the relaunch does not sign in by itself.
		Assert.DoesNotContain("Social: signed in", screens[0]);
		// The frame settings line is in the start-up log, so the saved battery-saver choice is
		// applied before any screen is dumped.
		Assert.Contains("SET TO 30FPS, FULL RES, QUALITY 0 AA False\n", screens[0]);
		foreach (string text in new[] { "Controls: Turn Buttons", "Battery Saver: On", "Mute: Yes", "Disable Ads: No", "Notifications: Off", "GPGSSignInOutButtonText: Sign In" })
			Assert.Contains(text + "\n", screens[1]);
		// screens[1] runs up to the second dump, so it also holds the log of the sign-in press
		// made after the first one. The button label shows Sign Out only in the dump taken one
		// frame later.
		Assert.Contains("Social: signed in", screens[1]);
		Assert.Contains("GPGSSignInOutButtonText: Sign Out\n", screens[2]);
	}

	/// <summary>
	/// Order of the script: an unapproved coin-multiplier buy fails, an approved one buys the
	/// doubler, and an approved disable-ads buy makes that item owned. The store then goes offline,
	/// and two presses follow that cannot reach anything on screen. Each result dialog is dismissed
	/// with button 1 before the next buy.
	/// </summary>
	[Fact]
	public void StoreShowsPricesRefusesUnpaidPurchasesAndShowsOwnedItems()
	{
		string output = HostRun.Play(HostRun.NewPrefs(), "seconds 10", openSettings, "seconds 1",
			"press GameUI_Settings.OnDisableAdsButtonPressed", "seconds 1", "press CLdialog.OnButton2Pressed", "seconds 2", "screen",
			"press GameUI_Store.OnCoinMultiplierButtonPressed", "frames 3", "screen", "seconds 1", "screen", "press CLdialog.OnButton1Pressed",
			approve, "press GameUI_Store.OnCoinMultiplierButtonPressed", "seconds 1", "screen", "press CLdialog.OnButton1Pressed",
			approve, "press GameUI_Store.OnDisableAdsButtonPressed", "seconds 1", "screen", "press CLdialog.OnButton1Pressed", "online off", "seconds 2",
			"screen", "press GameUI_Store.OnCoinMultiplierButtonPressed", "press CLsaveData.SetCoinTriplerOwned true");
		string[] screens = HostRun.Screens(output);
		Assert.Contains("coinMultiplierButtonTitleText: Coin Doubler\n", screens[1]);
		Assert.Contains("coinMultiplierButtonPriceText: $1.99\n", screens[1]);
		Assert.Contains("disableAdsButtonPriceText: $3.49\n", screens[1]);
		// The decline is logged inside screens[1] because that part runs on past the press to the
		// next dump.
		Assert.Contains("Purchase declined (unpaid): com.example.trainsgame.coindoubler", screens[1]);
		// The answer came on the next frame, yet the purchasing panel holds for its half second before the result
		Assert.Contains("purchasingUI/text: Purchasing...\n", screens[2]);
		Assert.DoesNotContain("bodyText", screens[2]);
		// The price text is still $1.99 after the failed attempt, so nothing was bought.
		Assert.Contains("bodyText: Purchase Failed. Please try again later.\n", screens[3]);
		Assert.Contains("coinMultiplierButtonPriceText: $1.99\n", screens[3]);
		Assert.Contains("bodyText: Purchase complete!\n", screens[4]);
		// Once the doubler is owned, the same button offers the tripler at the higher price.
		Assert.Contains("coinMultiplierButtonTitleText: Coin Tripler\n", screens[4]);
		Assert.Contains("coinMultiplierButtonPriceText: $2.99\n", screens[4]);
		Assert.Contains("disableAdsButtonPriceText: Owned\n", screens[5]);
		// With the store offline only the offline panel is dumped, with no prices. The multiplier
		// button is not on screen, so its press is refused with an error. A press on CLsaveData
		// fails the same way because nothing of that type is on screen.
		Assert.Contains("offlineUI/text: The store is offline. Please check your connection.\n", screens[6]);
		Assert.DoesNotContain("PriceText", screens[6]);
		Assert.Contains("error: the button of GameUI_Store.OnCoinMultiplierButtonPressed is not on screen\n", screens[6]);
		Assert.Contains("error: no CLsaveData on screen\n", screens[6]);
		// Because of those refused presses, the tripler stays unowned and only the two approved
		// purchases are saved. Owning disable-ads also turned adsEnabled off.
		Assert.False(CLsaveData.GetInstance().coinTriplerOwned);
		Assert.True(CLsaveData.GetInstance().coinDoublerOwned && CLsaveData.GetInstance().disableAdsOwned);
		Assert.False(CLsaveData.GetInstance().adsEnabled);
	}

	/// <summary>
	/// The French entry is clicked by invoking its Button's onClick directly. Single fails the test
	/// unless exactly one Button is named French.
	/// </summary>
	[Fact]
	public void ChoosingALanguageChangesTheTextsAndIsKept()
	{
		string prefs = HostRun.NewPrefs();
		string output = HostRun.Play(prefs, "seconds 10", openSettings, "seconds 1", "press GameUI_Settings.OnLanguageButtonPressed", "seconds 1", "screen",
			(Action)(() => UnityEngine.Object.FindObjectsOfType<Button>().Single(b => b.name == "French").onClick.Invoke()),
			"seconds 1", "screen");
		string[] screens = HostRun.Screens(output);
		Assert.Contains("titleText: Language\n", screens[1]);
		Assert.Contains("English/nameText: English\n", screens[1]);
		Assert.Contains("English/selectedText: Selected\n", screens[1]);
		Assert.Contains("French/nameText: Français\n", screens[1]);
		Assert.Contains("== Settings\n", screens[2]);
		Assert.Contains("Commandes : glisser\n", screens[2]);
		Assert.Contains("Notifications : Activé\n", screens[2]);

		// A fresh Play on the same prefs shows the settings texts still in French, so the language
		// choice was saved.
		output = HostRun.Play(prefs, "seconds 10", openSettings, "seconds 1", "screen");
		Assert.Contains("Muet : Non\n", HostRun.After(output, "screen"));
	}

	/// <summary>
	/// The first back returns from credits to settings and the second to the start screen. Setting
	/// fuel to 0 in the debug menu shows at once in its info text, and back then leaves the start
	/// screen with no debug text.
	/// </summary>
	[Fact]
	public void CreditsAndDebugMenuOpenAndClose()
	{
		string output = HostRun.Play(HostRun.NewPrefs(), "seconds 10", openSettings, "seconds 1",
			"press GameUI_Settings.OnCreditsButtonPressed", "seconds 1", "screen", "back", "seconds 1", "screen", "back", "seconds 1",
			"press GameUI_StartScreen.OnDebugMenuButtonPressed", "seconds 1", "press GameUI_DebugMenu.OnSetFuelButtonPressed 0", "screen",
			"back", "seconds 1", "screen");
		string[] screens = HostRun.Screens(output);
		Assert.Contains("== Credits\n", screens[1]);
		// The doubled backslash matches a literal backslash and n in the dumped text, not a line
		// break.
		Assert.Contains("creditsText: Game design and programming: the development team\\nArt and animation", screens[1]);
		Assert.Contains("== Settings\n", screens[2]);
		Assert.Contains("== DebugMenu\n", screens[3]);
		Assert.Contains("titleText: Debug Menu\n", screens[3]);
		Assert.Contains("infoText: Fuel 0%  Repair 100%\n", screens[3]);
		Assert.StartsWith("== StartScreen\n", screens[4]);
		Assert.DoesNotContain("Debug Menu", screens[4]);
	}

	[Fact]
	public void RewardedAdsRefuelRepairAndContinueAndOnlyOnePlaysAtATime()
	{
		string prefs = HostRun.NewPrefs();
		// The save starts with both fuel and repair at 0, so both ad buttons are offered on the
		// train screen.
		HostRun.Prepare(prefs, sd => { sd.RecordTutorialSkipped(); sd.Debug_ForceSetFuelLevel(0); sd.Debug_ForceSetRepairLevel(0); });
		// AdResult decides the next ad. The refuel ad, with no result given, rewards. False then
		// makes the first repair ad end without reward, and true lets the second repair ad restore
		// the train.
		string output = HostRun.Play(prefs, "seconds 10", "press GameUI_StartScreen.OnTrainScreenButtonPressed", "seconds 2", "press TrainPanel.OnRefuelAdButtonPressed",
			"press TrainPanel.OnRefuelAdButtonPressed", "seconds 1", HostRun.AdResult(false), "press TrainPanel.OnRepairAdButtonPressed", "seconds 1", "screen",
			HostRun.AdResult(true), "press TrainPanel.OnRepairAdButtonPressed", "seconds 1", "screen");
		string[] screens = HostRun.Screens(output);
		// Exactly one refuel ad view is logged, so the second quick press did not start a second
		// ad.
		Assert.Single(Regex.Matches(screens[0], "LIVE2_AdView {Ad View Reason=Refuel}"));
		Assert.Contains("fuelLevelText: Fuel: 100%\n", screens[1]);
		Assert.Contains("repairLevelText: Needs repair\n", screens[1]);
		Assert.Contains("bodyText: The video did not finish, so there is no reward.\n", screens[1]);
		Assert.Contains("repairLevelText: Condition: 100%\n", screens[2]);

		// A run past the minimum score for a continue crashes; the continue is paid with an ad.
		output = HostRun.Play(prefs, "seconds 10", "swipe up", "seconds 31", "swipe right", "seconds 0.6", "swipe up", "seconds 27", "state",
			"press GameUI_GameOverContinue.OnContinueAdButtonPressed", "press GameUI_GameOverContinue.OnContinueAdButtonPressed", "seconds 2", "state");
		Assert.Contains("== GameOver_Continue", output);
		Assert.Contains("Not showing ad - Ad Manager says an ad is in progress", output);
		Assert.Single(Regex.Matches(output, "LIVE2_AdView {Ad View Reason=Continue}"));
		Assert.Contains("Analytics: LIVE2_Continue_1 {Continue Outcome=WatchAd}", output);
		// Two seconds after the ad the run is playing again.
		Assert.Contains("== Playing", HostRun.After(output, "state"));

		// Two continue offers let go since the last ad: a run's end shows the compulsory ad, the next run's end does not.
		HostRun.Prepare(prefs = HostRun.NewPrefs(), sd => { sd.RecordTutorialSkipped(); sd.RecordAdSkipped(); sd.RecordAdSkipped(); });
		output = HostRun.Play(prefs, "seconds 10", "swipe up", "seconds 40", "press GameUI_GameOverEnd.OnRestartButtonPressed", "seconds 10",
			"press CLdialog.OnButton1Pressed", "seconds 3", "press CLdialog.OnButton1Pressed", "seconds 3", "swipe up", "seconds 40", "state");
		Assert.Contains("== GameOver_End", HostRun.After(output, "state"));
		Assert.Single(Regex.Matches(output, "LIVE2_AdView {Ad View Reason=Compulsory}"));
		// With ads disabled no run's end shows one.
		HostRun.Prepare(prefs = HostRun.NewPrefs(), sd => { sd.RecordTutorialSkipped(); sd.RecordAdSkipped(); sd.RecordAdSkipped(); sd.SetAdsEnabled(false); });
		output = HostRun.Play(prefs, "seconds 10", "swipe up", "seconds 40", "state");
		Assert.Contains("== GameOver_End", HostRun.After(output, "state"));
		Assert.DoesNotContain("LIVE2_AdView", output);
	}

	// Friends are on the service before the game starts; the run, started over two minutes after sign-in, goes straight ahead
	// until the ground blocks it, and its end (a new best) reloads the friends' scores.
	[Fact]
	public void ARunPostsItsScoreAndAchievementsAndPassesFriendsScores()
	{
		string prefs = HostRun.NewPrefs();
		HostRun.Prepare(prefs, sd => sd.RecordTutorialSkipped());
		// Both friend scores are added before the first step, so the first score load finds two.
		string output = HostRun.Play(prefs, (Action)(() => { Social.AddFriendScore("ann", "Ann", 12); Social.AddFriendScore("bob", "Bob", 90); }),
			"seconds 130", "swipe up", "seconds 40", "state", "press GameUI_GameOverEnd.OnLeaderboardButtonPressed",
			"press GameUI_GameOverEnd.OnAchievementsButtonPressed");
		Assert.Contains("Loaded 2 of approx 2 scores", output);
		Assert.Contains("Reloading friends scores", output);
		Assert.Contains("== GameOver_End", HostRun.After(output, "state"));
		Assert.Contains("Social: score YOUR_LEADERBOARD_ID_BEST_DISTANCE 40\nPost Score to GPGS: success=True", output);
		// The leaderboard lists highest first, with the player's 40 placed between the two
		// friends.
		Assert.Contains("Social: leaderboard YOUR_LEADERBOARD_ID_BEST_DISTANCE: 1. Bob 90, 2. Player 40, 3. Ann 12", output);
		Assert.Contains("Social: achievement YOUR_ACHIEVEMENT_ID_01 4%", HostRun.After(output, "press GameUI_GameOverEnd.OnAchievementsButtonPressed"));
		// After the run only Ann's marker exists. Its label has two spaces between name and score,
		// and its z position is checked as 24.
		Text[] labels = UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.name.StartsWith("prefab_score_text")).ToArray();
		Assert.Equal(new[] { "Ann  12" }, labels.Select(t => t.text));
		Assert.Equal(24, labels[0].transform.position.z);
	}

	[Fact]
	public void NotificationsFollowTheSaveDataAndStopWhenTurnedOff()
	{
		string prefs = HostRun.NewPrefs();
		// Ten runs and an hour of play (sales are then scheduled), an empty train and a free gift just opened
		HostRun.Prepare(prefs, sd =>
		{
			for (int i = 0; i < 10; i++) sd.RecordEndResult(100, 0, 0, 0);
			sd.IncrementTotalGameTime(3600);
			sd.Debug_ForceSetFuelLevel(0);
			sd.RecordCollectFreeGift();
		});
		// Read inside the play, because the next sale time is only known once the game has loaded
		// the save.
		int sale = 0;
		string output = HostRun.Play(prefs, "seconds 10", (Action)(() => sale = CLsaveData.GetInstance().GetTimeToNextSale()),
			"press CLdialog.OnButton1Pressed", "seconds 3", "press CLdialog.OnButton1Pressed",
			openSettings, "seconds 1", "press GameUI_Settings.OnNotificationsButtonPressed",
			"back", "seconds 2", "state");
		Assert.Contains("Notifications registered: Badge, Sound, Alert", output);
		// Each timer allows one second either way for rounding: 600 s for the free refuel, 1200 s
		// for the free repair, 300 s for the gift. These are the 10:00, 20:00 and 05:00 timers the
		// train and gift screens show.
		Assert.Matches("Notification scheduled in (599|600) s: Your Little Puffer is refuelled and ready to go!", output);
		Assert.Matches("Notification scheduled in (1199|1200) s: Your Little Puffer is repaired and ready to go!", output);
		Assert.Matches("Notification scheduled in (299|300) s: Your free gift is ready to open!", output);
		// The sale must fall between four days less an hour and six days from now.
		Assert.InRange(sale, 4 * 24 * 3600 - 3600, 6 * 24 * 3600);
		Assert.Matches("Notification scheduled in (" + sale + "|" + (sale + 1) + ") s: A coin sale has started!", output);
		// Only the log after the toggle is checked: it cancels what was scheduled and schedules
		// nothing new.
		string off = HostRun.After(output, "press GameUI_Settings.OnNotificationsButtonPressed");
		Assert.Contains("Notifications cancelled", off);
		Assert.DoesNotContain("Notification scheduled", off);
		Assert.Contains("== StartScreen", HostRun.After(output, "state"));
		// The platform queue is empty afterwards as well, not just the log.
		Assert.Empty(NotificationServices.scheduledLocalNotifications);

		// Registering is asked once; switched off, nothing is scheduled on the next launch either.
		output = HostRun.Play(prefs, "seconds 10");
		Assert.DoesNotContain("Notifications registered", output);
		Assert.DoesNotContain("Notification scheduled", output);
	}

	[Fact]
	public void AnalyticsRecordsRunsSpendsAndPurchasesWithTheirValues()
	{
		string prefs = HostRun.NewPrefs();
		HostRun.Prepare(prefs, sd => { sd.RecordTutorialSkipped(); sd.Debug_ForceSetFuelLevel(0); });
		// Refuelling without coins opens the coin store: a pack is bought, then the refuel, then a run.
		HostRun.Play(prefs, "seconds 10", "press GameUI_StartScreen.OnTrainScreenButtonPressed", "seconds 2",
			"press CLdialog.OnButton1Pressed", "press TrainPanel.OnRefuelButtonPressed", "seconds 1", approve, "press GameUI_CoinStore.OnBuyButtonPressed 0",
			"seconds 1", "press CLdialog.OnButton1Pressed", "press GameUI_CoinStore.OnCloseButtonPressed", "seconds 1", "press TrainPanel.OnRefuelButtonPressed",
			"press GameUI_TrainScreen.OnTrainScreenCloseButtonPressed", "seconds 2", "swipe up", "seconds 22");
		List<string> events = Analytics.Events.Select(e => e.name + " " + string.Join(", ", e.data.Select(p => p.Key + "=" + p.Value))).ToList();
		// Exactly four events in this order: the coin pack, the coin refuel, the run's start and
		// its end.
		Assert.Equal(4, events.Count);
		// StartsWith, because more fields follow. Coin pack 0 is logged as 1000 coins bought at
		// full price.
		Assert.StartsWith("LIVE2_Purchase Coin Doublers Purchased=0, Coin Triplers Purchased=0, Disable Ads Purchased=0, Coins Purchased (Sale)=0, Coins Purchased (FP)=1000,", events[0]);
		// The refuel costs 20 coins, and since nothing was spent before, the lifetime total is
		// also 20.
		Assert.Equal("LIVE2_Spend Coins Spent=20, Purchase Type=Refuel, Item Purchased=Refuel Little Puffer, Lifetime Coins Spent=20", events[1]);
		Assert.StartsWith("LIVE2_Start Target Framerate=30", events[2]);
		Assert.EndsWith("Ground Type=Alpine", events[2]);
		// The run lasts 22 seconds after the swipe and scores 21 without using a continue.
		Assert.StartsWith("LIVE2_End Num Continues Used=0, Score=21, Coins Collected=3,", events[3]);
	}
}
