/*
 * Slides a barge sideways to a chosen x once the track nears it, playing sounds, opening its gate
 * and making ground walkable as it closes in.
 */
using UnityEngine;

public class Barge : MonoBehaviour
{
	public GameObject targetMarker;
	public AudioClip arriveSound;
	public AudioClip gateOpenSound;

	public float triggerDistanceZ = 18.0f; //the train needs to get within this distance of the boat to make it start moving
	public float soundTriggerDistanceX = 4.0f;
	public float animTriggerDistanceX = 2.0f;
	public float crossableDistanceX = 0.1f;
	public float minSpeed = 3.0f;
	public float maxSpeed = 7.0f;

	private bool started;
	private int targetX;
	private float currentSpeed;
	private float targetSpeed;
	private bool showTargetMarker;

	void Start()
	{
		started = false;
		currentSpeed = 0.0f;

		// The running barge count picks the setup: the first targets x 0 at full speed, later ones
		// get a random even target and a random speed.
		int bargeNum = Game.GetInstance().GetAndIncrementNumBarges();

		if( bargeNum == 0 )
		{
			targetX = 0;
			targetSpeed = maxSpeed;
			showTargetMarker = true;
		}
		else if( bargeNum == 1 )
		{
			// Integer Random.Range excludes the max, giving -2 to 1, so the target is -4, -2, 0 or
			// 2.
			targetX = Mathf.RoundToInt( Random.Range( -2, 2 ) * 2 ); //ensure loose track
			targetSpeed = Random.Range( (minSpeed + maxSpeed) / 2.0f, maxSpeed );
			showTargetMarker = true;
		}
		else
		{
			// This gives -3 to 1, so the target is -6, -4, -2, 0 or 2; of these later barges only
			// index 2 still shows the marker.
			targetX = Mathf.RoundToInt( Random.Range( -3, 2 ) * 2 ); //ensure loose track
			targetSpeed = Random.Range( minSpeed, maxSpeed );
			showTargetMarker = (bargeNum < 3);
		}

		targetMarker.SetActive( false );
	}

	void Update()
	{
		// Starts once the track end comes within triggerDistanceZ; a barge at z 50 with the
		// default 18 starts when the end reaches 32.
		if( !started && Game.GetInstance().trackList.GetTrackEndZ() >= transform.position.z - triggerDistanceZ )
		{
			if( targetMarker != null && showTargetMarker )
			{
				Vector3 p = targetMarker.transform.position;
				p.x = targetX;
				targetMarker.transform.position = p;
				targetMarker.SetActive( true );
			}
			started = true;
		}

		if( started )
		{
			Vector3 p = transform.position;
			if( p.x != targetX )
			{
				float oldDeltaX = Mathf.Abs( p.x - targetX );

				p.x = Mathf.SmoothDamp( p.x, targetX, ref currentSpeed, 0.5f, targetSpeed );
				transform.position = p;

				float deltaX = Mathf.Abs( p.x - targetX );

				// Each effect fires only on the frame the gap first drops to its threshold: sound
				// at 4, gate at 2, walkable ground at 0.1 by default.
				if( oldDeltaX > soundTriggerDistanceX && deltaX <= soundTriggerDistanceX && arriveSound != null )
				{
					GetComponent<AudioSource>().PlayOneShot( arriveSound );
				}

				if( oldDeltaX > animTriggerDistanceX && deltaX <= animTriggerDistanceX )
				{
					if( gateOpenSound != null )
					{
						GetComponent<AudioSource>().PlayOneShot( gateOpenSound );
					}
					GetComponent<Animator>().SetBool( "open", true );
				}

				if( oldDeltaX > crossableDistanceX && deltaX <= crossableDistanceX )
				{
					GetComponentInParent<Ground>().MakeGroundWalkableAt( transform.position.x, transform.position.z );
					if( targetMarker != null ) targetMarker.SetActive( false );
				}
			}
		}
	}
}
