// The HUD, the continue and end screens, and the dialogs, played through the host as a player would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test makes a fresh prefs file, seeds its save data through HostRun.Prepare and drives the
/// game with play, whose steps are strings, Func&lt;bool&gt; waits, Action hooks and nested step
/// arrays; the assertions search the text of the "screen" snapshots that screensOf splits out.
/// </summary>
public class HudTests
{
	// The player steers by eye: a turn is swiped once the track end has entered the cell before the one at x (or z)
	static Func<bool> nearX(float x) { return () => Game.GetInstance().currentDirection != Game.e_direction.Up && Mathf.Abs(Game.GetInstance().trackList.GetBufferPos().x - x) <= 2.5f; }
	/// <summary>
	/// nearZ holds only while heading Up and from 2.5 short of the given z on, so nearZ(15) holds
	/// from z 12.5; nearX holds only off Up and within 2.5 on either side, so nearX(-6) covers x
	/// from -8.5 to -3.5.
	/// </summary>
	static Func<bool> nearZ(float z) { return () => Game.GetInstance().currentDirection == Game.e_direction.Up && Game.GetInstance().trackList.GetBufferPos().z >= z - 2.5f; }
	/// <summary>
	/// until returns its argument unchanged and only marks a wait that is not tied to a turn.
	/// </summary>
	static Func<bool> until(Func<bool> condition) { return condition; }

	// A run from launch: 4 passengers and a coin, a drop-off at a station, two tunnels and a maze, then a crash at 105
	static readonly object[] toCoin = { "seconds 10", "swipe up", nearZ(15), "swipe left", nearX(-6), "swipe up", nearZ(41), "swipe left", nearX(-10), "swipe up",
		until(() => Game.GetInstance().moneyCollectedThisGame > 0) };
	/// <summary>
	/// Picks up where toCoin stops and waits until more than 1 has been collected this game, which
	/// the station drop-off brings.
	/// </summary>
	static readonly object[] toStation = { nearZ(81), "swipe right", nearX(0), "swipe up", nearZ(89), "swipe left", nearX(-4), "swipe up", nearZ(97), "swipe right",
		until(() => Game.GetInstance().moneyCollectedThisGame > 1) };
	/// <summary>
	/// Ends once gameState leaves Playing, so whatever steps follow run start at the crash.
	/// </summary>
	static readonly object[] toCrash = { nearX(0), "swipe up", nearZ(105), "swipe right", nearX(2), "swipe up", nearZ(159), "swipe left", nearX(0), "swipe up",
		nearZ(167), "swipe left", nearX(-2), "swipe up", until(() => Game.GetInstance().gameState != Game.e_gameState.Playing) };
	/// <summary>
	/// The three stages go to play as nested arrays in this order, while HudFollowsTheRun passes
	/// them separately so it can snapshot between them.
	/// </summary>
	static readonly object[] run = { toCoin, toStation, toCrash };

	[Fact]
	public void HudFollowsTheRun()
	{
		string prefs = HostRun.NewPrefs();
		HostRun.Prepare(prefs, sd => sd.RecordTutorialSkipped());
		// One snapshot per stage: screens[0] after the first coin, screens[1] after the station,
		// screens[2] after the crash.
		string[] screens = screensOf(play(prefs, toCoin, "screen", toStation, "screen", toCrash, "screen"));
		// The trailing newline pins the value to exactly 1, so a count of 10 or more cannot pass.
		Assert.Contains("GameUI_Game/moneyText: 1\n", screens[0]);
		Assert.Contains("GameUI_Game/passengersText: 2/4", screens[0]);
		Assert.Contains("GameUI_Risers/risersContainer/prefab_text_riser(Clone): $1", screens[0]);
		Assert.Contains("GameUI_Game/passengersText: 3/4", screens[1]);
		Assert.Contains("GameUI_Risers/risersContainer/prefab_text_riser(Clone): $3", screens[1]);
		// distanceText must rise strictly across the three snapshots, and moneyText must rise
		// between the station and the crash.
		Assert.True(number(screens[0], "distanceText") < number(screens[1], "distanceText") && number(screens[1], "distanceText") < number(screens[2], "distanceText"));
		Assert.True(number(screens[1], "moneyText") < number(screens[2], "moneyText"));
	}

