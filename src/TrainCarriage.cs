using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Decides, per trigger contact, whether an engine or buffer touching this carriage is a crash or a
/// passable contact. The same script also serves lookahead objects, told apart by layer.
/// </summary>
public class TrainCarriage : MonoBehaviour
{
	/// <summary>
	/// Shadows Component.collider; Start caches this object's own collider, read on every buffer
	/// and engine contact.
	/// </summary>
	private Collider collider;
	/// <summary>
	/// Buffers counted through AddBufferCollision; an entry is removed on exit only if it was added
	/// here, so each add has at most one matching RemoveBufferCollision.
	/// </summary>
	private List<Collider> bufferBlockingColliders;
	
	void Start()
	{
		collider = GetComponent<Collider>();
		// Start must run before the first trigger event, or collider and the list are still null.
		bufferBlockingColliders = new List<Collider>(3);
	}
	
	// from the collision documentation:
	// "OnTriggerEnter is called when the Collider 'other' enters the trigger"
	  void OnTriggerEnter(Collider other)
	  {
		int thisLayer = gameObject.layer;
		int otherLayer = other.gameObject.layer;
		{
			if (thisLayer == LayerMask.NameToLayer("TrainCarriage"))
			{
				if (otherLayer == LayerMask.NameToLayer("TrainEngine"))
				{
					// Angles are measured on the XZ plane only, so height differences between the
					// two colliders are ignored.
					Vector3 ourForwardVector = gameObject.transform.forward;
					Vector3 ourBoundsCenter = collider.bounds.center;
					Vector2 ourBoundsCenter2 = new Vector2(ourBoundsCenter.x, ourBoundsCenter.z);
					Vector2 ourForward = new Vector2(ourForwardVector.x, ourForwardVector.z);
					Collider engineCollider = other.GetComponent<Collider>();
					Vector3 theirForwardVector = other.gameObject.transform.forward;
					Vector3 theirBoundsCenter = engineCollider.bounds.center;
					Vector2 theirBoundsCenter2 = new Vector2(theirBoundsCenter.x, theirBoundsCenter.z);
					Vector2 theirForward = new Vector2(theirForwardVector.x, theirForwardVector.z);
					Vector2 ourToTheirBoundsCenter = theirBoundsCenter2 - ourBoundsCenter2;
					// Vector2.Angle is unsigned (0 to 180), so Abs leaves it unchanged. Both
					// angles must be under 20 degrees to pass; e.g. 15 and 10 passes, 15 and 25 is
					// a crash.
					float ourAngle = Mathf.Abs(Vector2.Angle(ourForward, ourToTheirBoundsCenter));
					float theirAngle = Mathf.Abs(Vector2.Angle(theirForward, -ourToTheirBoundsCenter));
					if (theirAngle < 20f && ourAngle < 20f)
					{
						// too glancing a blow, we can just keep going
					}
					else
					{
						// Any contact with an engine that is not nearly aligned on both sides is
						// reported as a crash.
						Game.GetInstance().OnTrainCollision(this);
					}
				}
				else if (otherLayer == LayerMask.NameToLayer("Buffer"))
				{
					// we don't check for collision here - a buffer that isn't facing us head on
					// is added to the list of buffer colliders instead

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
					float theirToUsAngle = Mathf.Abs(Vector2.Angle(theirForward, ourForward));
					// Only the angle between the two forward vectors matters here; ourAngle and
					// theirAngle are computed but unused. At 120 degrees or less the buffer is
					// tracked as blocking; above 120 nothing is recorded.
					if (theirToUsAngle <= 120f)
					{
						bufferBlockingColliders.Add(other);
						Game.GetInstance().AddBufferCollision();
					}
				}
			}
			else if (thisLayer == LayerMask.NameToLayer("TrainLookahead"))
			{
				// this is just where we are looking ahead
                GameManager.GetInstance().GetComponent<Train>().OnLookaheadCollisionStart();
			}
		}
	  }

	void OnTriggerExit(Collider other)
	{
		int thisLayer = gameObject.layer;
		int otherLayer = other.gameObject.layer;
		if (thisLayer == LayerMask.NameToLayer("TrainCarriage"))
		{
			if (otherLayer == LayerMask.NameToLayer("Buffer"))
			{
				// Remove returns false for a buffer that was never added (one past 120 degrees on
				// entry), which keeps the buffer count from going negative.
				if (bufferBlockingColliders.Remove(other))
				{
					// the buffer is no longer touching the carriage, so we remove it
					Game.GetInstance().RemoveBufferCollision();
				}
				else
				{
					// unexpected collision clear
					Debug.Log("Something else no longer hitting carriage");
				}
			}
			else {
				// some other collider is leaving - there shouldn't need to be any action here
				Debug.Log("Some other collision ended");
			}
		}
		else if (gameObject.layer == LayerMask.NameToLayer("TrainLookahead"))
		{
			GameManager.GetInstance().GetComponent<Train>().OnLookaheadCollisionEnd();
		}
	}
}
