/*
 * Destroys its own GameObject as soon as any collider enters its trigger.
 */
using UnityEngine;

public class DestroyTrigger : MonoBehaviour
{
	void OnTriggerEnter(Collider other)
	{
		GameObject.DestroyObject(gameObject);
	}
}
