using UnityEngine;

/// <summary>
/// Spins a model about its vertical axis and bobs it up and down by bounceAmount around the
/// local position it had when it started. Added at runtime, so the defaults live here.
/// </summary>
public class RotateAndBounce : MonoBehaviour
{
	public float rotateSpeed = 45.0f;		// Degrees per second
	public float bounceAmount = 0.1f;
	public float bounceSpeed = 4.0f;		// Radians per second of the bounce wave

	private Vector3 startLocalPosition;
	private float age;

	void Start()
	{
		startLocalPosition = transform.localPosition;
	}

	void Update()
	{
		float dt = GameManager.GetInstance().GetUIDeltaTime();
		age += dt;

		transform.Rotate(0, rotateSpeed * dt, 0, Space.World);
		transform.localPosition = startLocalPosition + Vector3.up * (Mathf.Abs(Mathf.Sin(age * bounceSpeed)) * bounceAmount);
	}
}
