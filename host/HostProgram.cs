// Host: plays the Unity engine's part: builds the scene, runs the command loop over the frames, saves PlayerPrefs
// on the way out as Unity does on quit. Debug.Log goes to the given output for the length of the run.
using System;
using System.IO;
using UnityEngine;

public static class HostProgram
{
	public static int Run(TextReader input, TextWriter output, string prefsFile)
	{
		TextWriter console = Console.Out;
		Console.SetOut(output);
		try {
			SceneBuilder.Build(prefsFile);
			new Commands(output).Run(input);
			PlayerPrefs.Save();
			return 0;
		} catch (Exception e) {
			output.WriteLine("Error: " + e);
			return 1;
		} finally {
			output.Flush();
			Console.SetOut(console);
		}
	}
}
