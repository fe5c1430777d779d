/*
 * Drives the continue screen shown after a game over, stepped each frame through _Update using
 * state kept by the Game singleton. While the state is live, it slides panels in at fixed
 * state-age thresholds, then runs a countdown that ends the game once it drops below one. While
 * the state is exiting, it slides the panels out in a staggered order and then switches state. The
 * button handlers offer three ways to continue: coins, a rewarded ad, or a free continue when ad
 * removal is owned. The handlers share continueCountdown and continueAdErrorDialogVisible with the
 * frame loop, resetting, shortening or pausing the countdown that _Update consumes.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUI_GameOverContinue : MonoBehaviour {

	public GameObject gameOverContinueUI;
	public GameObject continueSkipButton;
	public Text continueCountdownText;
	public Animator continueTextAnimator;
	public Animator continueAdAnimator;
	public Animator continueCoinsAnimator;
	public Animator continueAdsDisabledAnimator;

	public Text continueCoinsText;
	public Text continueCoinsButtonText;

	public AudioClip countdownSoundOdd;
	public AudioClip countdownSoundEven;
	public AudioClip appearSound;
	public AudioClip disappearSound;

	/// <summary>
	/// Seconds left before the game ends. It is held at 11 until the skip delay passes. The no-ads
	/// dialog and an unaffordable coin press set it back to 11.
	/// </summary>
	private float continueCountdown;
	/// <summary>
	/// True while a no-ads or ad-error dialog is open; _Update stops decrementing the countdown
	/// while it is set.
	/// </summary>
	private bool continueAdErrorDialogVisible;



	// Use this for initialization
	public void _Start () {
		// Starts with every panel's onscreen flag false, so the staggered show sequence in _Update
		// begins from an empty screen.
		this.Hide();
	}

	public void Show() {
	}

	public void Hide () {
		this.gameOverContinueUI.SetActive(true);
		this.continueSkipButton.SetActive(false);
		// Reset countdown text
		this.continueCountdownText.text = string.Empty;

	// Reset UI panels
		this.continueTextAnimator.SetBool("onscreen", false);
		this.continueAdAnimator.SetBool("onscreen", false);
		this.continueCoinsAnimator.SetBool("onscreen", false);
		this.continueAdsDisabledAnimator.SetBool("onscreen", false);
	}

	// Update is called once per frame
	public void _Update (float deltaTime) {

		// Two phases: while the state is not exiting, thresholds are measured on gameStateAge;
		// once it is exiting, they are measured on exit age.
		if(!Game.GetInstance().currentStateIsExiting)
		{
			// Each threshold is offset from the previous one so panels appear in sequence: text at
			// 1.9s, ad panel at 2.0s, coins at 2.1s, skip button after 2.6s of state age.
			float SHOW_GAME_OVER_TEXT_TIME = 0.1f;
			float HIDE_GAME_OVER_TEXT_TIME = SHOW_GAME_OVER_TEXT_TIME + 1.5f;
			float SHOW_CONTINUE_TEXT_TIME = HIDE_GAME_OVER_TEXT_TIME + 0.3f;
			float SHOW_CONTINUE_AD_BUTTON_TIME = SHOW_CONTINUE_TEXT_TIME + 0.1f;
			float SHOW_CONTINUE_COINS_BUTTON_TIME = SHOW_CONTINUE_AD_BUTTON_TIME + 0.1f;
			float SKIP_BUTTON_DELAY_TIME = SHOW_CONTINUE_COINS_BUTTON_TIME + 0.5f;

			// Game Over text
			if(Game.GetInstance().gameStateAgeCrossedThreshold(SHOW_GAME_OVER_TEXT_TIME)) {
				Game.GetInstance().gameUI_gameOverText.Show();
				Game.GetInstance().gameOverHaveSeenGameOverText = true;
			}

			if(Game.GetInstance().gameStateAgeCrossedThreshold(HIDE_GAME_OVER_TEXT_TIME)) {
				Game.GetInstance().gameUI_gameOverText.Hide();
			}

			if(Game.GetInstance().gameStateAgeCrossedThreshold(SHOW_CONTINUE_TEXT_TIME)) {
				Game.GetInstance().uiAudioSource.PlayOneShot(this.appearSound);
				this.continueTextAnimator.SetBool("onscreen", true);
			}

			if(Game.GetInstance().gameStateAgeCrossedThreshold(SHOW_CONTINUE_AD_BUTTON_TIME))  {
				Game.GetInstance().uiAudioSource.PlayOneShot(this.appearSound);
				// With ad removal owned, the ads-disabled panel takes the ad panel's place, and
				// the coins panel at the next threshold is not shown at all.
				if(CLsaveData.GetInstance().disableAdsOwned) {
					this.continueAdsDisabledAnimator.SetBool("onscreen", true);
				} else {
					this.continueAdAnimator.SetBool("onscreen", true);
				}
			}

			if(Game.GetInstance().gameStateAgeCrossedThreshold(SHOW_CONTINUE_COINS_BUTTON_TIME)) {
				if(!CLsaveData.GetInstance().disableAdsOwned) {
					Game.GetInstance().uiAudioSource.PlayOneShot(this.appearSound);
					string localizedString = SmartLocalization.LanguageManager.Instance.GetTextValue("GameOverContinue.ContinueCoinsTextFormat");
					int cost = Game.GetInstance().GetContinueCost();
					// The localized format receives the numeric cost, while the button label uses
					// CLutil.FormatCost of the same value, so both always show the current
					// continue price.
					this.continueCoinsText.text = string.Format(localizedString, cost);
					this.continueCoinsButtonText.text = CLutil.FormatCost(cost);
					this.continueCoinsAnimator.SetBool("onscreen", true);
				}
			}

			// Countdown
			if(Game.GetInstance().gameStateAge > SKIP_BUTTON_DELAY_TIME) {
				this.continueSkipButton.SetActive(true);

				// The countdown freezes while the coin store or an ad dialog is up, but the number
				// and its scale are still redrawn below.
				if(!Game.GetInstance().gameUI_coinStore.IsActive() && !this.continueAdErrorDialogVisible) {
					int countdownFloor = Mathf.FloorToInt(this.continueCountdown); // This is to prevent a timer pulse when it reaches exactly an even number
					this.continueCountdown -= deltaTime;

					int continueCountdownFloor = Mathf.FloorToInt(this.continueCountdown);
					// A sound plays once per whole-second boundary. Example: going from 9.01 to
					// 8.99 changes the floor from 9 to 8, and 8 is even, so countdownSoundEven
					// plays. The step from 1 to 0 is silent because of the check below.
					if(continueCountdownFloor != countdownFloor) {
						if(continueCountdownFloor >= 1) {
							Game.GetInstance().uiAudioSource.PlayOneShot(((continueCountdownFloor & 0x01) == 0x01 ) ? this.countdownSoundOdd : this.countdownSoundEven);
						}
					}
				}

				if(this.continueCountdown >= 1.0f) {
					this.continueCountdownText.text = string.Empty + Mathf.FloorToInt(this.continueCountdown);
					// The fractional part drives a shrink within each second. Example: at 7.25 the
					// fraction is 0.25, which maps to a scale of 0.625. The digit starts near full
					// size and falls toward half size as the second runs out.
					float scale = CLutil.MapRange_clamp(this.continueCountdown - Mathf.Floor(this.continueCountdown), 0.0f, 1.0f, 0.5f, 1.0f);
					this.continueCountdownText.rectTransform.localScale = Vector3.one * (scale);
				} else {
					// Below one second the countdown has expired: the continue is logged as a
					// quit, counted as a skipped ad, and the next state is set to GameOver_End.
					GameManager.GetInstance().GetComponent<CLanalytics>().RecordContinueOutcome(Game.GetInstance().GetContinueNum(), CLanalytics.ContinueOutcome.Quit);
					CLsaveData.GetInstance().RecordAdSkipped();
					Game.GetInstance().SetNextGameState(Game.e_gameState.GameOver_End);
				}
			} else {
				// Keeps the countdown full until the skip delay has passed.
				this.continueCountdown = 11.0f;
			}

		} else

		{
			// Animate down the UI

			float SHOW_CONTINUE_HIDE_GAME_OVER_TEXT_TIME = 0.1f;
			float SHOW_CONTINUE_HIDE_CONTINUE_TEXT_TIME = SHOW_CONTINUE_HIDE_GAME_OVER_TEXT_TIME + 0.1f;
			float SHOW_CONTINUE_HIDE_CONTINUE_AD_BUTTON_TIME = SHOW_CONTINUE_HIDE_CONTINUE_TEXT_TIME + 0.1f;
			float SHOW_CONTINUE_HIDE_CONTINUE_COINS_TIME = SHOW_CONTINUE_HIDE_CONTINUE_AD_BUTTON_TIME + 0.1f;
			float SHOW_CONTINUE_HIDE_END_TIME = SHOW_CONTINUE_HIDE_CONTINUE_COINS_TIME + 0.1f;

			// Both are cleared on every frame of the exit, so neither control lingers while the
			// panels animate out.
			this.continueSkipButton.SetActive(false);
			this.continueCountdownText.text = string.Empty;

			if(Game.GetInstance().exitAgeCrossedThreshold(SHOW_CONTINUE_HIDE_GAME_OVER_TEXT_TIME)) {
				Game.GetInstance().gameUI_gameOverText.Hide();
			}

			if(Game.GetInstance().exitAgeCrossedThreshold(SHOW_CONTINUE_HIDE_CONTINUE_TEXT_TIME)) {
				// The GetBool check stops the disappear sound from playing for a panel that was
				// never shown, such as the coins panel when ad removal is owned.
				if(this.continueTextAnimator.GetBool("onscreen")) {
					Game.GetInstance().uiAudioSource.PlayOneShot(this.disappearSound);
					this.continueTextAnimator.SetBool("onscreen", false);
				}
			}

			if(Game.GetInstance().exitAgeCrossedThreshold(SHOW_CONTINUE_HIDE_CONTINUE_AD_BUTTON_TIME)) {
				if(this.continueAdAnimator.GetBool("onscreen")) {
					Game.GetInstance().uiAudioSource.PlayOneShot(this.disappearSound);
					this.continueAdAnimator.SetBool("onscreen", false);
				}
				if(this.continueAdsDisabledAnimator.GetBool("onscreen")) {
					Game.GetInstance().uiAudioSource.PlayOneShot(this.disappearSound);
					this.continueAdsDisabledAnimator.SetBool("onscreen", false);
				}
			}

			if(Game.GetInstance().exitAgeCrossedThreshold(SHOW_CONTINUE_HIDE_CONTINUE_COINS_TIME)) {
				if(this.continueCoinsAnimator.GetBool("onscreen")) {
					Game.GetInstance().uiAudioSource.PlayOneShot(this.disappearSound);
					this.continueCoinsAnimator.SetBool("onscreen", false);
				}	
					
			}

			// The state switches 0.5s into the exit, after the last panel has gone; HandleGameOver
			// runs only when the target state is GameOver_End.
			if(Game.GetInstance().exitAgeCrossedThreshold(SHOW_CONTINUE_HIDE_END_TIME)) {
				Game.GetInstance().SwitchToNextState();
				if(Game.GetInstance().nextGameState == Game.e_gameState.GameOver_End) {
					Game.GetInstance().HandleGameOver();
				}
			}

		}
	}

	public void HandleBackButton() {
		// Back acts as the skip button only once the countdown has run at least half a second
		// below its reset value of 11, and never during the exit.
		if(this.continueSkipButton.GetComponent<Button>().interactable == true) {
			if(this.continueCountdown < 10.5f && !Game.GetInstance().currentStateIsExiting) {
				this.OnContinueSkipButtonPressed();
			}
		}
	}
	public void OnContinueCoinsButtonPressed() {
		// Presses in the first second of the state are ignored.
		if(Game.GetInstance().gameStateAge < 1.0f) {
			return;
		}

		Game.GetInstance().PlayDefaultButtonSound();

		int continueCost = Game.GetInstance().GetContinueCost();
		if(CLsaveData.GetInstance().money >= continueCost) {
			int continueNum = Game.GetInstance().GetContinueNum();
			GameManager.GetInstance().GetComponent<CLanalytics>().RecordContinueOutcome(continueNum, CLanalytics.ContinueOutcome.Coins);
			// The running spend total sent to analytics adds this cost by hand, because
			// RemoveMoney only runs afterwards.
			GameManager.GetInstance().GetComponent<CLanalytics>().RecordSpend(continueCost, "Continue", "Continue " + continueNum, CLsaveData.GetInstance().totalMoneyRemoved+continueCost);
			CLsaveData.GetInstance().RemoveMoney(continueCost);
			CLsaveData.GetInstance().Save();
			Game.GetInstance().DoContinue();
		} else {
			// Too little money: the countdown is refilled and the coin store opens at the needed
			// amount. While the store is active, _Update does not tick the countdown.
			this.continueCountdown = 11.0f;
			Game.GetInstance().gameUI_coinStore.Show(continueCost);
		}

	}

	public void OnContinueAdsDisabledButtonPressed() {
		if(Game.GetInstance().gameStateAge < 1.0f) {
			return;
		}

		Game.GetInstance().PlayDefaultButtonSound();
		GameManager.GetInstance().GetComponent<CLanalytics>().RecordContinueOutcome(Game.GetInstance().GetContinueNum(), CLanalytics.ContinueOutcome.Free_AdsDisabled);
		Game.GetInstance().DoContinue();
	}
	
	public void OnContinueAdButtonPressed() {
		if(Game.GetInstance().gameStateAge < 1.0f) {
			return;
		}

		// Refuses a second request while the ad manager reports an ad in progress, so one continue
		// cannot start two ads.
		if(GameManager.GetInstance().GetComponent<CLadManager>().IsAdInProgress()) {
			Debug.Log("Not showing ad - Ad Manager says an ad is in progress");
			return;
		}

		Game.GetInstance().PlayDefaultButtonSound();

		// The three callbacks are passed to the ad manager. Shown grants the continue; skipped or
		// failed show a dialog whose dismissal ends the game.
		bool willShowAd = GameManager.GetInstance().GetComponent<CLadManager>().ShowAd(CLadManager.e_adLocation.Continue, OnContinueAdShown, OnContinueAdSkipped, OnContinueAdFailed);
		if(willShowAd) {
			GameManager.GetInstance().GetComponent<CLanalytics>().RecordAdView(CLanalytics.AdViewReason.Continue);
			CLsaveData.GetInstance().RecordAdShown();
		} else {
			GameManager.GetInstance().GetComponent<CLanalytics>().RecordAdNotAvailable(CLanalytics.AdViewReason.Continue);
			Game.GetInstance().gameUI_dialogManager.ShowStandardDialog(SmartLocalization.LanguageManager.Instance.GetTextValue("Dialog.NoVideosAvailable"), SmartLocalization.LanguageManager.Instance.GetTextValue("Dialog.OK"), OnContinueAdNoAdsDialogDismissed, false);
			// Pauses the countdown until OnContinueAdNoAdsDialogDismissed clears the flag.
			this.continueAdErrorDialogVisible = true;
		}
	}

	private void OnContinueAdNoAdsDialogDismissed() {
		Game.GetInstance().PlayDefaultButtonSound();
		GameManager.GetInstance().GetComponent<CLanalytics>().RecordContinueOutcome(Game.GetInstance().GetContinueNum(), CLanalytics.ContinueOutcome.WatchAd_NoAds);
		this.continueAdErrorDialogVisible = false;
		// With no ad available, the player gets a full fresh countdown to pick another option
		// rather than losing the run.
		this.continueCountdown = 11.0f;
	}

	private void OnContinueAdErrorDialogDismissed() {
		Game.GetInstance().PlayDefaultButtonSound();
		this.continueAdErrorDialogVisible = false;
		// Unlike the no-ads case, dismissing this dialog ends the game instead of resuming the
		// countdown.
		Game.GetInstance().SetNextGameState(Game.e_gameState.GameOver_End);
	} 

	// Ad result handlers
	private void OnContinueAdShown() {
		Debug.Log ("The ad was successfully shown.");
		GameManager.GetInstance().GetComponent<CLanalytics>().RecordContinueOutcome(Game.GetInstance().GetContinueNum(), CLanalytics.ContinueOutcome.WatchAd);
		Game.GetInstance().DoContinue();
	}
	
	private void OnContinueAdSkipped() {
		Debug.Log ("The ad was skipped before reaching the end.");
		GameManager.GetInstance().GetComponent<CLanalytics>().RecordContinueOutcome(Game.GetInstance().GetContinueNum(), CLanalytics.ContinueOutcome.WatchAd_Skip);
		// A skipped ad grants no continue, and the countdown stays paused until the player
		// dismisses this dialog.
		Game.GetInstance().gameUI_dialogManager.ShowStandardDialog(SmartLocalization.LanguageManager.Instance.GetTextValue("Dialog.VideoDidNotComplete"), SmartLocalization.LanguageManager.Instance.GetTextValue("Dialog.OK"), OnContinueAdErrorDialogDismissed, false);
		this.continueAdErrorDialogVisible = true;
	}

	private void OnContinueAdFailed() {
		Debug.LogError ("The ad failed to be shown.");
		GameManager.GetInstance().GetComponent<CLanalytics>().RecordContinueOutcome(Game.GetInstance().GetContinueNum(), CLanalytics.ContinueOutcome.WatchAd_Fail);
		Game.GetInstance().gameUI_dialogManager.ShowStandardDialog(SmartLocalization.LanguageManager.Instance.GetTextValue("Dialog.VideoDidNotComplete"), SmartLocalization.LanguageManager.Instance.GetTextValue("Dialog.OK"), OnContinueAdErrorDialogDismissed, false);
		// Sets the same pause flag as the skipped path, so the countdown stops until
		// OnContinueAdErrorDialogDismissed runs.
		this.continueAdErrorDialogVisible = true;
	}

	public void OnContinueSkipButtonPressed()  {
		Game.GetInstance().PlayDefaultButtonSound();

		// Each press cuts about two seconds and rounds up to a whole second, with a floor of 1.
		// Example: 7.3 becomes 6, and 2.4 becomes 1. A countdown of exactly 1 drops below one on
		// the next tick and ends the game.
		if(this.continueCountdown > 1.0f && this.continueCountdown < 10.5f) {
			this.continueCountdown = Mathf.Max(Mathf.Ceil(this.continueCountdown - 2.0f), 1.0f);
		}
	}
}
