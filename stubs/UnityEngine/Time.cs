// Stand-in for the Unity engine (UnityEngine): Time (advanced by Engine.Step).
namespace UnityEngine
{
	public static class Time
	{
		// Accumulated in double so that timers stay exact over long runs.
		internal static double s_time, s_unscaledTime;
		internal static float s_deltaTime, s_unscaledDeltaTime;
		static float s_timeScale = 1f;

		public static float deltaTime { get { return s_deltaTime; } }
		public static float unscaledDeltaTime { get { return s_unscaledDeltaTime; } }
		public static float time { get { return (float)s_time; } }
		public static float realtimeSinceStartup { get { return (float)s_unscaledTime; } }
		public static float timeSinceLevelLoad { get { return (float)s_time; } }		// one scene, loaded at the start
		public static float timeScale { get { return s_timeScale; } set { s_timeScale = value; } }

		internal static void Reset()
		{
			s_time = s_unscaledTime = 0;
			s_deltaTime = s_unscaledDeltaTime = 0;
			s_timeScale = 1f;
		}
	}
}
