using UnityEngine;
using Xunit;

public class LaunchTests
{
	// Loading checks the frame rate (the host steps 30 frames a second), saves the pick, builds the first stretch
	// of track and ground and ends on the start screen.
	[Fact]
	public void LaunchReachesTheStartScreen()
	{
		string output = HostRun.Play(HostRun.NewPrefs(), "seconds 10", "screen");
		Assert.Contains("SET STATE TO CheckingPerformance", output);
		Assert.Contains("SET TO 30FPS, FULL RES, QUALITY", output);
		Assert.Equal(30, CLsaveData.GetInstance().perfSettingsFrameRate);
		Assert.Equal(CLsaveData.GetInstance().perfSettingsQualityLevel, QualitySettings.GetQualityLevel());
		Assert.Equal(2, Game.GetInstance().trackList.GetTrackEndZ(), 3);
		Assert.NotEmpty(Object.FindObjectsOfType<Ground>());
		Assert.StartsWith("> screen\n== StartScreen\nGameUI_Game/moneyText: 0\n", HostRun.After(output, "screen"));
	}
}
