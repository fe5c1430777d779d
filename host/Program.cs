// Host: plays the Unity engine's part as a console program. Commands come from standard input, one per line;
// PlayerPrefs live in playerprefs.json in the current folder unless --prefs FILE is given.
using System;
using System.IO;

public static class Program
{
	public static int Main(string[] args)
	{
		string prefsFile = "playerprefs.json";
		for (int i = 0; i < args.Length - 1; i++)
			if (args[i] == "--prefs") prefsFile = args[i + 1];
		return HostProgram.Run(Console.In, Console.Out, Path.GetFullPath(prefsFile));
	}
}
