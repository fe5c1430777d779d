using UnityEngine;

/// <summary>
/// A coin or prize box lying on the ground; collected when the train's front reaches it.
/// </summary>
public class Pickup : MonoBehaviour
{
	public enum e_pickupType
	{
		Coin,
		Box
	}

	public e_pickupType pickupType;

	private bool collected;

	void OnTriggerEnter(Collider other)
	{
		// Game destroys the pickup 0.05 s later; the flag stops a second report meanwhile
		if (!collected && other.gameObject == Game.GetInstance().train.frontSensor)
		{
			collected = true;
			Game.GetInstance().OnPickupCollision(this);
		}
	}
}
