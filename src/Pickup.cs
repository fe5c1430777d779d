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

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject == Game.GetInstance().train.frontSensor)
		{
			Game.GetInstance().OnPickupCollision(this);
		}
	}
}
