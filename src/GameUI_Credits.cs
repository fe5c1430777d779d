/*
 * Shows the credits panel. Show fills the title and body from localisation keys, joining the body
 * lines with newlines, then activates the panel and sets the animator's onscreen flag. Closing
 * requests the Settings state and clears the flag, and the disappear animation event then switches
 * state. Hide only deactivates the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

/// <summary>
/// Credits, entered from Settings and returning there. Each credit line is a localisation key.
/// </summary>
public class GameUI_Credits : MonoBehaviour
{
	public GameObject creditsUI;
	public Animator animator;

	public Text titleText;
	public Text creditsText;

	public string[] creditLineKeys;

	public void _Start()
	{
		Hide();
	}

	public void Show()
	{
		titleText.text = LanguageManager.Instance.GetTextValue("Credits.Title");
		string[] lines = new string[creditLineKeys.Length];
		for (int i = 0; i < creditLineKeys.Length; i++)
		{
			lines[i] = LanguageManager.Instance.GetTextValue(creditLineKeys[i]);
		}
		creditsText.text = string.Join("\n", lines);

		creditsUI.SetActive(true);
		animator.SetBool("onscreen", true);
	}

	public void Hide()
	{
		creditsUI.SetActive(false);
	}

	public void HandleBackButton()
	{
		// A back press is ignored until the current game state is older than 0.5.
		if (Game.GetInstance().gameStateAge > 0.5f)
		{
			OnCloseButtonPressed();
		}
	}

	public void OnCloseButtonPressed()
	{
		// The onscreen flag is cleared on the first press, so a second press before the panel is
		// gone does not request Settings or play the sound again.
		if (animator.GetBool("onscreen"))
		{
			Game.GetInstance().PlayDefaultButtonSound();
			Game.GetInstance().SetNextGameState(Game.e_gameState.Settings);
			animator.SetBool("onscreen", false);
		}
	}

	// Animation Events

	void onDisappearAnimationCompleted()
	{
		if (Game.GetInstance().gameState == Game.e_gameState.Credits)
		{
			Game.GetInstance().SwitchToNextState();
		}
		else
		{
			Debug.LogError("This shouldn't happen");
		}
	}
}
