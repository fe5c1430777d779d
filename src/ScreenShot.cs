using UnityEngine;

/// <summary>
/// Keeps the end-of-game picture for sharing. There is no rendering here: the capture is the score
/// caption Game wrote to screenShotScoreText at the crash.
/// </summary>
public class ScreenShot : MonoBehaviour {
	/// <summary>
	/// The captured caption; null while there is no capture.
	/// </summary>
	private string capturedScoreText;

	public void Reset () {
		capturedScoreText = null;
	}

	/// <summary>
	/// Captures at game over when sharing is on and the score is worth sharing; the tutorial never shares.
	/// </summary>
	public void Capture () {
		Game game = Game.GetInstance ();
		if (GameManager.GetInstance().enableScreenShotSharing && !game.isTutorial && game.distanceTravelledThisGame >= game.screenshotMinScore) {
			capturedScoreText = game.screenShotScoreText.text;
		}
	}

	public bool HasCapture () {
		return capturedScoreText != null;
	}

	public void Share () {
		Debug.Log ("Share: \"" + capturedScoreText + "\" " + GameManager.GetInstance().shareURL);
	}
}
