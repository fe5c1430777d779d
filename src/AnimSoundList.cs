/*
 * Plays a list of configured sounds in order, one per call, wrapping back to the first after the
 * last.
 */
using UnityEngine;

public class AnimSoundList : MonoBehaviour
{
	[System.Serializable]
	public struct AnimSound
	{
		public bool stopBeforePlaying;
		public AudioClip clip;
		public bool loop;
	}

	public AnimSound[] sounds;

	// ===== Runtime vars =====
	public AudioSource audioSource; //if audioSource is null, will fall back to own AudioSource, then the UI audio source
	private int lastSoundNum;
	// ========================

	void Start()
	{
		// Starting at -1 makes the first call play index 0.
		lastSoundNum = -1;
		if( audioSource == null )
		{
			audioSource = GetComponent<AudioSource>();
		}
		if( audioSource == null )
		{
			audioSource = Game.GetInstance().uiAudioSource;
		}
	}

	private void PlaySound()
	{
		if( sounds.Length <= 0 || audioSource == null )
		{
			return;
		}

		// With 3 sounds the indices go 0, 1, 2, 0; the index still advances when a clip is null.
		int soundNum = (lastSoundNum + 1) % sounds.Length;

		AnimSound sound = sounds[soundNum];
		if( sound.stopBeforePlaying ) audioSource.Stop();
		if( sound.clip != null )
		{
			// Looping sounds replace the source's clip and keep playing; the others play once over
			// whatever is already playing.
			if( sound.loop )
			{
				audioSource.loop = true;
				audioSource.clip = sound.clip;
				audioSource.Play();
			}
			else
			{
				audioSource.PlayOneShot( sound.clip );
			}
		}

		lastSoundNum = soundNum;
	}
}
