/*
 * Toggles the pause background on and off, starting hidden, and lets callers set the text of a
 * version label.
 */
using UnityEngine;

public class GameUI_Pause : MonoBehaviour {
	public GameObject pauseBackground;
	public UnityEngine.UI.Text versionText;
	
	public void _Start () {
		Hide ();
	}
	
	public void Show () {
		pauseBackground.SetActive (true);
	}
	
	public void Hide () {
		pauseBackground.SetActive (false);
	}
	
	public void SetVersionText (string text) {
		versionText.text = text;
	}
}
