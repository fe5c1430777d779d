using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

/// <summary>
/// End-of-game results and the hub for the next move. Show resets the panels, _Update brings them in
/// one after another and animates them out while the state exits. The state is re-entered from the
/// album, free gift and spin screens without a new game, so the one-shot work (game over text,
/// unlock reveal, rating or tip dialog) is flagged and only OnNewGame clears the flags.
/// </summary>
public class GameUI_GameOverEnd : MonoBehaviour {
	public GameObject gameOverEndUI;

	public Animator resultsAnimator;
	public Text distanceResultText;
	public Text coinsResultText;
	public Text passengersResultText;

	public Animator newBestAnimator;
	public Text newBestText;

	public Animator objectiveAnimator;
	public Text objectiveText;
	public Image objectiveProgressImage;

	public Animator unlockAnimator;
	public Text unlockText;

	public Animator buttonsAnimator;
	public GameObject freeGiftButton;
	public GameObject spinButton;
	public GameObject albumBadge;
	public Text albumBadgeText;
	public GameObject leaderboardButton;
	public GameObject achievementsButton;
	public GameObject shareButton;

	public AudioClip appearSound;
	public AudioClip disappearSound;
	public AudioClip newBestSound;
	public AudioClip unlockSound;

	// The end-of-run ad needs at least these seconds and skipped continue ads since the last ad shown.
	public int endGameAdMinSecondsSinceLastAd = 300;
	public int endGameAdMinSkipsSinceLastAd = 2;

	// Taken at the first Show of a game, before Game.HandleGameOver updates the save data.
	private bool showDoneThisGame;
	private bool isNewBest;
	private int unlockIDAtShow;

	// One-shot work, cleared by OnNewGame.
	private bool unlockCheckDone;
	private int unlockedID;
	private bool unlockRevealDone;
	private bool dialogDone;

	/// <summary>
	/// State age at which the panels start coming in: later when the game over text is shown first.
	/// </summary>
	private float panelsStartTime;

	public void _Start () {
		resetPanels ();
		gameOverEndUI.SetActive (false);
	}

	/// <summary>
	/// Called on every entry to the state. It resets the panels, which also hides them when the
	/// tutorial passes straight through to Loading.
	/// </summary>
	public void Show () {
		gameOverEndUI.SetActive (true);
		resetPanels ();

		Game game = Game.GetInstance ();
		if (!showDoneThisGame) {
			showDoneThisGame = true;
			isNewBest = game.distanceTravelledThisGame > CLsaveData.GetInstance().bestScore;
			unlockIDAtShow = CLsaveData.GetInstance().currentLongTermUnlockID;
		}

		panelsStartTime = game.gameOverHaveSeenGameOverText ? 0.1f : 1.7f;
	}

	/// <summary>
	/// Called on entering the start screen: the next Show belongs to a new game.
	/// </summary>
	public void OnNewGame () {
		showDoneThisGame = false;
		unlockCheckDone = false;
		unlockedID = 0;
		unlockRevealDone = false;
		dialogDone = false;
	}

