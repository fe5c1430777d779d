// Test helper: runs the host in-process on a typed script, as a player would type it, and returns what it printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class HostRun
{
	public static string NewPrefs()
	{
		return Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
	}

	// Command lines, with the test's own steps between them: an Action is an in-process call at that point, a
	// Func<bool> lets frames pass until it holds (at most 60 s); nested arrays are spliced in
	public static string Play(string prefs, params object[] steps)
	{
		StringWriter output = new StringWriter();
		int code = HostProgram.Run(new Script(steps), output, prefs);
		Assert.True(code == 0, output.ToString());
		return output.ToString();
	}

	// What each "screen" printed followed by the log up to the next one, in order (0 = the log before the first one)
	public static string[] Screens(string output)
	{
		return output.Split("> screen\n");
	}

	// Test setup through the game's own save data: a first launch, the change, then a save as the game makes one
	public static void Prepare(string prefs, Action<CLsaveData> change)
	{
		Play(prefs, "seconds 3");
		change(CLsaveData.GetInstance());
		CLsaveData.GetInstance().Save();
		UnityEngine.PlayerPrefs.Save();
	}

	// The player's answer to the videos that follow: watched to the end, or closed early
	public static string AdResult(bool finished)
	{
		return finished ? "ad watch" : "ad skip";
	}

	// The text printed after the last "> <command>" echo that matches the command
	public static string After(string output, string command)
	{
		int i = output.LastIndexOf("> " + command + "\n");
		return i < 0 ? "" : output.Substring(i);
	}

	class Script : TextReader
	{
		readonly Queue<object> steps;
		int waited;

		public Script(object[] steps)
		{
			this.steps = new Queue<object>(flatten(steps));
		}

		static IEnumerable<object> flatten(object[] steps)
		{
			return steps.SelectMany(s => s is object[] nested ? flatten(nested) : new[] { s });
		}

		public override string ReadLine()
		{
			while (steps.Count > 0 && !(steps.Peek() is string)) {
				if (steps.Peek() is Func<bool> until && !until() && waited++ < 1800) return "frames 1";
				waited = 0;
				if (steps.Dequeue() is Action action) action();
			}
			return steps.Count > 0 ? (string)steps.Dequeue() : null;
		}
	}
}
