using UnityEngine;

/// <summary>
/// Fades one looping ambience clip in or out over fadeTime seconds of UI time.
/// </summary>
public class AmbienceManager : MonoBehaviour
{
	private AudioSource source;

	private float oldVolume;
	private float targetVolume;
	private float timeSinceVolumeSet;
	public float fadeTime = 1.0f;

	void Start()
	{
		source = GetComponent<AudioSource>();
		source.clip = null;

		oldVolume = 0.0f;
		targetVolume = 0.0f;
		timeSinceVolumeSet = 0.0f;
	}

	void Update()
	{
		// Fading stops once timeSinceVolumeSet passes fadeTime and the target volume is applied; a
		// fade-out clears the clip when volume reaches zero.
		if( ( timeSinceVolumeSet <= fadeTime || source.volume != targetVolume ) && source.clip != null )
		{
			float volume = CLutil.MapRange_clamp( timeSinceVolumeSet, 0.0f, fadeTime, oldVolume, targetVolume );
			source.volume = volume;
			if( targetVolume == 0.0f && volume == 0.0f )
			{
				source.Stop();
				source.clip = null;
			}
		}

		timeSinceVolumeSet += GameManager.GetInstance().GetUIDeltaTime();
	}


	public AudioClip GetClip()
	{
		return source.clip;
	}

	/// <summary>
	/// Starting the clip already playing does nothing, so repeated calls do not restart the fade;
	/// while it fades out it starts again.
	/// </summary>
	public void StartAmbience( AudioClip clip )
	{
		if( source.clip != clip || targetVolume == 0.0f )
		{
			if( source.clip != null )
			{
				source.Stop();
			}
			source.clip = clip;
			source.volume = 0.0f;
			source.Play();

			oldVolume = 0.0f;
			targetVolume = 1.0f;
			timeSinceVolumeSet = 0.0f;
		}
	}

	/// <summary>
	/// Fade-out always starts from full volume, so stopping mid-fade-in jumps to 1 first.
	/// </summary>
	public void StopAmbience()
	{
		if( source.clip != null )
		{
			oldVolume = 1.0f;
			targetVolume = 0.0f;
			timeSinceVolumeSet = 0.0f;
		}
	}
}