	public void _Update (float deltaTime) {
		Game game = Game.GetInstance ();

		if (!game.currentStateIsExiting) {
			// HandleGameOver has run by the first update: a changed objective means this game unlocked it.
			if (!unlockCheckDone) {
				unlockCheckDone = true;
				if (CLsaveData.GetInstance().currentLongTermUnlockID != unlockIDAtShow && GameManager.GetInstance().longTermObjectives.GetObjectiveFromUnlockID (unlockIDAtShow) != null) {
					unlockedID = unlockIDAtShow;
				}
				// A new best counts for the friends' scores reload; the end-of-run ad comes before the panels.
				GameManager.GetInstance().ConsiderReloadingFriendsScores ();
				tryToShowEndGameAd ();
			}

			float SHOW_GAME_OVER_TEXT_TIME = 0.1f;
			float HIDE_GAME_OVER_TEXT_TIME = SHOW_GAME_OVER_TEXT_TIME + 1.5f;
			float SHOW_RESULTS_TIME = panelsStartTime;
			float SHOW_NEW_BEST_TIME = SHOW_RESULTS_TIME + 0.3f;
			float SHOW_OBJECTIVE_TIME = SHOW_NEW_BEST_TIME + 0.3f;
			float SHOW_UNLOCK_TIME = SHOW_OBJECTIVE_TIME + 0.3f;
			float SHOW_BUTTONS_TIME = SHOW_UNLOCK_TIME + 0.3f;
			float SHOW_DIALOG_TIME = SHOW_BUTTONS_TIME + 0.5f;

			// Only when the game ended without the continue screen, which shows it itself.
			if (game.gameStateAgeCrossedThreshold (SHOW_GAME_OVER_TEXT_TIME) && !game.gameOverHaveSeenGameOverText) {
				game.gameUI_gameOverText.Show ();
				game.gameOverHaveSeenGameOverText = true;
			}

			if (game.gameStateAgeCrossedThreshold (HIDE_GAME_OVER_TEXT_TIME)) {
				game.gameUI_gameOverText.Hide ();
			}

			if (game.gameStateAgeCrossedThreshold (SHOW_RESULTS_TIME)) {
				distanceResultText.text = string.Format (LanguageManager.Instance.GetTextValue ("GameOverEnd.DistanceTextFormat"), CLutil.FormatInteger (game.distanceTravelledThisGame));
				coinsResultText.text = string.Format (LanguageManager.Instance.GetTextValue ("GameOverEnd.CoinsTextFormat"), CLutil.FormatInteger (game.moneyCollectedThisGame));
				passengersResultText.text = string.Format (LanguageManager.Instance.GetTextValue ("GameOverEnd.PassengersTextFormat"), CLutil.FormatInteger (game.passengersDroppedOffThisGame));
				game.uiAudioSource.PlayOneShot (appearSound);
				showPanel (resultsAnimator);
			}

			if (game.gameStateAgeCrossedThreshold (SHOW_NEW_BEST_TIME) && isNewBest) {
				newBestText.text = LanguageManager.Instance.GetTextValue ("GameOverEnd.NewBest");
				game.uiAudioSource.PlayOneShot (newBestSound);
				showPanel (newBestAnimator);
			}

			// Hidden once every objective is done.
			if (game.gameStateAgeCrossedThreshold (SHOW_OBJECTIVE_TIME)) {
				CLsaveData saveData = CLsaveData.GetInstance ();
				CLlongTermObjectives.LongTermObjective objective = GameManager.GetInstance().longTermObjectives.GetObjectiveFromUnlockID (saveData.currentLongTermUnlockID);
				if (objective != null) {
					objectiveText.text = string.Format (LanguageManager.Instance.GetTextValue ("GameOverEnd.ObjectiveTextFormat"), saveData.currentLongTermUnlockProgress, objective.passengersRequired, getRewardName (objective.unlockID));
					objectiveProgressImage.fillAmount = (float)saveData.currentLongTermUnlockProgress / objective.passengersRequired;
					game.uiAudioSource.PlayOneShot (appearSound);
					showPanel (objectiveAnimator);
				}
			}

			if (game.gameStateAgeCrossedThreshold (SHOW_UNLOCK_TIME) && unlockedID > 0 && !unlockRevealDone) {
				unlockRevealDone = true;
				unlockText.text = string.Format (LanguageManager.Instance.GetTextValue ("GameOverEnd.UnlockedTextFormat"), getRewardName (unlockedID));
				game.uiAudioSource.PlayOneShot (unlockSound);
				showPanel (unlockAnimator);
			}

			if (game.gameStateAgeCrossedThreshold (SHOW_BUTTONS_TIME)) {
				setButtons ();
				game.uiAudioSource.PlayOneShot (appearSound);
				showPanel (buttonsAnimator);
			}

			// At most one dialog per game: the rating prompt, otherwise a tip. The tip's seen time
			// is saved here.
			if (game.gameStateAgeCrossedThreshold (SHOW_DIALOG_TIME) && !dialogDone) {
				dialogDone = true;
				if (!game.TryToShowRatingDialog ()) {
					game.TryToShowTip ();
				}
				CLsaveData.GetInstance().Save ();
			}
		} else {
			// Animate down the UI
			float HIDE_GAME_OVER_TEXT_TIME = 0.05f;
			float HIDE_BUTTONS_TIME = HIDE_GAME_OVER_TEXT_TIME + 0.1f;
			float HIDE_PANELS_TIME = HIDE_BUTTONS_TIME + 0.1f;
			float HIDE_RESULTS_TIME = HIDE_PANELS_TIME + 0.1f;
			float HIDE_END_TIME = HIDE_RESULTS_TIME + 0.3f;

			if (game.exitAgeCrossedThreshold (HIDE_GAME_OVER_TEXT_TIME)) {
				game.gameUI_gameOverText.Hide ();
			}

			if (game.exitAgeCrossedThreshold (HIDE_BUTTONS_TIME)) {
				animateOut (buttonsAnimator);
			}

			if (game.exitAgeCrossedThreshold (HIDE_PANELS_TIME)) {
				animateOut (newBestAnimator);
				animateOut (objectiveAnimator);
				animateOut (unlockAnimator);
			}

			if (game.exitAgeCrossedThreshold (HIDE_RESULTS_TIME)) {
				animateOut (resultsAnimator);
			}

			if (game.exitAgeCrossedThreshold (HIDE_END_TIME)) {
				resetPanels ();
				gameOverEndUI.SetActive (false);
				game.SwitchToNextState ();
			}
		}
	}