	// With the turn buttons chosen in Settings a turn is relative to the heading: right from up, then left twice
	[Fact]
	public void TurnButtonsTurnRelativeToTheHeading()
	{
		string prefs = HostRun.NewPrefs();
		HostRun.Prepare(prefs, sd => sd.RecordTutorialSkipped());
		List<Game.e_direction> headings = new List<Game.e_direction>();
		// Records the heading once each button press has had a second to take effect.
		Action look = () => headings.Add(Game.GetInstance().currentDirection);
		// Settings, the controls option and back switch to turn buttons before the tap starts the
		// run; starting from Up, right gives Right, left from Right gives Up, and left again gives
		// Left.
		play(prefs, "seconds 10", "press GameUI_StartScreen.OnSettingsButtonPressed", "seconds 1", "press GameUI_Settings.OnControlsButtonPressed",
			"back", "seconds 3", "tap", "seconds 3", "press GameUI_Game.OnTurnRightButtonPressed", "seconds 1", look,
			"press GameUI_Game.OnTurnLeftButtonPressed", "seconds 1", look, "press GameUI_Game.OnTurnLeftButtonPressed", "seconds 1", look);
		Assert.Equal(new[] { Game.e_direction.Right, Game.e_direction.Up, Game.e_direction.Left }, headings);
	}

	[Fact]
	public void PauseCountsDownBeforePlayGoesOn()
	{
		string prefs = HostRun.NewPrefs();
		HostRun.Prepare(prefs, sd => sd.RecordTutorialSkipped());
		// The back key during play pauses; the pause button then resumes through a countdown
		// snapshotted at 3, 2 and 1 one second apart, and play shows again 1.1 seconds later.
		string[] screens = screensOf(play(prefs, "seconds 10", "swipe up", "seconds 3", "back", "seconds 1", "screen", "seconds 2", "screen",
			"press GameUI_Game.OnPauseButtonPressed", "frames 1", "screen", "seconds 1", "screen", "seconds 1", "screen", "seconds 1.1", "screen", "seconds 2", "screen"));
		Assert.Contains("== Paused", screens[0]);
		Assert.Contains("GameUI_Pause/pauseBackground/versionText:", screens[0]);
		// Two seconds apart while paused, the distance stays the same.
		Assert.Equal(number(screens[0], "distanceText"), number(screens[1], "distanceText"));
		Assert.Contains("GameUI_AboutToContinue/aboutToContinueUI/aboutToContinueText: 3", screens[2]);
		Assert.Contains("aboutToContinueText: 2", screens[3]);
		Assert.Contains("aboutToContinueText: 1", screens[4]);
		Assert.Contains("== Playing", screens[5]);
		Assert.DoesNotContain("aboutToContinueText", screens[5]);
		// Against the paused value, the distance has grown once play goes on.
		Assert.True(number(screens[6], "distanceText") > number(screens[1], "distanceText"));
	}

	[Fact]
	public void ContinueForCoinsReversesUntilGo()
	{
		string prefs = HostRun.NewPrefs();
		// The 100 extra coins pay the 100-coin continue that the screen offers.
		HostRun.Prepare(prefs, sd => { sd.RecordTutorialSkipped(); sd.AddMoney(100, true, false); });
		// The wait ends when goButton is active; by then the state is Playing with the GO label
		// shown, and pressing GO removes it within a second.
		string[] screens = screensOf(play(prefs, run, "seconds 3", "screen", "press GameUI_GameOverContinue.OnContinueCoinsButtonPressed",
			until(() => Game.GetInstance().gameUI_game.goButton.activeSelf), "screen", "press GameUI_Game.OnGoButtonPressed", "seconds 1", "screen"));
		Assert.Contains("== GameOver_Continue", screens[0]);
		Assert.Contains("GameUI_GameOverContinue/continueAdAnimator/adButton/label: Watch a video to continue", screens[0]);
		Assert.Contains("GameUI_GameOverContinue/continueCoinsAnimator/continueCoinsText: Continue for 100 coins?", screens[0]);
		Assert.Contains("GameUI_GameOverContinue/gameOverContinueUI/continueCountdownText: 10", screens[0]);
		Assert.Contains("== Playing", screens[1]);
		Assert.Contains("GameUI_Game/goButton/label: GO!", screens[1]);
		// Continuing costs exactly 100: moneyText after the continue is the crash-time value less
		// 100.
		Assert.Equal(number(screens[0], "moneyText") - 100, number(screens[1], "moneyText"));
		Assert.Contains("== Playing", screens[2]);
		Assert.DoesNotContain("GO!", screens[2]);
	}

