/*
 * Drives the settings panel. Show refreshes every button label from CLsaveData and localized
 * strings, then slides the panel on through the Animator's onscreen flag. Most buttons act only
 * while that flag is true. Buttons that leave the panel queue the next game state with Game and
 * clear the flag, and onDisappearAnimationCompleted later calls Game.SwitchToNextState while still
 * in the Settings state. Toggle buttons flip a CLsaveData flag, save at once and rewrite their own
 * label.
 */
using UnityEngine;

public class GameUI_Settings : MonoBehaviour {
	public GameObject settingsUI;
	public Animator settingsAnimator;
	public GameObject settingsRestorePurchasesButton;
	public UnityEngine.UI.Text settingsControlsButtonText;
	public UnityEngine.UI.Text settingsBatterySaverButtonText;
	public UnityEngine.UI.Text settingsMuteButtonText;
	public UnityEngine.UI.Text settingsDisableAdsButtonText;
	public GameObject settingsNotificationsButton;
	public UnityEngine.UI.Text settingsNotificationsButtonText;
	public GameObject GPGSSignInOutButton;
	public UnityEngine.UI.Text GPGSSignInOutButtonText;
	
	/// <summary>
	/// This is the state the close and back buttons return to. It keeps the enum's default value
	/// until SetCloseGameState is called, so callers set it before switching to Settings.
	/// </summary>
	private Game.e_gameState closeGameState;
	
	public void _Start() {
		Hide ();
	}
	
	public void Show () {
		// Labels are refreshed before the panel is activated, so it opens showing the current save
		// data.
		setControlsButtonText ();
		SetBatterySaverButtonText ();
		SetMuteButtonText ();
		SetDisableAdsButtonText ();
		settingsNotificationsButton.SetActive (true);
		SetNotificationsButtonText ();
		// The restore-purchases button is visible only when CLpurchaseManager reports that
		// restoring is supported.
		settingsRestorePurchasesButton.SetActive( GameManager.GetInstance().GetComponent<CLpurchaseManager>().IsRestorePurchasesSupported() );
		settingsUI.SetActive (true);
		// Setting onscreen to true starts the entry animation. The handlers below also read this
		// flag as their check that the panel is usable.
		settingsAnimator.SetBool ("onscreen", true);
		GPGSSignInOutButton.SetActive (true);
		setGPGSSignInOutButtonText ();
	}
	
	public void Hide () {
		// Hide only deactivates the object and leaves the Animator's onscreen value as it was.
		settingsUI.SetActive (false);
	}
	
	public void SetCloseGameState (Game.e_gameState _closeGameState) {
		closeGameState = _closeGameState;
	}
	
	/// <summary>
	/// This moves to the state queued by SetNextGameState. If the game is no longer in Settings, it
	/// logs an error and does not switch.
	/// </summary>
	private void onDisappearAnimationCompleted () {
		if (Game.GetInstance().gameState == Game.e_gameState.Settings) {
			Game.GetInstance().SwitchToNextState();
		} else {
			Debug.LogError ("This shouldn't happen");
		}
	}
	
	public void _Update () {
		// The Google authentication status is re-read every update, so the sign-in/out label
		// follows it even when it changes after the button press.
		setGPGSSignInOutButtonText ();
	}

	public void HandleBackButton () {
		// Give a delay to prevent accidental double clicking bug
		if (Game.GetInstance().gameStateAge > 0.5f) {
			OnSettingsCloseButtonPressed ();
		}
	}
	
	public void OnSettingsCloseButtonPressed () {
		// The onscreen check drops presses made while the panel is already animating off, so the
		// next state is queued only once.
		if (settingsAnimator.GetBool ("onscreen")) {
			Game.GetInstance().PlayDefaultButtonSound ();
			// This only queues the state; the actual switch happens through
			// onDisappearAnimationCompleted.
			Game.GetInstance().SetNextGameState (closeGameState);
			settingsAnimator.SetBool ("onscreen", false);
		}
	}
	
	private void setControlsButtonText () {
		// A control method other than these three leaves the label unchanged.
		switch (CLsaveData.GetInstance().controlMethod) {
		case CLsaveData.e_controlMethod.Swipe:
			settingsControlsButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Settings.ControlButtonSwipeText");
			break;
		case CLsaveData.e_controlMethod.TurnButtons:
			settingsControlsButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Settings.ControlButtonTurnButtonsText");
			break;
		case CLsaveData.e_controlMethod.ArrowButtons:
			settingsControlsButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Settings.ControlButtonArrowButtonsText");
			break;
		}
	}
	
