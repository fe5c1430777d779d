/*
 * Plays the assigned clip once on this object's AudioSource whenever any collider enters its
 * trigger.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(SphereCollider))]
public class CLaudioTrigger : MonoBehaviour {

	public AudioClip audioClip;

	void OnTriggerEnter(Collider other) 
	{
		GetComponent<AudioSource>().PlayOneShot(audioClip);
	}
}