	// Too few coins open the coin store; offline no network has a video, so a dialog says so and the countdown waits for
	// it; then the countdown ends the run
	[Fact]
	public void ContinueOpensTheCoinStoreOrSaysThereIsNoVideoAndTimesOut()
	{
		string prefs = HostRun.NewPrefs();
		HostRun.Prepare(prefs, sd => sd.RecordTutorialSkipped());
		// With the 100-coin price that ContinueForCoinsReversesUntilGo checks, "You need $85 more"
		// means this run ended holding 15.
		string[] screens = screensOf(play(prefs, run, "seconds 3", "press GameUI_GameOverContinue.OnContinueCoinsButtonPressed", "seconds 1", "screen",
			"press GameUI_CoinStore.OnCloseButtonPressed", "seconds 1", "online off", "press GameUI_GameOverContinue.OnContinueAdButtonPressed",
			"seconds 3", "screen", "press CLdialog.OnButton1Pressed", "seconds 1", "screen", "back", "frames 2", "screen", "seconds 11", "screen"));
		Assert.Contains("GameUI_CoinStore/coinStoreUI/subtitleText: You need $85 more", screens[0]);
		Assert.Contains("bodyText: No videos available", screens[1]);
		// Three seconds after the ad button the countdown still reads 10 because the dialog is
		// open; one second after closing it, it reads 9.
		Assert.Contains("continueCountdownText: 10", screens[1]);
		Assert.Contains("continueCountdownText: 9", screens[2]);
		Assert.DoesNotContain("bodyText", screens[2]);
						Assert.Contains("continueCountdownText: 7", screens[3]);
		// The eleven seconds that follow outlast the countdown, which ends the run.
		Assert.Contains("== GameOver_End", screens[4]);
	}

	// The back key answers the "did not finish" dialog
	[Fact]
	public void AnUnfinishedAdEndsTheRunAndDisableAdsMakesContinuingFree()
	{
		string prefs = HostRun.NewPrefs();
		HostRun.Prepare(prefs, sd => sd.RecordTutorialSkipped());
		// AdResult(false) comes before the ad button so the video reports unfinished; the
		// ads-disabled button is pressed while hidden, and play writes an error to the output and
		// carries on rather than stopping.
		string output = play(prefs, run, "seconds 3", HostRun.AdResult(false), "press GameUI_GameOverContinue.OnContinueAdsDisabledButtonPressed",
			"press GameUI_GameOverContinue.OnContinueAdButtonPressed", "seconds 1", "screen", "back", "seconds 1", "screen");
		string[] screens = screensOf(output);
		Assert.Contains("error: the button of GameUI_GameOverContinue.OnContinueAdsDisabledButtonPressed is not on screen", output);
		Assert.Contains("bodyText: The video did not finish, so there is no reward.", screens[0]);
		Assert.Contains("== GameOver_End", screens[1]);

		// Disable-ads bought in the store: a free continue replaces both offers; in French, the language chosen earlier
		prefs = HostRun.NewPrefs();
		// A new prefs file starts the second part; the language set here makes the later screens
		// French.
		HostRun.Prepare(prefs, sd => { sd.RecordTutorialSkipped(); PlayerPrefs.SetString("Language", "fr"); });
		// ApproveNextPurchase runs just before the store's disable-ads button so that the purchase
		// goes through; the next play on the same prefs shows it was kept.
		play(prefs, "seconds 10", "press GameUI_StartScreen.OnSettingsButtonPressed", "seconds 1", "press GameUI_Settings.OnDisableAdsButtonPressed",
			"press CLdialog.OnButton2Pressed", "seconds 2", (Action)UnityEngine.Purchasing.UnityPurchasing.ApproveNextPurchase, "press GameUI_Store.OnDisableAdsButtonPressed", "seconds 1");
		string[] free = screensOf(play(prefs, run, "seconds 3", "screen", "press GameUI_GameOverContinue.OnContinueAdsDisabledButtonPressed", "seconds 1", "screen"));
		Assert.Contains("continueTextAnimator/text: Continuer ?", free[0]);
		Assert.Contains("continueAdsDisabledAnimator/freeButton/label: Continuer gratuitement", free[0]);
		Assert.DoesNotContain("Regarder une vidéo", free[0]);
		Assert.DoesNotContain("continueCoinsText", free[0]);
		Assert.Contains("== Playing", free[1]);
	}

