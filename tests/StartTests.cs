using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class StartTests
{
	// A first launch, the tutorial run played through (each tip dismissed), then mute toggled in Settings.
	static readonly string[] firstRunAndMute = new[] { "seconds 10", "tap" }
		.Concat(Enumerable.Repeat(new[] { "seconds 10", "press CLdialog.OnButton1Pressed" }, 8).SelectMany(l => l))
		.Concat(new[] { "seconds 10", "screen", "press GameUI_StartScreen.OnSettingsButtonPressed", "seconds 1",
			"press GameUI_Settings.OnMuteButtonPressed" }).ToArray();
	static readonly string[] launchAndSettings = { "seconds 10", "screen", "press GameUI_StartScreen.OnSettingsButtonPressed", "seconds 1", "screen" };

	[Fact]
	public void ProgressSurvivesARestartAndATamperedSaveIsReset()
	{
		string prefs = HostRun.NewPrefs();
		string first = HostRun.After(HostRun.Play(prefs, firstRunAndMute), "screen");
		Assert.Matches("moneyText: [1-9]", first);
		string money = first.Split('\n').First(l => l.Contains("moneyText"));

		string again = HostRun.Play(prefs, launchAndSettings);
		Assert.Contains("Load succeeded", again);
		Assert.Contains(money + "\n", again);
		Assert.Contains("settingsMuteButtonText: Mute: Yes", again);

		// Tampering: one stored number (after the first key) changed by one
		JsonObject saved = JsonNode.Parse(File.ReadAllText(prefs)).AsObject();
		string key = saved.Skip(1).First(p => p.Value.GetValueKind() == System.Text.Json.JsonValueKind.Number).Key;
		saved[key] = (int)saved[key] + 1;
		File.WriteAllText(prefs, saved.ToJsonString());
		string reset = HostRun.Play(prefs, launchAndSettings);
		Assert.Contains("Warning: Load failed - resetting", reset);
		Assert.Contains("GameUI_Game/moneyText: 0\n", reset);
		Assert.Contains("settingsMuteButtonText: Mute: No", reset);
		Assert.Same(GameManager.GetInstance().trainTypes.trainTypes[0], CLsaveData.GetInstance().currentTrain.trainType);
		Assert.Contains("Load succeeded", HostRun.Play(prefs, "seconds 1"));
	}

	// Back is ignored for the first 0.5 s of Settings, then closes it; on the start screen it quits the program.
	[Fact]
	public void BackClosesSettingsThenQuitsFromTheStartScreen()
	{
		string output = HostRun.Play(HostRun.NewPrefs(), "seconds 10", "press GameUI_StartScreen.OnSettingsButtonPressed",
			"back", "frames 1", "state", "seconds 1", "back", "seconds 1", "state", "back", "seconds 1", "state");
		Assert.Contains("> state\n== Settings\n", output);
		Assert.EndsWith("> state\n== StartScreen\n> back\n> seconds 1\nQUIT\nApplication.Quit\n", output);
	}

	[Fact]
	public void LosingFocusPausesAudioAndRegainingItRestoresIt()
	{
		string prefs = HostRun.NewPrefs();
		HostRun.Play(prefs, "seconds 10", "focus off");
		Assert.True(AudioListener.pause);
		HostRun.Play(prefs, "seconds 10", "focus off", "seconds 1", "focus on");
		Assert.False(AudioListener.pause);
		Assert.Equal(1f, AudioListener.volume);
	}

	// Reverse progress (Game: reversing) maps a falling distance onto 1..0; an input range may run either way.
	// Save times are Unix seconds.
	[Fact]
	public void RulesTheJobsRestOn()
	{
		Assert.Equal(0.25f, CLutil.MapRange_clamp(25, 30, 10, 0, 1), 4);
		Assert.Equal(0f, CLutil.MapRange_clamp(40, 30, 10, 0, 1));
		Assert.Equal(1f, CLutil.MapRange_clamp(5, 30, 10, 0, 1));
		Assert.Equal(0.75f, CLutil.MapRange_clamp(15, 10, 30, 1, 0), 4);
		Assert.InRange(CLutil.GetCurrentTimestamp() - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -1, 1);
	}
}
