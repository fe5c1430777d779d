// Stand-in for the Unity engine (UnityEngine): Time (advanced by Engine.Step).
namespace UnityEngine
{
	public static class Time
	{
		// Accumulated in double so that timers stay exact over long runs.
		internal static double s_time, s_unscaledTime, s_levelTime;
		internal static float s_deltaTime, s_unscaledDeltaTime;
		internal static int s_frameCount;
		static float s_timeScale = 1f;

		public static float deltaTime { get { return s_deltaTime; } }
		public static float unscaledDeltaTime { get { return s_unscaledDeltaTime; } }
		public static float smoothDeltaTime { get { return s_deltaTime; } }
		public static float time { get { return (float)s_time; } }
		public static float unscaledTime { get { return (float)s_unscaledTime; } }
		public static float realtimeSinceStartup { get { return (float)s_unscaledTime; } }
		public static float timeSinceLevelLoad { get { return (float)s_levelTime; } }
		public static int frameCount { get { return s_frameCount; } }
		public static float timeScale { get { return s_timeScale; } set { s_timeScale = value; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get { return (float)s_time; } }
		public static float maximumDeltaTime { get; set; } = 1f / 3f;

		internal static void Reset()
		{
			s_time = s_unscaledTime = s_levelTime = 0;
			s_deltaTime = s_unscaledDeltaTime = 0;
			s_frameCount = 0;
			s_timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