	/// <summary>
	/// Back restarts, once the buttons are on screen.
	/// </summary>
	public void HandleBackButton () {
		OnRestartButtonPressed ();
	}

	/// <summary>
	/// Buttons work once they are on screen, not while leaving, and not under a dialog.
	/// </summary>
	private bool canPressButton () {
		return buttonsAnimator.GetBool ("onscreen") && !Game.GetInstance().currentStateIsExiting && !Game.GetInstance().gameUI_dialogManager.IsDialogVisible ();
	}

	/// <summary>
	/// The world is rebuilt through Loading, which then opens the start screen for the next run.
	/// </summary>
	public void OnRestartButtonPressed () {
		if (canPressButton ()) {
			Game.GetInstance().PlayDefaultButtonSound ();
			Game.GetInstance().DoRestart ();
		}
	}

	public void OnFreeGiftButtonPressed () {
		if (canPressButton () && isFreeGiftAvailable ()) {
			Game.GetInstance().PlayDefaultButtonSound ();
			Game.GetInstance().SetNextGameState (Game.e_gameState.FreeGift);
		}
	}

	public void OnSpinButtonPressed () {
		if (canPressButton () && isSpinAvailable ()) {
			Game.GetInstance().PlayDefaultButtonSound ();
			Game.GetInstance().SetNextGameState (Game.e_gameState.Fruity);
		}
	}

	public void OnAlbumButtonPressed () {
		if (canPressButton ()) {
			Game.GetInstance().PlayDefaultButtonSound ();
			Game.GetInstance().SetNextGameState (Game.e_gameState.Album);
		}
	}

	public void OnLeaderboardButtonPressed () {
		if (canPressButton ()) {
			Game.GetInstance().PlayDefaultButtonSound ();
			GameManager.GetInstance().GetComponent<CLgameCenterManager>().ShowLeaderboard ();
		}
	}

	public void OnAchievementsButtonPressed () {
		if (canPressButton ()) {
			Game.GetInstance().PlayDefaultButtonSound ();
			GameManager.GetInstance().GetComponent<CLgameCenterManager>().ShowAchievements ();
		}
	}

	public void OnShareButtonPressed () {
		if (canPressButton () && isShareAvailable ()) {
			Game.GetInstance().PlayDefaultButtonSound ();
			GameManager.GetInstance().GetComponent<ScreenShot>().Share ();
		}
	}

	private bool isFreeGiftAvailable () {
		return CLsaveData.GetInstance().GetTimeToFreeGift () == 0 || GameManager.GetInstance().alwaysGetFreeGift;
	}

