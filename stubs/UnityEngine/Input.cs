// Stand-in for the Unity engine (UnityEngine): Input (touches and keys) fed by the host one frame at a time.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Ended, Canceled }

	public enum KeyCode { Escape = 27 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly List<Touch> fed = new List<Touch>(), touchesNow = new List<Touch>();
		static readonly List<KeyCode> fedKeys = new List<KeyCode>(), keysNow = new List<KeyCode>();

		public static int touchCount { get { return touchesNow.Count; } }
		public static Touch GetTouch(int index) { return touchesNow[index]; }
		public static bool GetKeyDown(KeyCode key) { return keysNow.Contains(key); }

		// Host: a touch of finger 0 for the next frame.
		public static void FeedTouch(TouchPhase phase, Vector2 position) { fed.Add(new Touch { position = position, phase = phase }); }

		// Host: a key pressed during the next frame.
		public static void FeedKeyDown(KeyCode key) { fedKeys.Add(key); }

		internal static void BeginFrame()
		{
			touchesNow.Clear();
			touchesNow.AddRange(fed);
			fed.Clear();
			keysNow.Clear();
			keysNow.AddRange(fedKeys);
			fedKeys.Clear();
		}

		internal static void EndFrame()
		{
			touchesNow.Clear();
			keysNow.Clear();
		}

		internal static void Reset()
		{
			fed.Clear();
			fedKeys.Clear();
			EndFrame();
		}
	}
}
