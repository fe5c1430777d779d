// Stand-in for the Unity engine (UnityEngine): AudioClip, AudioSource and AudioListener (no sound; state only).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		// Host: a placeholder clip.
		public AudioClip(string name) { this.name = name; }
	}

	// Nothing is heard: the settings are kept and the last clip started is noted.
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool ignoreListenerPause { get; set; }

		// Host-facing: the last clip started by Play or PlayOneShot.
		public AudioClip lastPlayed { get; private set; }

		public void Play() { lastPlayed = clip; }
		public void Stop() { }
		public void PlayOneShot(AudioClip clip) { lastPlayed = clip; }
	}

	public class AudioListener : Behaviour
	{
		public static bool pause { get; set; }
		public static float volume { get; set; } = 1f;

		internal static void Reset()
		{
			pause = false;
			volume = 1f;
		}
	}
}
