/*
 * Runs a two-stage rating prompt: the player picks a star count, a follow-up panel for a low,
 * middle or high rating replaces the first, and each follow-up button ends the dialog. Ending
 * records the rating status to analytics and save data, notifies the caller and destroys the
 * dialog; Setup must run first.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class CLratingDialog : MonoBehaviour
{
	public GameObject stage1UI;
	public GameObject stage2UI_12star;
	public GameObject stage2UI_3star;
	public GameObject stage2UI_45star;
	
	private CLdialog.ButtonActionWithSender finishAction;
	private int numStars;
	
	public void Setup(CLdialog.ButtonActionWithSender _finishAction)
	{
		stage1UI.SetActive(true);
		stage2UI_12star.SetActive(false);
		stage2UI_3star.SetActive(false);
		stage2UI_45star.SetActive(false);
		finishAction = _finishAction;
	}
	
	/// <summary>
	/// Above 3 shows the rate panel and below 3 the feedback panel. Exactly 3 shows its own panel
	/// and dismisses itself with Medium after a one-second delay.
	/// </summary>
	public void OnRatingButtonPressed(int _numStars)
	{
		numStars = _numStars;
		Debug.Log("Rated "+numStars+" stars");
		Game.GetInstance().PlayDefaultButtonSound();
		stage1UI.SetActive(false);
		if (numStars > 3)
		{
			stage2UI_45star.SetActive(true);
		}
		else if (numStars < 3)
		{
			stage2UI_12star.SetActive(true);
		}
		else
		{
			stage2UI_3star.SetActive(true);
			dismiss(CLsaveData.e_ratingStatus.Medium, 1.0f);
		}
	}
	
	public void OnRateAcceptButtonPressed()
	{
		Game.GetInstance().PlayDefaultButtonSound();
		
		Debug.Log("DO RATE - Google");
		Application.OpenURL("market://details?id="+Application.bundleIdentifier);
		
		dismiss(CLsaveData.e_ratingStatus.High_Rated, 0);
	}
	
	public void OnRateDeclineButtonPressed()
	{
		Game.GetInstance().PlayDefaultButtonSound();
		dismiss(CLsaveData.e_ratingStatus.High_NotRated, 0);
	}
	
	public void OnFeedbackAcceptButtonPressed()
	{
		Game.GetInstance().PlayDefaultButtonSound();
		Application.OpenURL("http://feedback.example/");
		dismiss(CLsaveData.e_ratingStatus.Low_LeftFeedback, 0);
	}
	
	public void OnFeedbackDeclineButtonPressed()
	{
		Game.GetInstance().PlayDefaultButtonSound();
		dismiss(CLsaveData.e_ratingStatus.Low_NoFeedback, 0);
	}
	
	/// <summary>
	/// numStars keeps the value chosen in stage 1, so every dismiss path reports it. finishAction
	/// receives this GameObject before destruction, which happens after delay seconds.
	/// </summary>
	private void dismiss(CLsaveData.e_ratingStatus ratingStatus, float delay)
	{
		GameManager.GetInstance().GetComponent<CLanalytics>().RecordRating(numStars, ratingStatus);
		
		CLsaveData.GetInstance().SetRatingStatus(ratingStatus);
		
		if (finishAction != null)
		{
			finishAction(gameObject);
		}

		Destroy(gameObject, delay);
	}
}
