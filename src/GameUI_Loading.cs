/*
 * Runs the loading screen by activating its UI and driving its Animator's onscreen flag. _Start
 * must run before Show or Hide, because it is what fetches the Animator.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUI_Loading : MonoBehaviour {
	public GameObject loadingUI;
	
	private Animator loadingAnimator;
	private float age = 0;
	
	public void _Start () {
		loadingUI.SetActive (true);
		loadingAnimator = GetComponent<Animator>();
		
		Show ();
	}
	
	public void Show () {
		loadingAnimator.SetBool ("onscreen", true);
		age = 0;
	}
	
	public void Hide () {
		loadingAnimator.SetBool ("onscreen", false);
	}
	
	public void _Update (float deltaTime) {
		age += deltaTime;
	}
}
