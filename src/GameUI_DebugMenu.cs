using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

/// <summary>
/// Debug menu, entered from the start screen's debug button; leaves back to the start screen.
/// </summary>
public class GameUI_DebugMenu : MonoBehaviour
{
	public GameObject debugMenuUI;
	public Text titleText;
	public Text infoText;

	public void _Start()
	{
		Hide();
	}

	public void Show()
	{
		titleText.text = LanguageManager.Instance.GetTextValue("DebugMenu.Title");
		setInfoText();
		debugMenuUI.SetActive(true);
	}

	public void Hide()
	{
		debugMenuUI.SetActive(false);
	}

	private void setInfoText()
	{
		CLsaveData.OwnedTrain train = CLsaveData.GetInstance().currentTrain;
		infoText.text = string.Format(LanguageManager.Instance.GetTextValue("DebugMenu.InfoFormat"), train.GetFuelPercentage(), train.GetRepairPercentage());
	}

	public void HandleBackButton()
	{
		if (Game.GetInstance().gameStateAge > 0.5f)
		{
			OnCloseButtonPressed();
		}
	}

	/// <summary>
	/// Sets the current train's fuel to the percentage given.
	/// </summary>
	public void OnSetFuelButtonPressed(int percentage)
	{
		Game.GetInstance().PlayDefaultButtonSound();
		CLsaveData.GetInstance().Debug_ForceSetFuelLevel(percentage);
		CLsaveData.GetInstance().Save();
		setInfoText();
	}

	/// <summary>
	/// Sets the current train's repair level to the percentage given.
	/// </summary>
	public void OnSetRepairButtonPressed(int percentage)
	{
		Game.GetInstance().PlayDefaultButtonSound();
		CLsaveData.GetInstance().Debug_ForceSetRepairLevel(percentage);
		CLsaveData.GetInstance().Save();
		setInfoText();
	}

	/// <summary>
	/// Adds test friends' scores for every distance from 1 to the one given.
	/// </summary>
	public void OnAddTestScoresButtonPressed(int maxScore)
	{
		Game.GetInstance().PlayDefaultButtonSound();
		GameManager.GetInstance().GetComponent<GameUI3D>().AddTestScores(1, maxScore);
	}

	public void OnCloseButtonPressed()
	{
		Game.GetInstance().PlayDefaultButtonSound();
		Game.GetInstance().SetGameState(Game.e_gameState.StartScreen);
	}
}