	public void SetBatterySaverButtonText () {
		string format = SmartLocalization.LanguageManager.Instance.GetTextValue("Settings.BatterySaverButtonTextFormat");
		string enabledText = SmartLocalization.LanguageManager.Instance.GetTextValue( CLsaveData.GetInstance().batterySaverEnabled ? "Settings.On" : "Settings.Off" );
		// string.Format places the localized On or Off word into the format's {0} slot.
		settingsBatterySaverButtonText.text = string.Format (format, enabledText);
	}
	
	public void SetMuteButtonText () {
		string format = SmartLocalization.LanguageManager.Instance.GetTextValue("Settings.MuteButtonTextFormat");
		// The label answers whether sound is muted: sound enabled shows the No word, and sound
		// disabled shows Yes.
		string enabledText = SmartLocalization.LanguageManager.Instance.GetTextValue( CLsaveData.GetInstance().soundEnabled ? "Settings.No" : "Settings.Yes" );
		settingsMuteButtonText.text = string.Format (format, enabledText);
	}
	
	public void SetDisableAdsButtonText () {
		string format = SmartLocalization.LanguageManager.Instance.GetTextValue("Settings.DisableAdsButtonTextFormat");
		// The label is inverted the same way: ads enabled shows No, and ads disabled shows Yes.
		string enabledText = SmartLocalization.LanguageManager.Instance.GetTextValue( CLsaveData.GetInstance().adsEnabled ? "Settings.No" : "Settings.Yes" );
		settingsDisableAdsButtonText.text = string.Format (format, enabledText);
	}
	
	public void SetNotificationsButtonText () {
		string format = SmartLocalization.LanguageManager.Instance.GetTextValue("Settings.NotificationsButtonTextFormat");
		string onOffText = SmartLocalization.LanguageManager.Instance.GetTextValue( CLsaveData.GetInstance().notificationsEnabled ? "Settings.On" : "Settings.Off" );
		settingsNotificationsButtonText.text = string.Format (format, onOffText);
	}
	
	public void OnLanguageButtonPressed () {
		if (settingsAnimator.GetBool ("onscreen")) {
			Game.GetInstance().PlayDefaultButtonSound ();
			Game.GetInstance().SetNextGameState(Game.e_gameState.Language);
			settingsAnimator.SetBool ("onscreen", false);
		}
	}
	
	public void OnControlsButtonPressed () {
		if (settingsAnimator.GetBool ("onscreen")) {
			Game.GetInstance().PlayDefaultButtonSound ();
			
			CLsaveData saveData = CLsaveData.GetInstance();
			
			// Each press cycles Swipe to TurnButtons to ArrowButtons and back to Swipe; for
			// example, a player on ArrowButtons pressing once returns to Swipe.
			switch (saveData.controlMethod) {
			case CLsaveData.e_controlMethod.Swipe:
				saveData.SetControlMethod (CLsaveData.e_controlMethod.TurnButtons);
				break;
			case CLsaveData.e_controlMethod.TurnButtons:
				saveData.SetControlMethod (CLsaveData.e_controlMethod.ArrowButtons);
				break;
			case CLsaveData.e_controlMethod.ArrowButtons:
				saveData.SetControlMethod (CLsaveData.e_controlMethod.Swipe);
				break;
			}
			// The choice is saved immediately rather than when the panel closes.
			saveData.Save ();
			
			setControlsButtonText ();
		}
	}
	
	public void OnRestorePurchasesButtonPressed () {
		// Unlike most handlers here, this one runs without the onscreen check.
		Game.GetInstance().PlayDefaultButtonSound ();
		
		GameManager.GetInstance().GetComponent<CLpurchaseManager>().StartRestorePurchases();
	}
	
	public void OnDisableAdsButtonPressed () {
		if (settingsAnimator.GetBool ("onscreen")) {
			Game.GetInstance().PlayDefaultButtonSound ();
			
			// If ad removal is already owned, or ads are currently off, the button just flips the
			// setting. Otherwise, turning ads off goes through a confirm dialog that leads to the
			// store.
			if (CLsaveData.GetInstance().disableAdsOwned || !CLsaveData.GetInstance().adsEnabled) {
				toggleDisableAds ();
			} else {
				// Null is passed as the No callback; only the Yes button triggers
				// OnDisableAdsPurchaseConfirm.
				Game.GetInstance().gameUI_dialogManager.Show2ButtonDialog (SmartLocalization.LanguageManager.Instance.GetTextValue("Dialog.DisableAdsConfirm.Body"), SmartLocalization.LanguageManager.Instance.GetTextValue("Dialog.DisableAdsConfirm.No"), null, SmartLocalization.LanguageManager.Instance.GetTextValue("Dialog.DisableAdsConfirm.Yes"), OnDisableAdsPurchaseConfirm);
			}
		}
	}
	
