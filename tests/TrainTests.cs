using UnityEngine;
using Xunit;

// The train on the laid track. Normal runs after a skipped tutorial; the tile layout follows from the engine's
// seeded Random, so the swipe times fit the first tiles of that layout.
public class TrainTests
{
	static string normalPlayer(System.Action<CLsaveData> change = null)
	{
		string prefs = HostRun.NewPrefs();
		HostRun.Prepare(prefs, sd => { sd.RecordTutorialSkipped(); if (change != null) change(sd); });
		return prefs;
	}

	[Fact]
	public void TrainTakesPassengersWhileItHasRoomAndDropsThemOffForCoins()
	{
		// Two groups of two on the right fill the train, a third group on the left is left behind, then a station
		string output = HostRun.Play(normalPlayer(), "seconds 10", "tap", "seconds 8.2", "swipe right", "seconds 2.3", "swipe up",
			"seconds 11.8", "screen", "swipe left", "seconds 4.5", "swipe up", "seconds 3.7", "swipe right", "seconds 0.5", "swipe up",
			"seconds 4", "screen", "seconds 4", "screen", "seconds 4");
		string[] screens = output.Split("> screen");
		Assert.Contains("passengersText: 2/4", screens[1]);
		Assert.Contains("passengersText: 4/4", screens[2]);
		Assert.Contains("passengersText: 0/4", screens[3]);
		Assert.Contains("moneyText: 14", screens[3]);
		Assert.Contains("Passengers Collected=4, Passengers Dropped Off=4, Passengers Disappointed=2", output);
	}

	[Fact]
	public void CoinsPayTimesTheMultiplierAndABoxGivesAPrizeSpin()
	{
		// Straight up: two coins and the box past the barge crossing, then the cow blocks the buffer
		string output = HostRun.Play(normalPlayer(sd => sd.SetTemporaryCoinMultiplier(2, 3600)), "seconds 10", "tap", "seconds 45", "screen");
		string end = HostRun.After(output, "screen");
		Assert.Contains("Coins collected: 4", end);
		Assert.Contains("spinButton/label: Prize spin!", end);
	}

	[Fact]
	public void SteeringIntoTheOwnTrainCrashesAndEndsAShortRun()
	{
		// Right, down and left again just ahead of the engine
		string output = HostRun.Play(normalPlayer(), "seconds 10", "tap", "seconds 7.4", "swipe right", "seconds 0.5", "swipe down",
			"seconds 0.7", "swipe left", "seconds 3", "screen");
		Assert.Contains("== GameOver_End", HostRun.After(output, "screen"));
		Assert.Contains("Score=10,", output);
		Assert.DoesNotContain("Can't move", output);
	}

	[Fact]
	public void ContinuingReversesTheTrainUntilGoAndTheRunGoesOn()
	{
		// Round the cows to a fence past score 50: the blocked buffer is reached twice, and the run continues twice
		string output = HostRun.Play(normalPlayer(sd => sd.AddMoney(100, true, false)), "seconds 10", "tap", "seconds 30.3", "swipe left",
			"seconds 0.4", "swipe up", "seconds 3.8", "swipe right", "seconds 0.4", "swipe up", "seconds 3", "swipe left", "seconds 0.5",
			"swipe up", "seconds 18", "screen", "press GameUI_GameOverContinue.OnContinueCoinsButtonPressed", "seconds 4", "screen",
			"press GameUI_Game.OnGoButtonPressed", "seconds 10", "screen", "press GameUI_GameOverContinue.OnContinueAdButtonPressed",
			"seconds 4", "press GameUI_Game.OnGoButtonPressed", "seconds 2", "swipe right", "seconds 1", "swipe up", "seconds 12.2", "screen");
		string[] screens = output.Split("> screen");
		Assert.Contains("continueCoinsText: Continue for 100 coins?", screens[1]);
		Assert.Contains("Continue_1 {Continue Outcome=Coins}", output);
		Assert.Contains("goButton/label: GO!", screens[2]);
		Assert.Contains("== GameOver_Continue", screens[3]);
		Assert.Contains("Continue_2 {Continue Outcome=WatchAd}", output);
		Assert.Contains("== Playing", screens[4]);
		Assert.Contains("distanceText: 76", screens[4]);
	}

	[Fact]
	public void TutorialShowsItsTipsAndAfterThreeCrashesOffersToSkip()
	{
		string prefs = HostRun.NewPrefs();
		string tip = "|screen|press CLdialog.OnButton1Pressed|seconds ";
		string output = HostRun.Play(prefs, ("seconds 10|tap|seconds 16.5" + tip + "17.5" + tip + "4.5" + tip + "13" + tip + "9.5" + tip + "5|screen").Split('|'));
		string[] screens = output.Split("> screen");
		Assert.Contains("Collect coins", screens[1]);
		Assert.Contains("pick them up", screens[2]);
		Assert.Contains("how many passengers", screens[3]);
		Assert.Contains("drop off your passengers", screens[4]);
		Assert.Contains("finished the tutorial", screens[5]);
		Assert.Contains("LIVE2_TutorialStart", output);
		Assert.Contains("LIVE2_TutorialEnd_Completed", output);
		Assert.Contains("== StartScreen", screens[6]);

		// A fresh player crashes three times: each fail asks again, then the skip button shows and skips to a normal run
		prefs = HostRun.NewPrefs();
		string fail = "tap|seconds 8|swipe left|seconds 14|screen|press CLdialog.OnButton1Pressed|seconds 2";
		output = HostRun.Play(prefs, ("seconds 10|" + fail + "|" + fail + "|" + fail
			+ "|screen|press GameUI_StartScreen.OnSkipTutorialButtonPressed|seconds 10|tap|seconds 2|state").Split('|'));
		screens = output.Split("> screen");
		Assert.Contains("Let's try that again", screens[3]);
		Assert.Equal(3, output.Split("LIVE2_TutorialStart").Length - 1);
		Assert.Equal(3, output.Split("LIVE2_TutorialEnd_Crashed").Length - 1);
		Assert.Contains("startScreenUI/skipTutorialButtonUI/label: Skip tutorial", screens[4]);
		Assert.Contains("LIVE2_TutorialSkipped {Tutorial Fails=3", output);
		Assert.Contains("== Playing", HostRun.After(output, "state"));
		Assert.False(Game.GetInstance().isTutorial);
	}
}
