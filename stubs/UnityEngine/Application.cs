// Stand-in for the Unity engine (UnityEngine): Application, Screen, QualitySettings and Debug.
using System;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public enum RuntimePlatform { Android = 11 }

	public static class Application
	{
		internal static NetworkReachability s_reachability;

		// The build's identity, as a player build reports it.
		public static string productName { get; private set; }
		public static string version { get; private set; }
		public static string unityVersion { get; private set; }
		public static string bundleIdentifier { get; private set; }

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static int targetFrameRate { get; set; }
		public static NetworkReachability internetReachability { get { return s_reachability; } }

		// Host: the app's files folder, set by the host.
		public static string persistentDataPath { get; set; }

		// Set by Quit(); the host stops when it sees it.
		public static bool isQuitRequested { get; private set; }

		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

		public static void Quit()
		{
			isQuitRequested = true;
			Debug.Log("Application.Quit");
		}

		static Application() { Reset(); }

		internal static void Reset()
		{
			productName = "Game";
			version = "1.0";
			unityVersion = "5.4.0f3";
			bundleIdentifier = "com.example.game";
			targetFrameRate = -1;
			s_reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			isQuitRequested = false;
		}
	}

	public static class Screen
	{
		public static int width { get; private set; }
		public static int height { get; private set; }
		public static float dpi { get { return 320f; } }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}

		static Screen() { Reset(); }
		internal static void Reset() { SetResolution(720, 1280, true); }
	}

	public static class QualitySettings
	{
		static int s_level;

		// Six levels, as in a new project's quality settings.
		public static int antiAliasing { get; set; }
		public static int GetQualityLevel() { return s_level; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_level = Mathf.Clamp(index, 0, 5); }

		static QualitySettings() { Reset(); }

		internal static void Reset()
		{
			s_level = 3;
			antiAliasing = 0;
		}
	}

	// Messages go to standard output: "text", "Warning: text", "Error: text"; null prints "Null".
	public static class Debug
	{
		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		public static void Log(object message) { Console.Out.WriteLine(Text(message)); }
		public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + Text(message)); }
		public static void LogError(object message) { Console.Out.WriteLine("Error: " + Text(message)); }
		public static void LogException(Exception exception) { Console.Out.WriteLine("Error: " + exception); }
	}
}