	private void OnDisableAdsPurchaseConfirm () {
		Game.GetInstance().PlayDefaultButtonSound ();
		// The store is told to return to Settings when it closes, and the panel animates off as
		// the store state is queued.
		Game.GetInstance().gameUI_store.SetCloseGameState (Game.e_gameState.Settings);
		Game.GetInstance().SetNextGameState(Game.e_gameState.Store);
		settingsAnimator.SetBool ("onscreen", false);
	}
	
	private void toggleDisableAds () {
		// For example, with adsEnabled false this sets it to true, saves, and relabels the button
		// to the No word.
		CLsaveData.GetInstance().SetAdsEnabled( !CLsaveData.GetInstance().adsEnabled );
		CLsaveData.GetInstance().Save ();
		SetDisableAdsButtonText ();
	}
	
	public void OnNotificationsButtonPressed () {
		if (settingsAnimator.GetBool ("onscreen")) {
			Game.GetInstance().PlayDefaultButtonSound ();
			CLsaveData.GetInstance().SetNotificationsEnabled( !CLsaveData.GetInstance().notificationsEnabled );
			CLsaveData.GetInstance().Save ();
			SetNotificationsButtonText ();
			
			// Turning notifications off also cancels any already scheduled through
			// CLnotificationsManager; turning them on schedules nothing here.
			if (!CLsaveData.GetInstance().notificationsEnabled) {
				GameManager.GetInstance().GetComponent<CLnotificationsManager>().CancelAllNotifications ();
			}
		}
	}
	
	public void OnCreditsButtonPressed () {
		if (settingsAnimator.GetBool ("onscreen")) {
			Game.GetInstance().PlayDefaultButtonSound ();
			Game.GetInstance().SetNextGameState(Game.e_gameState.Credits);
			settingsAnimator.SetBool ("onscreen", false);
		}
	}
	
	public void OnBatterySaverButtonPressed () {
		// There is no onscreen check here. After saving, Game reapplies its performance settings
		// from the saved battery-saver flag.
		Game.GetInstance().PlayDefaultButtonSound ();
		CLsaveData.GetInstance().SetBatterySaverEnabled( !CLsaveData.GetInstance().batterySaverEnabled );
		CLsaveData.GetInstance().Save ();
		SetBatterySaverButtonText ();
		Game.GetInstance().PerfSettingsSetFromSaveData ();
	}
	
	public void OnMuteButtonPressed () {
		// The sound flag flips before the click plays, so muting is silent and unmuting is
		// audible.
		CLsaveData.GetInstance().SetSoundEnabled( !CLsaveData.GetInstance().soundEnabled );
		CLsaveData.GetInstance().Save ();
		SetMuteButtonText ();
		Game.GetInstance().PlayDefaultButtonSound ();				// Play Sound after mute setting applied
	}
	
	private void setGPGSSignInOutButtonText () {
		CLgameCenterManager gameCenterMan = GameManager.GetInstance().GetComponent<CLgameCenterManager>();
		// The label offers the opposite of the current Google authentication state.
		if (gameCenterMan.IsAuthenticated_Google ()) {
			GPGSSignInOutButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("Settings.GPGSSignOut");
		} else {
			GPGSSignInOutButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue ("Settings.GPGSSignIn");
		}
	}
	
	public void OnGPGSSignInOutButtonPressed () {
		Game.GetInstance().PlayDefaultButtonSound ();
		
		CLgameCenterManager gameCenterMan = GameManager.GetInstance().GetComponent<CLgameCenterManager>();
		// A sign-out is remembered in save data, which makes the start screen skip automatic
		// sign-in. A manual sign-in attempt clears that flag.
		if (gameCenterMan.IsAuthenticated_Google ()) {
			gameCenterMan.SignOut_Google ();
			CLsaveData.GetInstance().SetDidGPGSSignOut (true);
			CLsaveData.GetInstance().Save ();
		} else {
			gameCenterMan.StartAuthenticate_Google ();
			CLsaveData.GetInstance().SetDidGPGSSignOut (false);
			CLsaveData.GetInstance().Save ();
		}
	}
}
