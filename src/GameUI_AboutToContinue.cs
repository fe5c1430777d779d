/*
 * Runs the "3, 2, 1, go" countdown before play resumes. Show displays "3" and plays the first
 * sound. After that, _Update checks each frame whether gameStateAgeCrossedThreshold reports 1, 2
 * or 3, and advances the text and sound. At 3 it clears gameOverHaveSeenGameOverText and switches
 * Game to the Playing state.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUI_AboutToContinue : MonoBehaviour
{
    public GameObject aboutToContinueUI;
	public Text aboutToContinueText;
	public AudioClip countdownSound3;
	public AudioClip countdownSound2;
	public AudioClip countdownSound1;
	public AudioClip countdownSoundGo;

	public void _Start()
	{
		Hide();
	}

	public void Show()
	{
		aboutToContinueUI.SetActive(true);
		aboutToContinueText.text = "3";
		Game.GetInstance().uiAudioSource.PlayOneShot(countdownSound3);
	}
	
	public void Hide()
	{
		aboutToContinueUI.SetActive(false);
	}

    public void _Update(float deltaTime)
    {
		// The else-if chain lets at most one step fire in a frame.
		if (Game.GetInstance().gameStateAgeCrossedThreshold(1.0f)) {
			aboutToContinueText.text = "2";
			Game.GetInstance().uiAudioSource.PlayOneShot(countdownSound2);
		}
		else if (Game.GetInstance().gameStateAgeCrossedThreshold(2.0f)) {
			aboutToContinueText.text = "1";
			Game.GetInstance().uiAudioSource.PlayOneShot(countdownSound1);
		}
		else if (Game.GetInstance().gameStateAgeCrossedThreshold(3.0f)) {
			Game.GetInstance().uiAudioSource.PlayOneShot(countdownSoundGo);
			Game.GetInstance().gameOverHaveSeenGameOverText = false;
			Game.GetInstance().SetGameState(Game.e_gameState.Playing);
		}
    }
}