	private bool isSpinAvailable () {
		return CLsaveData.GetInstance().spinsRemaining > 0 || GameManager.GetInstance().alwaysGetFreeSpin;
	}

	/// <summary>
	/// The screenshot camera and score text are set at the crash for such a run.
	/// </summary>
	private bool isShareAvailable () {
		Game game = Game.GetInstance ();
		return GameManager.GetInstance().enableScreenShotSharing && !game.isTutorial && game.distanceTravelledThisGame >= game.screenshotMinScore;
	}

	private void setButtons () {
		CLgameCenterManager gameCenterMan = GameManager.GetInstance().GetComponent<CLgameCenterManager>();
		freeGiftButton.SetActive (isFreeGiftAvailable ());
		spinButton.SetActive (isSpinAvailable ());
		int numUnseen = CLsaveData.GetInstance().GetNumUnseenDroppedOffPassengers ();
		albumBadge.SetActive (numUnseen > 0);
		albumBadgeText.text = (numUnseen > 0) ? numUnseen.ToString () : string.Empty;
		leaderboardButton.SetActive (gameCenterMan.AreLeaderboardsAvailable ());
		achievementsButton.SetActive (gameCenterMan.AreAchievementsAvailable ());
		shareButton.SetActive (isShareAvailable ());
	}

	private void resetPanels () {
		hidePanel (resultsAnimator);
		hidePanel (newBestAnimator);
		hidePanel (objectiveAnimator);
		hidePanel (unlockAnimator);
		hidePanel (buttonsAnimator);
	}

	/// <summary>
	/// A panel is active from the moment it comes in until the state is left.
	/// </summary>
	private void showPanel (Animator panelAnimator) {
		panelAnimator.gameObject.SetActive (true);
		panelAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
		panelAnimator.SetBool ("onscreen", true);
	}

	private void hidePanel (Animator panelAnimator) {
		panelAnimator.SetBool ("onscreen", false);
		panelAnimator.gameObject.SetActive (false);
	}

	/// <summary>
	/// Panels never shown stay silent; the panel is switched off when the state is left.
	/// </summary>
	private void animateOut (Animator panelAnimator) {
		if (panelAnimator.GetBool ("onscreen")) {
			Game.GetInstance().uiAudioSource.PlayOneShot (disappearSound);
			panelAnimator.SetBool ("onscreen", false);
		}
	}

	/// <summary>
	/// The compulsory ad, outside the tutorial with ads enabled and once the player has gone long enough
	/// without one; with no video ready or an ad in progress nothing is shown and the screen goes on.
	/// </summary>
	private void tryToShowEndGameAd () {
		CLsaveData saveData = CLsaveData.GetInstance ();
		CLadManager adManager = GameManager.GetInstance().GetComponent<CLadManager>();
		if (Game.GetInstance().isTutorial || !saveData.adsEnabled || adManager.IsAdInProgress ()
			|| CLutil.GetCurrentTimestamp () - saveData.lastAdShownTime < endGameAdMinSecondsSinceLastAd
			|| saveData.numAdSkipsSinceLastAdShown < endGameAdMinSkipsSinceLastAd) {
			return;
		}
		if (adManager.ShowAd (CLadManager.e_adLocation.EndGame, null, null, null)) {
			GameManager.GetInstance().GetComponent<CLanalytics>().RecordAdView (CLanalytics.AdViewReason.Compulsory);
			saveData.RecordAdShown ();
		}
	}

	/// <summary>
	/// Localised name of a ground type or train with this unlock ID.
	/// </summary>
	private string getRewardName (int unlockID) {
		GroundData.GroundType[] groundTypes = Game.GetInstance().groundData.groundTypes;
		for (int i = 0; i < groundTypes.Length; i++) {
			if (groundTypes [i].unlockID == unlockID) {
				return LanguageManager.Instance.GetTextValue (groundTypes [i].nameKey);
			}
		}
		TrainTypes trainTypes = GameManager.GetInstance().trainTypes;
		return LanguageManager.Instance.GetTextValue (trainTypes.GetTrainType (trainTypes.GetTrainIDFromUnlockID (unlockID)).trainNameKey);
	}
}
