using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using SmartLocalization;

/// <summary>
/// Lists every owned train plus only the first unowned one in trainTypes order, with the selected
/// train pinned in the top section.
/// </summary>
public class GameUI_TrainScreen: MonoBehaviour
{
	private const int tipID_FuelEmpty = 201;

	public GameObject trainScreenUI;
	public Animator trainScreenAnimator;

	public GameObject trainScreenTopSection;
	public ScrollRect trainScreenScrollView;
	public GameObject trainScreenScrollViewContent;

	[Header("Prefabs")]
	public GameObject prefab_train_screen_panel_1;
    
	private GameObject[] trainScreenPanels;

	/// <summary>
	/// Set when the close animation starts and cleared when it finishes, so repeated close requests
	/// are ignored meanwhile.
	/// </summary>
	private bool	closing = false;

    //================================================================================
    
    public void _Start()
    {
        // Start shown
		trainScreenUI.SetActive(true);
        Hide();
    }
    
    public void Show()
	{
		// Update ordering and visibility
		populate();
		layout();

		// Reset scroll
		trainScreenScrollView.verticalNormalizedPosition = 1.0f;
        
        // Start animation
        trainScreenAnimator.SetBool("onscreen", true);
	}

	public void Hide()
	{
		// Hide all panels
		clear();
	}

	//-----------------------------------
    
	private void clear()
	{
		if (trainScreenPanels == null) { return; }

		// Destroys panels but keeps the array, so populate can reuse it; the array size is fixed
		// at the first populate call.
		for (int i = trainScreenPanels.Length-1 ; i >= 0 ; --i)
		{
			if (trainScreenPanels[i] != null)
			{
				GameObject.DestroyObject(trainScreenPanels[i]);
				trainScreenPanels[i] = null;
			}
		}
	}

	private void populate()
    {
		clear();
		
		TrainTypes availableTrains = GameManager.GetInstance().trainTypes;

		// Allocated once; if the trainTypes count later changed, indices would no longer match.
		if (trainScreenPanels == null) { trainScreenPanels = new GameObject[availableTrains.trainTypes.Length]; }

		int numUnownedTrainsShown = 0;
		for (int i = 0 ; i < availableTrains.trainTypes.Length ; ++i)
		{
			TrainTypes.TrainType trainType = availableTrains.trainTypes[i];
			CLsaveData.OwnedTrain ownedTrain = CLsaveData.GetInstance().GetOwnedTrain(trainType);

			// Decide if we should show this train

			if (ownedTrain != null || (ownedTrain == null && numUnownedTrainsShown == 0))
			{
				// Instantiate a new panel

				GameObject newTrainPanel = (GameObject)UnityEngine.Object.Instantiate(prefab_train_screen_panel_1);
				// Panel index matches the train type index, keeping null gaps for hidden trains so
				// layout preserves trainTypes order.
				trainScreenPanels[i] = newTrainPanel;

				// Get all resources we need to use

				TrainPanel trainPanel = newTrainPanel.GetComponent<TrainPanel>();
				
				// Populate the panel

				trainPanel.Populate(trainType, ownedTrain);

				// Show currently selected train expanded and others collapsed

				if (trainType == CLsaveData.GetInstance().currentTrain.trainType)
				{
					trainPanel.Expand();
				}
				else
				{
					trainPanel.Collapse();
				}

				// Count unowned trains shown
				
				if (ownedTrain == null)
				{
					numUnownedTrainsShown++;
				}
            }
            else
            {
            	trainScreenPanels[i] = null;
            }
		}
    }