	// 121 of the 125 passengers for the first unlock were dropped off in earlier games
	[Fact]
	public void EndOfRunShowsResultsAndLeadsOn()
	{
		string prefs = HostRun.NewPrefs();
		// The 121 dropped off earlier plus the 4 of this run reach the 125 of the first unlock, so
		// Desert unlocks and the Ice objective counts again from 0 of 175.
		HostRun.Prepare(prefs, sd => { sd.RecordTutorialSkipped(); sd.ProcessUnlocks(121, out int unlockedID); });
		// The 17 seconds outlast the 10-second continue countdown, so the end screen shows; the
		// album and back return to the same results, and restart leads to the start screen.
		string[] screens = screensOf(play(prefs, run, "seconds 17", "screen", "press GameUI_GameOverEnd.OnAlbumButtonPressed", "seconds 2", "screen",
			"back", "seconds 3", "screen", "press GameUI_GameOverEnd.OnRestartButtonPressed", "seconds 10", "screen"));
		Assert.Contains("== GameOver_End", screens[0]);
		Assert.Contains("GameUI_GameOverEnd/gameOverEndUI/resultsAnimator/distanceResultText: Distance: 105", screens[0]);
		Assert.Contains("passengersResultText: Passengers dropped off: 4", screens[0]);
		Assert.Contains("newBestText: New best!", screens[0]);
		Assert.Contains("GameUI_Game/bestDistanceText: Best: 105", screens[0]);
		Assert.Contains("unlockText: Unlocked: Desert!", screens[0]);
		Assert.Contains("objectiveText: Drop off 175 passengers to unlock Ice: 0/175", screens[0]);
		Assert.Contains("== Album", screens[1]);
		Assert.Contains("== GameOver_End", screens[2]);
		Assert.Contains("distanceResultText: Distance: 105", screens[2]);
		Assert.Contains("== StartScreen", screens[3]);
		Assert.DoesNotContain("GameOverEnd", screens[3]);
		Assert.DoesNotContain("distanceText", screens[3]);
	}

	// A run past 50 offers Share: the share sheet gets the score text, the share URL and the picture, which the next game
	// drops; a run of 10 offers no Share
	[Fact]
	public void ShareSendsTheRunsPictureAndTheNextGameDropsIt()
	{
		string prefs = HostRun.NewPrefs();
		// The picture sits beside the prefs file and is deleted first, so only a picture written
		// during this run can satisfy the check made in the share step.
		string picture = Path.Combine(Path.GetDirectoryName(prefs), "screenshot.png");
		File.Delete(picture);
		HostRun.Prepare(prefs, sd => sd.RecordTutorialSkipped());
		bool shared = false;
		// The Action runs right after the share press and records whether the picture exists at
		// that moment; after restart it must be gone.
		string output = play(prefs, run, "seconds 17", "screen", "press GameUI_GameOverEnd.OnShareButtonPressed", (Action)(() => shared = File.Exists(picture)),
			"press GameUI_GameOverEnd.OnRestartButtonPressed", "seconds 10");
		// The newline after Share pins the label to exactly Share.
		Assert.Contains("buttonsAnimator/shareButton/label: Share\n", output);
		Assert.Contains("text \"I went 105! http://www.game-share.example\", file file://" + picture + "\n", output);
		Assert.True(shared);
		Assert.False(File.Exists(picture));

		prefs = HostRun.NewPrefs();
		HostRun.Prepare(prefs, sd => sd.RecordTutorialSkipped());
		// A tap starts the run and three quick swipes end it at distance 10; HostRun.After keeps
		// the output from the "screen" step on, so the checks see the end screen.
		string shortRun = HostRun.After(play(prefs, "seconds 10", "tap", "seconds 7.4", "swipe right", "seconds 0.5", "swipe down", "seconds 0.7",
			"swipe left", "seconds 8", "screen"), "screen");
		// The newline keeps 10 from matching a longer distance such as 105.
		Assert.Contains("distanceResultText: Distance: 10\n", shortRun);
		Assert.Contains("restartButton", shortRun);
		Assert.DoesNotContain("shareButton", shortRun);
	}

	// After a first game; the back key is used up (not quitting) while the second dialog is still being written out
	[Fact]
	public void StartScreenButtonsTutorialBlocksStartingUntilDismissed()
	{
		string prefs = HostRun.NewPrefs();
		HostRun.Prepare(prefs, sd => { sd.RecordTutorialSkipped(); sd.RecordEndResult(40, 0, 0, 0); });
		// A swipe on the start screen raises a tip instead of starting; after button 1 a second
		// swipe raises the next tip, back a second later is spent on it, and after 3 seconds
		// another back closes it so the next swipe starts play.
		string[] screens = screensOf(play(prefs, "seconds 10", "swipe up", "seconds 1", "screen", "press CLdialog.OnButton1Pressed", "swipe up", "seconds 1", "back",
			"frames 1", "screen", "seconds 3", "back", "seconds 1", "swipe up", "seconds 1", "screen"));
		Assert.Contains("== StartScreen", screens[0]);
		Assert.Contains("bodyText: Tap here to choose where to ride.", screens[0]);
		Assert.Contains("== StartScreen", screens[1]);
		Assert.Contains("bodyText: Tap here to see your", screens[1]);
		Assert.Contains("== Playing", screens[2]);
	}

