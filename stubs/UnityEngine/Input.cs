// Stand-in for the Unity engine (UnityEngine): Input (touches, keys, mouse) fed by the host one frame at a time.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly List<Touch> fed = new List<Touch>(), touchesNow = new List<Touch>();
		static readonly List<KeyCode> fedKeys = new List<KeyCode>(), keysNow = new List<KeyCode>();
		static readonly Dictionary<int, Vector2> lastPosition = new Dictionary<int, Vector2>();
		static Vector2 s_mouse;

		public static bool multiTouchEnabled { get; set; } = true;
		public static int touchCount { get { return touchesNow.Count; } }
		public static Touch[] touches { get { return touchesNow.ToArray(); } }
		public static Touch GetTouch(int index) { return touchesNow[index]; }
		public static Vector3 mousePosition { get { return s_mouse; } }
		public static bool anyKeyDown { get { return keysNow.Count > 0 || GetMouseButtonDown(0); } }
		public static bool anyKey { get { return anyKeyDown || GetMouseButton(0); } }

		// Host: a touch for the next frame; deltaPosition is measured from the previous touch of the same finger.
		public static void FeedTouch(TouchPhase phase, Vector2 position, int fingerId = 0)
		{
			Vector2 last;
			Vector2 delta = phase != TouchPhase.Began && lastPosition.TryGetValue(fingerId, out last) ? position - last : Vector2.zero;
			lastPosition[fingerId] = position;
			if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled) lastPosition.Remove(fingerId);
			fed.Add(new Touch { fingerId = fingerId, position = position, deltaPosition = delta, phase = phase, tapCount = 1 });
		}

		// Host: a key pressed (down, held and released) during the next frame.
		public static void FeedKeyDown(KeyCode key) { fedKeys.Add(key); }

		public static bool GetKeyDown(KeyCode key) { return keysNow.Contains(key); }
		public static bool GetKey(KeyCode key) { return keysNow.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keysNow.Contains(key); }

		// Mouse button 0 follows the first touch of the frame.
		public static bool GetMouseButtonDown(int button) { return button == 0 && touchesNow.Count > 0 && touchesNow[0].phase == TouchPhase.Began; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && touchesNow.Count > 0 && (touchesNow[0].phase == TouchPhase.Ended || touchesNow[0].phase == TouchPhase.Canceled); }
		public static bool GetMouseButton(int button) { return button == 0 && touchesNow.Count > 0 && touchesNow[0].phase != TouchPhase.Ended && touchesNow[0].phase != TouchPhase.Canceled; }

		internal static void BeginFrame()
		{
			touchesNow.Clear();
			for (int i = 0; i < fed.Count; i++)
			{
				Touch t = fed[i];
				t.deltaTime = Time.unscaledDeltaTime;
				touchesNow.Add(t);
			}
			fed.Clear();
			keysNow.Clear();
			keysNow.AddRange(fedKeys);
			fedKeys.Clear();
			if (touchesNow.Count > 0) s_mouse = touchesNow[0].position;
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
			lastPosition.Clear();
			EndFrame();
			s_mouse = Vector2.zero;
		}
	}
}