	private void layout()
	{
		// Position the panels

		float y = 0;
        
		// Walks backwards so later train types are placed higher in the scroll list; the selected
		// panel goes to the top section and takes no scroll space.
		for (int i = trainScreenPanels.Length-1 ; i >= 0 ; --i)
		{
			GameObject panel = trainScreenPanels[i];
			if (panel != null)
			{
                RectTransform panelRectTransform = panel.GetComponent<RectTransform>();
                
				// NOTE: If we're not using the RectTransform system we can set i as the sibling index to ensure trains are shown in the right order
				
				if (CLsaveData.GetInstance().currentTrain == panel.GetComponent<TrainPanel>().ownedTrain)
				{
					// Move the current train panel to the top

                    panelRectTransform.anchoredPosition = new Vector2(0, 0);
					panel.transform.SetParent(trainScreenTopSection.transform, false);
				}
				else
				{
					// Add the non-selected train panel to the scroll area

					panelRectTransform.anchoredPosition = new Vector2(0, -y);
					// Each panel takes its height plus a 10-unit gap, e.g. three 100-high panels
					// give y = 330.
					y += (panelRectTransform.sizeDelta.y + 10.0f);

					panel.transform.SetParent(trainScreenScrollViewContent.transform, false);
				}
			}
		}
		
		// Now sort out the size of the scrolling content

		y -= 10.0f;

		// The trailing gap removed above, so three 100-high panels give a content height of 320.
		trainScreenScrollViewContent.GetComponent<RectTransform>().sizeDelta = new Vector2(0, y);
	}

	//================================================================================
	
	public void HandleBackButton()
	{
		// INPUT: Back button
		
		if (Game.GetInstance().gameStateAge > 1.0f) // NOTE: 1sec delay here is the transition animation time, any less could allow the game to change from trainscreen to a frresh start screen
		{
			OnTrainScreenCloseButtonPressed();
		}
	}
    
    public void OnTrainScreenCloseButtonPressed()
    {
		// Prevents RecreateTrain and the close animation from running twice while already closing.
		if (closing) { return; }

		if (Game.GetInstance().gameState == Game.e_gameState.TrainScreen)
		{
			Game.GetInstance().PlayDefaultButtonSound();
            
			// Recreate the train
			
			closeScreen();
		}
		else
		{
			Debug.LogError("This shouldn't happen");
		}
	}
	
	//-----------------------------------

	public void OnTrainPanelDidBuy(TrainPanel _tp)
	{
		closeScreen();
	}
	
	private void closeScreen()
	{
		// Recreate the train

		Game.GetInstance().RecreateTrain();

		// Start animation
		
		trainScreenAnimator.SetBool("onscreen", false);
		closing = true;
	}

	public void OnTrainPanelDidSelect(TrainPanel _tp)
	{
		closeScreen();
	}
	
	public void OnTrainPanelDidRefuel(TrainPanel _tp)
	{
		// User addressed current the tip (Refuelling), tells us not to show it again
		
		CLsaveData.GetInstance().SetSeenTip(tipID_FuelEmpty);
	}

	//================================================================================
	// Animation events
        
	void OnAppearAnimationCompleted()
	{
		// Show popup if necessary
		
		CLsaveData saveData = CLsaveData.GetInstance();
		// The fuel-empty tip appears only once, only with an empty tank, and never for players who
		// own ad removal.
		if (saveData.currentTrain.GetFuelPercentage() <= 0 && !saveData.HaveSeenTip(tipID_FuelEmpty) && !saveData.disableAdsOwned)
		{
			Game game = Game.GetInstance();
			
			if (game.tipDialogSound != null)
			{
				game.uiAudioSource.PlayOneShot(game.tipDialogSound);
			}
			
			game.gameUI_dialogManager.ShowTutorialDialog(LanguageManager.Instance.GetTextValue("Dialog.Tutorial.FuelEmpty"), LanguageManager.Instance.GetTextValue("Dialog.GotIt"), onTutorialDialogDismissed, false, false);
		}
	}
	
	private void onTutorialDialogDismissed()
	{
		Game.GetInstance().PlayDefaultButtonSound();
	}
	
	void OnDisappearAnimationCompleted()
	{
		// Cleared before the state change so a later Show starts able to close again.
		closing = false;

		// End the train screen state
		Game.GetInstance().SetGameState(Game.e_gameState.StartScreen);
	}
}
