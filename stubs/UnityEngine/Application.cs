// Stand-in for the Unity engine (UnityEngine): Application, Screen, QualitySettings and Debug.
using System;
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
	}

	public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Portuguese = 28, Spanish = 34, Unknown = 42 }

	public static class Application
	{
		internal static NetworkReachability s_reachability;

		// Host-settable identity strings.
		public static string productName { get; set; }
		public static string companyName { get; set; }
		public static string version { get; set; }
		public static string unityVersion { get; set; }
		public static string bundleIdentifier { get; set; }
		public static string persistentDataPath { get; set; }
		public static SystemLanguage systemLanguage { get; set; }

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isMobilePlatform { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; }
		public static NetworkReachability internetReachability { get { return s_reachability; } }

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
			companyName = "Company";
			version = "1.0";
			unityVersion = "5.4.0f3";
			bundleIdentifier = "com.example.game";
			persistentDataPath = Path.Combine(Path.GetTempPath(), "game-data");
			systemLanguage = SystemLanguage.English;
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
		public static bool fullScreen { get; set; }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}

		static Screen() { Reset(); }
		internal static void Reset() { SetResolution(720, 1280, true); }
	}

	public static class QualitySettings
	{
		static int s_level;

		public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
		public static int antiAliasing { get; set; }
		public static int vSyncCount { get; set; }
		public static int GetQualityLevel() { return s_level; }
		public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_level = Mathf.Clamp(index, 0, names.Length - 1); }

		static QualitySettings() { Reset(); }

		internal static void Reset()
		{
			s_level = 3;
			antiAliasing = 0;
			vSyncCount = 0;
		}
	}

	// Messages go to standard output: "text", "Warning: text", "Error: text"; null prints "Null".
	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		public static void Log(object message) { Console.Out.WriteLine(Text(message)); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + Text(message)); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.Out.WriteLine("Error: " + Text(message)); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Console.Out.WriteLine("Error: " + exception); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

		public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) LogError(message); }

		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
	}
}
