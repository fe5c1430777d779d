/*
 * Plays a random sound whenever an animated child turns from falling or resting to rising, at most
 * once per second of UI time.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class BalloonSoundTrigger : MonoBehaviour
{
	public Transform animatedChild;
	public AudioClip[] sounds;

	private float lastDeltaY;
	private float lastY;

	private float timeSinceLastSound;

	void Start()
	{
		lastDeltaY = 0.0f;
		lastY = animatedChild.position.y;

		timeSinceLastSound = 0.0f;
	}

	void Update()
	{
		float y = animatedChild.position.y;
		float deltaY = y - lastY;

		timeSinceLastSound += GameManager.GetInstance().GetUIDeltaTime();
		// Fires only on the frame the vertical motion changes from non-positive to positive.
		if( lastDeltaY <= 0.0f && deltaY > 0.0f && timeSinceLastSound >= 1.0f && sounds.Length > 0 )
		{
			GetComponent<AudioSource>().PlayOneShot( sounds[Random.Range(0, sounds.Length)] );

			timeSinceLastSound = 0.0f;
		}

		lastY = y;
		lastDeltaY = deltaY;
	}
}
