/*
 * Plays a one-time animation and a random sound when something enters the sphere trigger.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(SphereCollider))]
public class AnimAndSoundTrigger : MonoBehaviour
{
	public AudioClip[] randomSounds;

	private AudioSource audioSource;

	void Start()
	{
		audioSource = GetComponent<AudioSource>();
	}

	void OnTriggerEnter()
	{
		Animator animator = GetComponent<Animator>();
		// Only state 0 advances to 1, so later entries neither replay the animation nor play
		// another sound.
		if( animator.GetInteger( "state" ) == 0 )
		{
			animator.SetInteger( "state", 1 );
			PlayRandomSound();
		}
	}

	private void PlayRandomSound()
	{
		if( randomSounds.Length > 0 && audioSource != null )
		{
			audioSource.PlayOneShot( randomSounds[Random.Range( 0, randomSounds.Length )] );
		}
	}
}
