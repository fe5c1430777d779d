// Test helper: runs the host in-process on a typed script, as a player would type it, and returns what it printed.
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class HostRun
{
	public static string NewPrefs()
	{
		return Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
	}

	public static string Play(string prefs, params string[] lines)
	{
		StringWriter output = new StringWriter();
		int code = HostProgram.Run(new StringReader(string.Join("\n", lines)), output, prefs);
		Assert.True(code == 0, output.ToString());
		return output.ToString();
	}

	// Test setup through the game's own save data: a first launch, the change, then a save as the game makes one
	public static void Prepare(string prefs, Action<CLsaveData> change)
	{
		Play(prefs, "seconds 3");
		change(CLsaveData.GetInstance());
		CLsaveData.GetInstance().Save();
		UnityEngine.PlayerPrefs.Save();
	}

	// The text printed after the last "> <command>" echo that matches the command
	public static string After(string output, string command)
	{
		int i = output.LastIndexOf("> " + command + "\n");
		return i < 0 ? "" : output.Substring(i);
	}
}
