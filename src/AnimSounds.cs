/*
 * Plays one clip per call from a list, chosen either in order or at random, optionally stopping
 * the source first.
 */
using UnityEngine;

public class AnimSounds : MonoBehaviour
{
	public enum e_method
	{
		Sequential = 0,
		Random
	}

	public e_method method;
	public AudioClip[] clips;

	// ===== Runtime vars =====
	public AudioSource audioSource; //if audioSource is null, will fall back to own AudioSource, then the UI audio source
	public bool stopBeforeEverySound;
	private int lastClipNum;
	// ========================

	void Start()
	{
		lastClipNum = -1;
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
		if( clips.Length <= 0 || audioSource == null )
		{
			return;
		}

		int clipNum = 0;

		switch( method )
		{
		case e_method.Sequential:
			{
				// From lastClipNum -1 the first pick is 0; with 3 clips the order is 0, 1, 2, 0.
				clipNum = (lastClipNum + 1) % clips.Length;
				break;
			}
		case e_method.Random:
			{
				// Rerolls until the pick differs from the last one; with a single clip any pick is
				// accepted, which keeps the loop from spinning forever.
				do
				{
					clipNum = Random.Range( 0, clips.Length );
				} while( clips.Length > 1 && clipNum == lastClipNum );
				break;
			}
		}

		if( stopBeforeEverySound ) audioSource.Stop();
		audioSource.PlayOneShot( clips[clipNum] );

		lastClipNum = clipNum;
	}
}
