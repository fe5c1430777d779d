using System.IO;
using Xunit;

public class LaunchTests
{
	[Fact]
	public void LaunchReachesTheStartScreen()
	{
		string output = HostRun.Play(HostRun.NewPrefs(), "seconds 10", "screen");
		Assert.Contains("SET STATE TO CheckingPerformance", output);
		Assert.Contains("== StartScreen", HostRun.After(output, "screen"));
	}
}