	// A player with 9 games behind them (and the start screen's tips seen): this run crosses a river by barge and crashes at 85
	static readonly object[] ninthGameRun = { "seconds 10", "swipe up", nearZ(49), "swipe right", nearX(2), "swipe up", nearZ(117), "swipe left", nearX(-4), "swipe up",
		nearZ(145), "swipe right", nearX(-2), "swipe up", until(() => Game.GetInstance().gameState != Game.e_gameState.Playing) };

	/// <summary>
	/// Nine finished games of 110 each, with tips 202 and 203 marked seen; both tests below play
	/// ninthGameRun on this prefs file.
	/// </summary>
	static void prepareNineGames(string prefs)
	{
		HostRun.Prepare(prefs, sd => {
			sd.RecordTutorialSkipped();
			for (int i = 0; i < 9; i++) sd.RecordEndResult(110, 0, 0, 0);
			sd.Refuel(sd.currentTrain);
			sd.Repair(sd.currentTrain);
			sd.SetSeenTip(202);
			sd.SetSeenTip(203);
		});
	}

	[Fact]
	public void RatingDialogAfterEnoughPlayIsAnsweredAndSaved()
	{
		string prefs = HostRun.NewPrefs();
		prepareNineGames(prefs);
		// Five stars lead to the 4-5 star stage, whose accept button opens the store page through
		// OpenURL and closes the dialog.
		string output = play(prefs, ninthGameRun, "seconds 15", "screen", "press CLratingDialog.OnRatingButtonPressed 5", "screen",
			"press CLratingDialog.OnRateAcceptButtonPressed", "frames 1", "screen");
		string[] screens = screensOf(output);
		Assert.Contains("prefab_rating_dialog(Clone)/stage1UI/text: Enjoying the ride?", screens[0]);
		Assert.Contains("prefab_rating_dialog(Clone)/stage2UI_45star/text: Great! Would you rate us on the store?", screens[1]);
		Assert.Contains("OpenURL: market://details?id=", output);
		Assert.DoesNotContain("prefab_rating_dialog", screens[2]);
		// A further play on the same prefs file comes before ratingStatus is read, so the check
		// sees the status after a new start from that file.
		play(prefs, "seconds 3");
		Assert.Equal(CLsaveData.e_ratingStatus.High_Rated, CLsaveData.GetInstance().ratingStatus);
	}

	// Offline there is no rating prompt: the game's tip shows instead, and its time is saved so it waits 30 minutes
	[Fact]
	public void OfflineATipShowsInsteadAndIsRemembered()
	{
		string prefs = HostRun.NewPrefs();
		prepareNineGames(prefs);
		// online off comes before the run, so after it the tip dialog appears where the rating
		// dialog would.
		string[] screens = screensOf(play(prefs, "online off", ninthGameRun, "seconds 15", "screen", "press CLdialog.OnButton1Pressed", "frames 1", "screen"));
		Assert.Contains("bodyText: Pick up passengers and drop them off at stations.", screens[0]);
		Assert.DoesNotContain("rating", screens[0]);
		Assert.DoesNotContain("bodyText", screens[1]);
		play(prefs, "seconds 3");
		// A time since tip 101 between 0 and 60 shows that its time was recorded during the run
		// just played.
		Assert.InRange(CLsaveData.GetInstance().GetTimeSinceLastSeenTip(101), 0, 60);
	}

	static string[] screensOf(string output)
	{
		// Skip(1) drops the first piece, so screens[0] is the first "screen" step of the call.
		return HostRun.Screens(output).Skip(1).ToArray();
	}

	static int number(string screen, string field)
	{
		// The leading slash anchors the name to a path segment, so distanceText does not match
		// bestDistanceText, and only plain digits are taken: "GameUI_Game/distanceText: 57" gives
		// 57; when the field is absent, int.Parse throws and the test fails.
		return int.Parse(Regex.Match(screen, "/" + field + ": (\\d+)").Groups[1].Value);
	}

	static string play(string prefs, params object[] steps)
	{
		// Hands the prefs file and steps to HostRun.Play and returns the output string that the
		// tests split and search.
		return HostRun.Play(prefs, steps);
	}
}
