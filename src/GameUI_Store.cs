/*
 * Runs the in-app store screen as a small state machine that _Update polls every frame. Network
 * reachability and the purchase manager's initialised and in-progress flags decide which panel is
 * visible: refreshing, offline, active, purchasing or restoring. setState is the only place that
 * swaps panels. Entering Active also caches the products and fills in prices and button states.
 * The purchase and restore handlers jump straight to Purchasing or Restoring, and _Update moves
 * back once the manager reports it has finished. Clearing the animator's "onscreen" bool plays the
 * exit animation, and its event then applies closeGameState.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using UnityEngine.Purchasing;

public class GameUI_Store : MonoBehaviour
{
	public GameObject storeUI;
	public Animator storeAnimator;

	public GameObject storeRestorePurchasesButton;
	public GameObject refreshingUI;
	public GameObject offlineUI;
	public GameObject activeUI;
	public GameObject purchasingUI;
	public GameObject restoringUI;

	public Button coinMultiplierButton;
	public Text coinMultiplierButtonTitleText;
	public Text coinMultiplierButtonPriceText;
	public Text coinMultiplierButtonSubtitleText;

	public Button disableAdsButton;
	public Text disableAdsButtonTitleText;
	public Text disableAdsButtonPriceText;
	public Text disableAdsButtonSubtitleText;

	public Button restorePurchasesButton;
	public Text restorePurchasesButtonTitleText;
	public Text restorePurchasesButtonSubtitleText;

	//================================================================================
	
	public enum State
	{
		NotInitialised,
		Offline_NotInitialised,
		Offline_Initialised,
		Active,
		Purchasing,
		Restoring
	}
	
	/// <summary>
	/// Only changed through setState, which also swaps the visible sub-panel and resets stateAge.
	/// </summary>
	private State state;
	/// <summary>
	/// Seconds since the last setState, summed from the UI delta time. Every transition in _Update
	/// waits until this passes 0.5 or 1.0, so a brief flag change does not flicker the panels. For
	/// example, if Active is entered at 0 and the device goes offline at 0.3, the offline panel
	/// appears only once stateAge exceeds 1.0.
	/// </summary>
	private float stateAge;
	
	//-----------------------------------
	
	private CLpurchaseManager.IAPinfo coinMultiplierIAP = null;
	/// <summary>
	/// Both IAP fields are refreshed each time setState enters Active and are read by the button
	/// handlers. A field is null when the manager returned no product of that type, and in that
	/// case its button is left non-interactable.
	/// </summary>
	private CLpurchaseManager.IAPinfo disableAdsIAP = null;

	//-----------------------------------
	
	private Game.e_gameState closeGameState;

	//================================================================================

	public void _Start()
	{
		// Initialise State
		state = State.NotInitialised;
		// The fields and panels are set directly here rather than through setState. The state
		// already holds its default of NotInitialised, so setState would return early and leave
		// the panels untouched.
		stateAge = 0.0f;
		
		// Update UI
		refreshingUI.SetActive(true);
		offlineUI.SetActive(false);
		activeUI.SetActive(false);
		purchasingUI.SetActive(false);
		restoringUI.SetActive(false);

		// Hook up events
		//NOTE: This would normally go in OnEnable but that doesn't work for the SmartLocalization language manager because the Awake() function of SmartLocalization's language manager
		//		creates the instance for us and registers our event handlers. OnEnable is called first however, trying to access an invalid Instance of the language manager.

		LanguageManager.Instance.OnChangeLanguage += onChangeLanguage;

		// Start hidden
		Hide();
	}

	public void Show()
	{
		// Whether restore is supported is checked again on every Show, so the button follows the
		// purchase manager's current answer.
		storeRestorePurchasesButton.SetActive(GameManager.GetInstance().GetComponent<CLpurchaseManager>().IsRestorePurchasesSupported());
		storeUI.SetActive(true);
		// "onscreen" drives the enter and exit animations, and OnStoreCloseButtonPressed reads it
		// back to tell whether the store is showing.
		storeAnimator.SetBool("onscreen", true);
	}
	
	public void Hide()
	{
		storeUI.SetActive(false);
	}

	//-----------------------------------

	public void SetCloseGameState(Game.e_gameState _closeGameState)
	{
		closeGameState = _closeGameState;
	}

	// Animation Events

	void onDisappearAnimationCompleted()
	{
		// Set the game state if we are still in the store screen. (If flow was interrupted we may have skipped to another state already)
		if (Game.GetInstance().gameState == Game.e_gameState.Store)
		{
			// Called as an animation event at the end of the exit animation started by
			// OnStoreCloseButtonPressed.
			Game.GetInstance().SetGameState(closeGameState);
		}
		else
		{
			Debug.LogError("This shouldn't happen");
		}
	}

	//================================================================================

	void onChangeLanguage(LanguageManager languageManager)
	{
		// Update dynamic text
		if (CLsaveData.GetInstance().coinDoublerOwned == false)		// If owned, these will never need loc-ing as they will never be used
		{
			// Only the multiplier title and subtitle are refreshed here, using the same
			// doubler-or-tripler choice as the Active branch of setState. The prices and the
			// disable-ads texts change only on the next entry into Active.
			coinMultiplierButtonTitleText.text = LanguageManager.Instance.GetTextValue("TrainStore.CoinDoublerTitleText");
			coinMultiplierButtonSubtitleText.text = LanguageManager.Instance.GetTextValue("TrainStore.CoinDoublerSubtitleText");
		}
		else
		{
			coinMultiplierButtonTitleText.text = LanguageManager.Instance.GetTextValue("TrainStore.CoinTriplerTitleText");
			coinMultiplierButtonSubtitleText.text = LanguageManager.Instance.GetTextValue("TrainStore.CoinTriplerSubtitleText");
		}
	}

	//================================================================================

	public void _Update()
	{
		// Leaves the timer and state frozen while the component is disabled.
		if (!enabled)
		{
			return;
		}

		// Update state age timer
		
		stateAge += GameManager.GetInstance().GetUIDeltaTime();
		
		// Determine all our flags
		
		bool isOnline = (Application.internetReachability != NetworkReachability.NotReachable);
		// Both flags are read once per frame, so every case below works from the same snapshot.
		bool isPurchaseInProgress = GameManager.GetInstance().GetComponent<CLpurchaseManager>().IsPurchaseInProgress();
		bool isRestoreInProgress = GameManager.GetInstance().GetComponent<CLpurchaseManager>().IsRestoreInProgress();
		
		// Update depending on state
		
		switch (state)
		{
		    case State.NotInitialised:
            {
                // The initialised check comes before the offline check. If the manager is
                // initialised while offline, the store still goes Active first and then drops to
                // Offline_Initialised after Active's own 1.0 second delay.
                if (GameManager.GetInstance().GetComponent<CLpurchaseManager>().IsInitialised())
				{
		            if (stateAge > 0.5f)
		            {
		                setState(State.Active);
		            }
                }
				else
				if (!isOnline)
				{
					if (stateAge > 0.5f)
					{
						setState(State.Offline_NotInitialised);
					}
				}
			}
			break;
			
		    // Coming back online returns to NotInitialised rather than Active, so initialisation
		    // is checked again before any products are shown.
		    case State.Offline_NotInitialised:
			{
				if (isOnline)
				{
					if (stateAge > 0.5f)
					{
						setState(State.NotInitialised);
					}
				}
			}
			break;
			
		    case State.Offline_Initialised:
			{
				if (isOnline)
				{
					if (stateAge > 0.5f)
					{
						setState(State.Active);
					}
				}
			}
			break;
			
		    // Losing the connection takes priority over a purchase or restore in progress, because
		    // it is tested first.
		    case State.Active:
			{
				if (!isOnline)
				{
					if (stateAge > 1.0f)
					{
						setState(State.Offline_Initialised);
					}
				}
				else if (isPurchaseInProgress)
				{
					if (stateAge > 1.0f)
					{
						setState(State.Purchasing);
					}
				}
				else if (isRestoreInProgress)
				{
					if (stateAge > 1.0f)
					{
						setState(State.Restoring);
					}
				}
			}
			break;
			
		    // Once the manager no longer reports a purchase in progress and at least 0.5 seconds
		    // have passed in this state, a result dialog is shown and the state moves on. This
		    // happens once, because setState resets the state straight away.
		    case State.Purchasing:
			{
				if (!isPurchaseInProgress)
				{
					if (stateAge > 0.5f)
					{
						if (GameManager.GetInstance().GetComponent<CLpurchaseManager>().DidLastPurchaseSucceed())
						{ Game.GetInstance().gameUI_dialogManager.ShowStandardDialog(LanguageManager.Instance.GetTextValue("CoinStore.PurchaseComplete"), LanguageManager.Instance.GetTextValue("Dialog.OK"), OnPurchaseComplete, false); }
						else
						{
							PurchaseFailureReason lastFailureReason = GameManager.GetInstance().GetComponent<CLpurchaseManager>().GetLastPurchaseFailureReason();
							string failureMessage = string.Empty;
							// PurchasingUnavailable gets its own message, and the other reasons
							// listed share a generic one. UserCancelled, and any reason not listed
							// here, leave the message empty, so no dialog appears.
							switch (lastFailureReason)
							{
								case PurchaseFailureReason.ExistingPurchasePending:
								case PurchaseFailureReason.ProductUnavailable:
								case PurchaseFailureReason.SignatureInvalid:
								case PurchaseFailureReason.PaymentDeclined:
								case PurchaseFailureReason.DuplicateTransaction:
								{
									failureMessage = "Purchase Failed. Please try again later.";
									break;
								}
								case PurchaseFailureReason.PurchasingUnavailable:
								{
									failureMessage = "Purchasing Unavailable. Please check your device settings and try again.";
									break;
								}
								case PurchaseFailureReason.UserCancelled:
								{
									// The user chose to cancel, nothing to report
									break;
								}
							}
							
							if (failureMessage != string.Empty)
							{ Game.GetInstance().gameUI_dialogManager.ShowStandardDialog(failureMessage, "OK", null, false); }

						}
						
						// The state to return to depends on reachability in this frame, so a
						// purchase that finishes offline lands on the offline panel.
						if (isOnline == false)
						{
							setState(State.Offline_Initialised);
						}
						else
						{
							setState(State.Active);
						}
					}
				}
			}
			break;
			
		    case State.Restoring:
			{
				if (!isRestoreInProgress)
				{
					if (stateAge > 0.5f)
					{
						if (isOnline == false)
						{
							setState(State.Offline_Initialised);
						}
						else
						{
							setState(State.Active);
						}
					}
				}
			}
			break;
		}
	}
	
	//================================================================================
	
	void OnPurchaseComplete()
	{
	}
	
	//================================================================================

	void setState(State newState)
	{
		// Setting the current state again does nothing, so stateAge keeps counting and the panels
		// are not rebuilt.
		if (newState == state)
		{
			return;
		}

		state = newState;
		stateAge = 0.0f;
		
		// Update UI

		switch (state)
		{
			case State.NotInitialised:
			{
				refreshingUI.SetActive(true);
				offlineUI.SetActive(false);
				activeUI.SetActive(false);
				purchasingUI.SetActive(false);
				restoringUI.SetActive(false);
			}
			break;
				
			case State.Offline_NotInitialised:
			{
				refreshingUI.SetActive(false);
				offlineUI.SetActive(true);
				activeUI.SetActive(false);
				purchasingUI.SetActive(false);
				restoringUI.SetActive(false);
			}
			break;
				
			case State.Offline_Initialised:
			{
				refreshingUI.SetActive(false);
				offlineUI.SetActive(true);
				activeUI.SetActive(false);
				purchasingUI.SetActive(false);
				restoringUI.SetActive(false);
			}
			break;
				
			case State.Active:
			{
				// Product texts, prices and interactability are rebuilt every time Active is
				// entered, so ownership gained from a purchase or restore shows up on return.
				CLsaveData saveData = CLsaveData.GetInstance();

				// Coin Doubler
				
				if (saveData.coinDoublerOwned == false)
				{
					coinMultiplierButtonTitleText.text = LanguageManager.Instance.GetTextValue("TrainStore.CoinDoublerTitleText");
					coinMultiplierButtonSubtitleText.text = LanguageManager.Instance.GetTextValue("TrainStore.CoinDoublerSubtitleText");

					coinMultiplierIAP = GameManager.GetInstance().GetComponent<CLpurchaseManager>().GetIAPWithType(CLpurchaseManager.e_itemType.CoinDoubler);
					// When no product is found, the price shows the localised not-applicable text
					// and the button is disabled.
					coinMultiplierButtonPriceText.text = (coinMultiplierIAP != null ? coinMultiplierIAP.product.GetLocalizedPriceString() : LanguageManager.Instance.GetTextValue("TrainStore.NotApplicable"));
					
					coinMultiplierButton.interactable = (coinMultiplierIAP != null);
				}
				else
				{
					coinMultiplierButtonTitleText.text = LanguageManager.Instance.GetTextValue("TrainStore.CoinTriplerTitleText");
					coinMultiplierButtonSubtitleText.text = LanguageManager.Instance.GetTextValue("TrainStore.CoinTriplerSubtitleText");

					coinMultiplierIAP = GameManager.GetInstance().GetComponent<CLpurchaseManager>().GetIAPWithType(CLpurchaseManager.e_itemType.CoinTripler);
					// The multiplier button has three outcomes. If the doubler is not owned, it
					// offers the doubler. If the doubler is owned but the tripler is not, it
					// offers the tripler. If both are owned, it shows the owned text and cannot be
					// pressed.
					if (saveData.coinTriplerOwned == false)
					{
						coinMultiplierButtonPriceText.text = (coinMultiplierIAP != null ? coinMultiplierIAP.product.GetLocalizedPriceString() : LanguageManager.Instance.GetTextValue("TrainStore.NotApplicable"));
						
						coinMultiplierButton.interactable = (coinMultiplierIAP != null);
					}
					else
					{
						coinMultiplierButtonPriceText.text = LanguageManager.Instance.GetTextValue("TrainStore.OwnedText");
						coinMultiplierButton.interactable = false;
					}
				}
				
				// Disable Ads
				
				disableAdsButtonTitleText.text = LanguageManager.Instance.GetTextValue("TrainStore.DisableAdsButtonTitle");
				disableAdsButtonSubtitleText.text = LanguageManager.Instance.GetTextValue("TrainStore.DisableAdsButtonSubtitle");
				
				// The product is fetched even when already owned, but it is only used for the
				// price when the item is not owned.
				disableAdsIAP = GameManager.GetInstance().GetComponent<CLpurchaseManager>().GetIAPWithType(CLpurchaseManager.e_itemType.DisableAds);
				if (saveData.disableAdsOwned == false)
				{
					disableAdsButtonPriceText.text = (disableAdsIAP != null ? disableAdsIAP.product.GetLocalizedPriceString() : "N/A");
					disableAdsButton.interactable = (disableAdsIAP != null);
				}
				else
				{
					disableAdsButtonPriceText.text = LanguageManager.Instance.GetTextValue("TrainStore.OwnedText");
					disableAdsButton.interactable = false;
				}
				
				// Update UI
				
				refreshingUI.SetActive(false);
				offlineUI.SetActive(false);
				activeUI.SetActive(true);
				purchasingUI.SetActive(false);
				restoringUI.SetActive(false);
                
			}
			break;
				
			case State.Purchasing:
			{
				refreshingUI.SetActive(false);
				offlineUI.SetActive(false);
				activeUI.SetActive(false);
				purchasingUI.SetActive(true);
				restoringUI.SetActive(false);
			}
			break;
				
			case State.Restoring:
			{
				refreshingUI.SetActive(false);
				offlineUI.SetActive(false);
				activeUI.SetActive(false);
				purchasingUI.SetActive(false);
				restoringUI.SetActive(true);
			}
			break;
		}
	}
	
	//================================================================================
	
	public void HandleBackButton()
	{
		// Back presses within 0.5 seconds of the last game state change are ignored.
		if (Game.GetInstance().gameStateAge > 0.5f)
		{
			OnStoreCloseButtonPressed(true);
		}
	}

	public void OnStoreCloseButtonPressed(bool playSound = true)
	{
		// The check on "onscreen" stops repeated presses from replaying the sound or restarting
		// the exit animation.
		if (storeAnimator.GetBool("onscreen"))
		{
			if (playSound) { Game.GetInstance().PlayDefaultButtonSound(); }
			storeAnimator.SetBool("onscreen", false);
		}
	}
	
	public void OnCoinMultiplierButtonPressed()
	{
		Debug.Log("Start Purchase: " + coinMultiplierButtonTitleText.text + " (" + coinMultiplierIAP.product.GetLocalizedTitle() + ")");

		Game.GetInstance().PlayDefaultButtonSound();
		// The state switches before the purchase starts, so the purchasing panel shows at once.
		// The product used is the one cached on the last entry into Active.
		setState(State.Purchasing);
		GameManager.GetInstance().GetComponent<CLpurchaseManager>().StartPurchase(coinMultiplierIAP.product);
	}
	
	public void OnDisableAdsButtonPressed()
	{
		Debug.Log("Start Purchase: " + disableAdsButtonTitleText.text + " (" + disableAdsIAP.product.GetLocalizedTitle() + ")");

		Game.GetInstance().PlayDefaultButtonSound();
		setState(State.Purchasing);
		GameManager.GetInstance().GetComponent<CLpurchaseManager>().StartPurchase(disableAdsIAP.product);
	}
	
	public void OnRestorePurchasesButtonPressed()
	{
		Debug.Log("Start Restore Purchases");
		
		// When restore is not supported the press does nothing: no sound plays and the state does
		// not change.
		if (GameManager.GetInstance().GetComponent<CLpurchaseManager>().IsRestorePurchasesSupported())
		{
			Game.GetInstance().PlayDefaultButtonSound();
			setState(State.Restoring);
			GameManager.GetInstance().GetComponent<CLpurchaseManager>().StartRestorePurchases();
		}
	}
}
