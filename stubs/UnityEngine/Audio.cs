// Stand-in for the Unity engine (UnityEngine): AudioClip, AudioSource and AudioListener (no sound; state only).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public AudioClip() { }

		// Host: a placeholder clip.
		public AudioClip(string name, float length = 0f)
		{
			this.name = name;
			this.length = length;
		}

		public float length { get; private set; }
		public int frequency { get; private set; } = 44100;
		public int channels { get; private set; } = 1;
		public int samples { get { return (int)(length * frequency); } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip(name, frequency > 0 ? lengthSamples / (float)frequency : 0f) { channels = channels, frequency = frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		bool m_playing;
		double m_startedAt;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool ignoreListenerPause { get; set; }
		public float spatialBlend { get; set; }

		// Host-facing record of the last clip started by Play or PlayOneShot.
		public AudioClip lastPlayed { get; private set; }

		// A non-looping clip with a known length stops playing once that much unscaled time has passed.
		public bool isPlaying
		{
			get { return m_playing && (loop || clip == null || clip.length <= 0 || Time.s_unscaledTime - m_startedAt < clip.length); }
		}

		public void Play()
		{
			m_playing = true;
			m_startedAt = Time.s_unscaledTime;
			lastPlayed = clip;
		}

		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { Play(); }
		public void Stop() { m_playing = false; }
		public void Pause() { m_playing = false; }
		public void UnPause() { m_playing = true; }
		public void PlayOneShot(AudioClip clip) { lastPlayed = clip; }
		public void PlayOneShot(AudioClip clip, float volumeScale) { lastPlayed = clip; }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) { }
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
