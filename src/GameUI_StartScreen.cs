/*
 * Runs the title screen. Once OnSplashImagesDone has been called and Game is in the StartScreen
 * state, _Update animates the logo and buttons on and may schedule one delayed Google sign-in.
 * Every update also refreshes the coin multiplier banner and the sale button countdown from
 * CLsaveData. OnButtonsAppear begins a two-step tutorial that places a highlight over the ground
 * types button and then the train button, freezing Time.timeScale until each dialog is dismissed.
 * Until the splash finishes and, while the bottom buttons are shown, both tips are seen,
 * CanStartGame is false and the navigation handlers ignore presses.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUI_StartScreen : MonoBehaviour {
	/// <summary>
	/// These are save-data tip IDs. Once both are recorded as seen, the buttons tutorial no longer
	/// blocks CanStartGame.
	/// </summary>
	private const int tipID_groundTypesScreen = 202;
	private const int tipID_trainScreen = 203;
	
	public GameObject startScreenUI;
	public Animator logoAnimator;
	public Animator buttonsAnimator;
	public GameObject debugMenuButtonUI;
	public Button debugMenuButton;
	public Button groundTypesButton;
	public Sprite tutorialSprite;
	
	public Animator saleButtonAnimator;
	public UnityEngine.UI.Text saleButtonText;
	
	public GameObject bottomButtonsUI;
	public GameObject skipTutorialButtonUI;
	public GameObject trainButtonNumberOverlay;
	public UnityEngine.UI.Text trainButtonNumberOverlayText;
	
	public GameObject coinMultiplierStatusUI;
	public UnityEngine.UI.Text coinMultiplierStatusText;
	
	public AudioClip tipDialogSound;
	
	public GameObject tutorialHighlightUI;
	public RectTransform trainTutorialHighlightLocator;
	public RectTransform groundTypeTutorialHighlightLocator;
	
	public bool splashImagesDone { get; private set; }		// This is set to true when the splash images (Presents, Developed by, etc) have been shown and the animation is complete
	
	/// <summary>
	/// This holds the UI time left before automatic sign-in starts; a value of 0 or less means
	/// nothing is pending.
	/// </summary>
	private float autoAuthenticateCountdown;
	/// <summary>
	/// This makes the automatic sign-in decision happen once per instance, not on every return to
	/// the start screen.
	/// </summary>
	private bool haveAutoAuthenticated = false;
	
	public void _Start () {
		startScreenUI.SetActive (true);
		// The screen stays locked until OnSplashImagesDone sets this to true.
		splashImagesDone = false;
		
		Hide ();
	}
	
	public void Show () {
		bool shouldShowButtons = CLsaveData.GetInstance().ShouldShowStartScreenButtons();
		int groundTypeIndex = Game.GetInstance().startGroundType;
		bool showSkipTutorialButton = CLsaveData.GetInstance().ShouldShowSkipTutorialButton();
		// startGroundType must be a valid index into groundData.groundTypes, or this indexing
		// throws.
		GroundData.GroundType groundType = Game.GetInstance().groundData.groundTypes[groundTypeIndex];
		if (Game.GetInstance().isTutorial) {
			groundTypesButton.image.sprite = tutorialSprite;
		} else {
			// This falls back to the plain sprite when the ground type has no outline sprite.
			groundTypesButton.image.sprite = groundType.sprite_outline != null ? groundType.sprite_outline : groundType.sprite;
		}
		
		// The badge counts categories, not items: it is at most 2, one for an affordable upgrade
		// and one for an affordable new train.
		int numPurchasesAvailable = getNumPurchasesAvailable ();
		if (numPurchasesAvailable > 0) {
			trainButtonNumberOverlayText.text = ""+numPurchasesAvailable;
			trainButtonNumberOverlay.SetActive(true);
		} else {
			trainButtonNumberOverlay.SetActive(false);
		}
		
		skipTutorialButtonUI.SetActive (showSkipTutorialButton);
		
		bottomButtonsUI.SetActive (shouldShowButtons);
		// The debug button may be absent, so both Show and Hide null-check it.
		if (debugMenuButtonUI != null) {
			debugMenuButtonUI.SetActive (true);
		}
		
		// This cancels any pending automatic sign-in. _Update schedules a new one only if it has
		// not already made that decision.
		autoAuthenticateCountdown = 0;
	}
	
	public void Hide () {
		// The sale button object is reactivated so its Animator can run with onscreen false.
		// _Update sets onscreen again while a sale is running.
		saleButtonAnimator.gameObject.SetActive (true);
		saleButtonAnimator.SetBool ("onscreen", false);
		
		logoAnimator.SetBool ("onscreen", false);
		
		skipTutorialButtonUI.SetActive (false);
		
		buttonsAnimator.SetBool ("onscreen", false);
		if (debugMenuButtonUI != null) {
			debugMenuButtonUI.SetActive (false);
		}
		
		coinMultiplierStatusUI.SetActive (false);
	}
	
	public void _Update (float deltaTime) {
		if (Game.GetInstance().gameState == Game.e_gameState.StartScreen) {
			// The logo and buttons animate on a single time, when the splash is done and the logo
			// flag is still off; this also gates the sign-in decision below.
			if (splashImagesDone && logoAnimator.GetBool ("onscreen") == false) {
				logoAnimator.SetBool ("onscreen", true);
				buttonsAnimator.SetBool ("onscreen", true);
				
				if (!haveAutoAuthenticated) {
					// Reset this here instead of in Start because we want authentication to attempt at the start screen, but not if the UI had been hidden concurrently (eg, when loading ground type save data)
					if (CLsaveData.GetInstance().didGPGSSignOut) {
						Debug.Log ("Not automatically signing into GPGS because the player previously signed out");
					} else {
						autoAuthenticateCountdown = 1;		// Give it a little delay
					}
					
					// This is set even when sign-in is skipped, so the check is not repeated on
					// later visits.
					haveAutoAuthenticated = true;
				}
			}
		}
		
		
		int coinMultiplier = CLsaveData.GetInstance().GetCoinMultiplier();
		// The checks run in priority order: an owned doubler at x2, then an owned tripler at x3,
		// then a timed multiplier with its countdown. For example, a tripler owned with multiplier
		// 2 and no timed boost hides the banner.
		if (CLsaveData.GetInstance().coinDoublerOwned && coinMultiplier == 2) {
			coinMultiplierStatusText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("FrontEnd.CoinMultiplier_x2");
			coinMultiplierStatusUI.SetActive (true);
		} else if (CLsaveData.GetInstance().coinTriplerOwned && coinMultiplier == 3) {
			coinMultiplierStatusText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("FrontEnd.CoinMultiplier_x3");
			coinMultiplierStatusUI.SetActive (true);
		} else if (CLsaveData.GetInstance().temporaryCoinMultiplierActive) {
			int variableMult = CLsaveData.GetInstance().temporaryCoinMultiplierMultiple;
			string format = SmartLocalization.LanguageManager.Instance.GetTextValue("FrontEnd.CoinMultiplier_variableFormat");
			// The format receives the multiple as {0} and the remaining time, formatted by
			// CLutil.Format_HHMMSS, as {1}.
			coinMultiplierStatusText.text = string.Format(format, variableMult, CLutil.Format_HHMMSS(CLsaveData.GetInstance().GetTemporaryCoinMultiplierTimeLeft()));
			coinMultiplierStatusUI.SetActive (true);
		} else {
			coinMultiplierStatusUI.SetActive (false);
		}
		
		
		CLsaveData.SaleDetails saleDetails;
		int timeRemaining = CLsaveData.GetInstance().GetSaleTimeRemaining(out saleDetails);
		// A positive value keeps the sale button on and shows the countdown. Zero or less slides
		// it off only if it was on, resetting the text to 00:00.
		if (timeRemaining > 0) {
			if (!saleButtonAnimator.GetBool ("onscreen")) {
				saleButtonAnimator.SetBool ("onscreen", true);
			}
			saleButtonText.text = CLutil.Format_HHMMSS(timeRemaining);
			
			// Record that the player has seen the current sale. This only saves when the sale changes or user buys something, so it wont spam the disk.
			if (CLsaveData.GetInstance().RecordSaleSeen(saleDetails.startTime, saleDetails.flashSale)) {
				CLsaveData.GetInstance().Save ();
			}
		} else {
			if (saleButtonAnimator.GetBool ("onscreen")) {
				saleButtonText.text = "00:00";
				saleButtonAnimator.SetBool ("onscreen", false);
			}
		}
		
		// This counts down with GameManager.GetUIDeltaTime rather than the deltaTime argument.
		// Once the value set to 1 above drops to 0 or below, Google authentication starts once.
		if (autoAuthenticateCountdown > 0) {
			autoAuthenticateCountdown -= GameManager.GetInstance().GetUIDeltaTime();
			if (autoAuthenticateCountdown <= 0) {
				GameManager.GetInstance().GetComponent<CLgameCenterManager>().StartAuthenticate_Google ();
			}
		}
	}
	
	
	
	private void showTutorial1 () {
		// This climbs parents from the highlight until it reaches a RectTransform with a Canvas,
		// so a Canvas must exist among its ancestors.
		RectTransform gameUiTransform = tutorialHighlightUI.transform.parent.GetComponent<RectTransform> ();
		while (gameUiTransform.GetComponent<Canvas>() == null) {
			// If this block was reached then we havent yet found the root transform
			gameUiTransform = gameUiTransform.parent.GetComponent<RectTransform> ();
		}
		
		// The locator's world position is divided by the canvas scale to get an anchoredPosition;
		// for example, a locator at (540, 960) with canvas scale 0.5 places the highlight at
		// (1080, 1920).
		Vector2 pos = groundTypeTutorialHighlightLocator.position;
		pos.x /= gameUiTransform.localScale.x;
		pos.y /= gameUiTransform.localScale.y;
		
		RectTransform highlightUiTransform = tutorialHighlightUI.transform as RectTransform;
		highlightUiTransform.anchoredPosition = pos;
		
		tutorialHighlightUI.SetActive (true);
		
		if (tipDialogSound != null) {
			Game.GetInstance().uiAudioSource.PlayOneShot (tipDialogSound);
		}
		Game.GetInstance().gameUI_dialogManager.ShowTutorialDialog (SmartLocalization.LanguageManager.Instance.GetTextValue("Dialog.Tutorial.GroundTypesButton"), SmartLocalization.LanguageManager.Instance.GetTextValue("Dialog.GotIt"), onTutorialDialogDismissed1, false, true);
		// Freezing scaled time keeps the game still behind the dialog; onTutorialDialogDismissed2
		// restores it to 1.
		Time.timeScale = 0;
	}
	
	private void onTutorialDialogDismissed1 () {
		// No save happens here; the Save in onTutorialDialogDismissed2 runs after both tips are
		// recorded.
		CLsaveData.GetInstance().SetSeenTip (tipID_groundTypesScreen);
		
		Game.GetInstance().PlayDefaultButtonSound ();
		
		showTutorial2();
	}
	
	private void showTutorial2 () {
		// This uses the same positioning as showTutorial1 but targets the train button locator and
		// plays no tip sound.
		RectTransform gameUiTransform = tutorialHighlightUI.transform.parent.GetComponent<RectTransform> ();
		while (gameUiTransform.GetComponent<Canvas>() == null) {
			// If this block was reached then we havent yet found the root transform
			gameUiTransform = gameUiTransform.parent.GetComponent<RectTransform> ();
		}
		
		Vector2 pos = trainTutorialHighlightLocator.position;
		pos.x /= gameUiTransform.localScale.x;
		pos.y /= gameUiTransform.localScale.y;
		
		RectTransform highlightUiTransform = tutorialHighlightUI.transform as RectTransform;
		highlightUiTransform.anchoredPosition = pos;
		
		tutorialHighlightUI.SetActive (true);
		
		Game.GetInstance().gameUI_dialogManager.ShowTutorialDialog (SmartLocalization.LanguageManager.Instance.GetTextValue("Dialog.Tutorial.TrainScreenButton"), SmartLocalization.LanguageManager.Instance.GetTextValue("Dialog.GotIt"), onTutorialDialogDismissed2, false, true);
		Time.timeScale = 0;
	}
	
	private void onTutorialDialogDismissed2 () {
		CLsaveData.GetInstance().SetSeenTip (tipID_trainScreen);
		CLsaveData.GetInstance().Save ();
		
		Game.GetInstance().PlayDefaultButtonSound ();
		
		tutorialHighlightUI.SetActive (false);
		
		// Time scale must return to 1 here, because showTutorial1 and showTutorial2 both left it
		// at 0.
		Time.timeScale = 1;
		
		Game.GetInstance().OnStartScreenTutorialFinished();
	}
	
	
	
	public void OnSplashImagesDone () {
		splashImagesDone = true;
	}
	
	private bool shouldShowButtonsTutorial () {
		// This is true only while the bottom buttons are active and at least one of the two tips
		// is unseen.
		if (bottomButtonsUI.activeSelf) {
			if (!CLsaveData.GetInstance().HaveSeenTip (tipID_trainScreen) || !CLsaveData.GetInstance().HaveSeenTip (tipID_groundTypesScreen)) {
				return true;
			}
		}
		return false;
	}

	// Return false if the splash images have not finished animating, or the tutorial has not been completed		
	public bool CanStartGame () {
		return (splashImagesDone && !shouldShowButtonsTutorial());
	}
	
	public void OnButtonsAppear () {
		// Only the first step starts here; the second follows from the first dialog's dismissal
		// callback.
		if (shouldShowButtonsTutorial()) {
			showTutorial1 ();
		}	
	}
	
	public void OnDebugMenuButtonPressed () {
		if (Game.GetInstance().gameState == Game.e_gameState.StartScreen) {
			Game.GetInstance().PlayDefaultButtonSound ();
			// The debug menu switches state directly, without the CanStartGame check used by the
			// other buttons.
			Game.GetInstance().SetGameState(Game.e_gameState.DebugMenu);
		} else {
			Debug.LogError ("This shouldn't happen");
		}
	}
	
	public void OnSaleButtonPressed () {
		if (Game.GetInstance().gameState == Game.e_gameState.StartScreen) {
			if (!CanStartGame()) {
				return;
			}
			
			Game.GetInstance().PlayDefaultButtonSound ();
			// The coin store opens on the Starter pack without changing the game state.
			Game.GetInstance().gameUI_coinStore.Show(CoinStoreData.CoinPack.CoinPackType.Starter);
		} else {
			Debug.LogError ("This shouldn't happen");
		}
	}
	
	public void OnSettingsButtonPressed () {
		if (Game.GetInstance().gameState == Game.e_gameState.StartScreen) {
			if (!CanStartGame()) {
				return;
			}
			
			Game.GetInstance().PlayDefaultButtonSound ();
			// Settings is told to return to StartScreen when it closes.
			Game.GetInstance().gameUI_settings.SetCloseGameState(Game.e_gameState.StartScreen);
			Game.GetInstance().SetGameState(Game.e_gameState.Settings);
		} else {
			Debug.LogError ("This shouldn't happen");
		}
	}
	
	public void OnGroundTypesButtonPressed () {
		if (Game.GetInstance().gameState == Game.e_gameState.StartScreen) {
			if (!CanStartGame()) {
				return;
			}
			
			Game.GetInstance().PlayDefaultButtonSound ();
			Game.GetInstance().SetGameState(Game.e_gameState.GroundTypesScreen);
		} else {
			Debug.LogError ("This shouldn't happen");
		}
	}
	
	public void OnSkipTutorialButtonPressed () {
		if (Game.GetInstance().gameState == Game.e_gameState.StartScreen) {
			if (!CanStartGame()) {
				return;
			}
			
			Game.GetInstance().PlayDefaultButtonSound ();
			
			CLsaveData saveData = CLsaveData.GetInstance ();
			CLanalytics analytics = GameManager.GetInstance().GetComponent<CLanalytics>();
			// Analytics receives the current fail count and control method before the skip is
			// recorded in save data.
			analytics.RecordTutorialSkip (saveData.currentTutorialFails, saveData.controlMethod);
			
			saveData.RecordTutorialSkipped ();
			saveData.Save ();
			
			// Ground type index 0 is queued before the switch to Loading.
			Game.GetInstance().SetNextStartGroundType(0, false);
			Game.GetInstance().SetGameState(Game.e_gameState.Loading);
		} else {
			Debug.LogError ("This shouldn't happen");
		}
	}
	
	public void OnTrainScreenButtonPressed () {
		if (Game.GetInstance().gameState == Game.e_gameState.StartScreen) {
			if (!CanStartGame()) {
				return;
			}
			
			Game.GetInstance().PlayDefaultButtonSound ();
			Game.GetInstance().SetGameState(Game.e_gameState.TrainScreen);
		} else {
			Debug.LogError ("This shouldn't happen");
		}
	}
	
	
	
	private int getNumPurchasesAvailable () {
		TrainTypes trainTypes = GameManager.GetInstance().trainTypes;
		CLsaveData saveData = CLsaveData.GetInstance();
		
		int moneyAvailable = saveData.money;
		bool canUpgradeTrain = false;
		bool canBuyTrain = false;
		
		foreach (TrainTypes.TrainType trainType in trainTypes.trainTypes) {
			CLsaveData.OwnedTrain ownedTrain = saveData.GetOwnedTrain (trainType);
			if (ownedTrain != null) {
				// Player already owns engine
				if (ownedTrain.CanAddCarriage() && ownedTrain == CLsaveData.GetInstance().currentTrain && moneyAvailable >= trainType.extraCarriageCost) {
					canUpgradeTrain = true;
				}
			} else {
				// Any unowned train whose trainCost the player can afford counts as a possible
				// purchase.
				if (moneyAvailable >= trainType.trainCost) {
					canBuyTrain = true;
				}
			}
		}
		
		// For example, with money 500, a current-train carriage costing 300 and one unowned train
		// costing 800, this returns 1 + 0 = 1.
		return (canUpgradeTrain ? 1 : 0) + (canBuyTrain ? 1 : 0);
	}
}
