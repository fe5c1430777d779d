/*
 * Spawns floating text risers from a prefab under one container and configures each through its
 * CLtextRiser component. Hiding the container also destroys every riser currently parented to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUI_Risers : MonoBehaviour {
	public GameObject risersContainer;
	public GameObject prefab_text_riser;
	
	public void _Start () {
		Hide ();
	}
	
	public void Show () {
		risersContainer.SetActive (true);
	}
	
	public void Hide () {
		risersContainer.SetActive (false);
		
		int childCount = risersContainer.transform.childCount;
		// Children are walked from the last index down to 0, so every child present when Hide was
		// called gets a Destroy call.
		for (int i = childCount - 1; i >= 0; i--) {
			GameObject.Destroy (risersContainer.transform.GetChild (i).gameObject);
		}
	}
	
	public void AddRiser (Vector3 pos, string text, Color color, float fromY, float toY, float duration) {
		GameObject newRiser = GameObject.Instantiate (prefab_text_riser);
		// Passing false keeps the prefab's local transform values relative to the container
		// instead of preserving its world position.
		newRiser.transform.SetParent (risersContainer.transform, false);
		
		CLtextRiser textRiser = newRiser.GetComponent<CLtextRiser>();
		textRiser.Setup (pos, text, color, fromY, toY, duration);
	}
}
