using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Big "Game Over" caption, driven by the "onscreen" animator flag. Show and Hide may be called
/// repeatedly; the caption is switched off once its disappear animation ends.
/// </summary>
public class GameUI_GameOverText : MonoBehaviour {
	public GameObject gameOverTextUI;
	public Text gameOverText;
	public Animator animator;

	public void _Start () {
		animator.updateMode = AnimatorUpdateMode.UnscaledTime;
		animator.SetBool ("onscreen", false);
		gameOverTextUI.SetActive (false);
	}

	public void Show () {
		gameOverText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("GameOverText.GameOver");
		gameOverTextUI.SetActive (true);
		animator.SetBool ("onscreen", true);
	}

	public void Hide () {
		animator.SetBool ("onscreen", false);
	}

	/// <summary>
	/// Animation event at the end of the disappear animation. A Show in the meantime keeps it up.
	/// </summary>
	private void onDisappearAnimationCompleted () {
		if (!animator.GetBool ("onscreen")) {
			gameOverTextUI.SetActive (false);
		}
	}
}
