using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Engine-side counterpart of TrainCarriage, reacting only to buffer contacts; engine-to-carriage
/// crashes are raised from the carriage side.
/// </summary>
public class TrainEngine : MonoBehaviour
{
	public AudioSource loopingAudioSource;
	public AudioSource oneShotAudioSource;

	private Collider collider;
	private List<Collider> bufferBlockingColliders;
	
	void Start()
	{
		collider = GetComponent<Collider>();
		// Same pairing rule as the carriage: each buffer added here gets exactly one
		// RemoveBufferCollision on exit.
		bufferBlockingColliders = new List<Collider>(3);
	}

	// from the collision documentation:
	// "OnTriggerEnter is called when the Collider 'other' enters the trigger"
	void OnTriggerEnter(Collider other)
	{
		int thisLayer = gameObject.layer;
		int otherLayer = other.gameObject.layer;
		if (otherLayer == LayerMask.NameToLayer("Buffer"))
		{
			// get our variables ready to calculate angles
			Vector3 ourForwardVector = gameObject.transform.forward;
			Vector3 ourBoundsCenter = collider.bounds.center;
			Vector2 ourBoundsCenter2 = new Vector2(ourBoundsCenter.x, ourBoundsCenter.z);
			Vector2 ourForward = new Vector2(ourForwardVector.x, ourForwardVector.z);
			Collider bufferCollider = other.GetComponent<Collider>();
			Vector3 theirForwardVector = other.gameObject.transform.forward;
			Vector3 theirBoundsCenter = bufferCollider.bounds.center;
			Vector2 theirBoundsCenter2 = new Vector2(theirBoundsCenter.x, theirBoundsCenter.z);
			Vector2 theirForward = new Vector2(theirForwardVector.x, theirForwardVector.z);
			Vector2 ourToTheirBoundsCenter = theirBoundsCenter2 - ourBoundsCenter2;
			float ourAngle = Mathf.Abs(Vector2.Angle(ourForward, ourToTheirBoundsCenter));			// angle of buffer from our forward vector
			float theirAngle = Mathf.Abs(Vector2.Angle(theirForward, -ourToTheirBoundsCenter));		// angle of us from their forward (back) vector
			// Same quantity as the carriage's theirToUsAngle, with the arguments swapped, since
			// the angle is symmetric.
			float theirToUsAngle = Mathf.Abs(Vector2.Angle(ourForward, theirForward));

			// Order matters: this check runs first, so above 150 degrees it is a crash whatever
			// the other angles are.
			if (theirAngle > 150f)
			{
				// their back end, just collision
				Game.GetInstance().OnTrainCollision(this);
			}
			else if (theirToUsAngle <= 120f)
			{
				// Tie (ourAngle equal to theirAngle) counts as passable, since only strictly less
				// is a crash.
				if (ourAngle < theirAngle)
				{
					// we are more aligned with the buffer than it is with our backend, so this is our front end, just collision
					Game.GetInstance().OnTrainCollision(this);
				}
				else
				{
					// we are more aligned with our backend than with that buffer, so this is their front end and we can continue
					bufferBlockingColliders.Add(other);
					// Tracked so that OnTriggerExit can pair it with RemoveBufferCollision.
					Game.GetInstance().AddBufferCollision();
				}
			}
			else {
				// facing the buffer head on, nothing to do here
			}
		}
		else {
			Debug.Log("Some other thing collided with the train engine - this shouldn't happen");
		}
	}

	void OnTriggerExit(Collider other)
	{
		int thisLayer = gameObject.layer;
		int otherLayer = other.gameObject.layer;
		if (otherLayer == LayerMask.NameToLayer("Buffer"))
		{
			// remove it from the list of buffers being touched
			if (bufferBlockingColliders.Remove(other))
			{
				// Untracked buffers (crashes or head-on contacts above 120 degrees) are skipped
				// here, keeping add/remove balanced.
				Game.GetInstance().RemoveBufferCollision();
			}
		}
		else {
			Debug.Log("Something else no longer hitting train");
		}
	}
}
