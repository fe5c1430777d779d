using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

/// <summary>
/// Free gift box, entered from the end screen. When a gift is due it is chosen, shown and applied
/// at once; otherwise the time to the next one counts down. Game gives this state no _Update or
/// back handling, so the screen drives itself and leaves through its close button.
/// </summary>
public class GameUI_FreeGift : MonoBehaviour
{
	public GameObject freeGiftUI;
	public Animator animator;

	public Text titleText;
	public Text giftNameText;
	public Text giftSubtitleText;
	public Text nextGiftText;
	public Transform giftContainer;

	private GameObject giftObject;

	//================================================================================

	public void _Start()
	{
		Hide();
	}

	public void Show()
	{
		CLsaveData saveData = CLsaveData.GetInstance();

		titleText.text = LanguageManager.Instance.GetTextValue("FreeGift.Title");

		if (saveData.GetTimeToFreeGift() == 0 || GameManager.GetInstance().alwaysGetFreeGift)
		{
			CLfreeGifts.FreeGift gift = GameManager.GetInstance().freeGifts.ChooseFreeGift();

			if (gift.prefab != null)
			{
				giftObject = (GameObject)Object.Instantiate(gift.prefab);
				giftObject.transform.SetParent(giftContainer, false);
			}
			giftNameText.text = LanguageManager.Instance.GetTextValue(gift.nameKey);
			giftSubtitleText.text = LanguageManager.Instance.GetTextValue(gift.subtitleKey);

			applyGift(gift);
			saveData.RecordCollectFreeGift();
			saveData.Save();
		}
		else
		{
			giftNameText.text = LanguageManager.Instance.GetTextValue("FreeGift.NotYet");
			giftSubtitleText.text = string.Empty;
		}
		setNextGiftText();

		freeGiftUI.SetActive(true);
		animator.SetBool("onscreen", true);
	}

	public void Hide()
	{
		if (giftObject != null)
		{
			Destroy(giftObject);
			giftObject = null;
		}
		freeGiftUI.SetActive(false);
	}

	private void applyGift(CLfreeGifts.FreeGift gift)
	{
		CLsaveData saveData = CLsaveData.GetInstance();
		Debug.Log("Free gift: " + gift.editorLabel);

		switch (gift.type)
		{
		case CLfreeGifts.e_freeGiftType.Coins:
			saveData.AddMoney(gift.parameter, true, false);
			break;
		case CLfreeGifts.e_freeGiftType.ExtraCarriage:
			saveData.AddCarriage(saveData.currentTrain);
			break;
		case CLfreeGifts.e_freeGiftType.TimedCoinMultiplier:
			saveData.SetTemporaryCoinMultiplier(gift.parameter, gift.parameter2);
			break;
		case CLfreeGifts.e_freeGiftType.TrainRefuel:
			saveData.Refuel(saveData.currentTrain);
			break;
		case CLfreeGifts.e_freeGiftType.TrainRepair:
			saveData.Repair(saveData.currentTrain);
			break;
		}
	}

	private void setNextGiftText()
	{
		nextGiftText.text = string.Format(LanguageManager.Instance.GetTextValue("FreeGift.NextGiftFormat"), CLutil.Format_HHMMSS(CLsaveData.GetInstance().GetTimeToFreeGift()));
	}

	void Update()
	{
		// The time to the next gift counts down while the screen is up.
		if (freeGiftUI.activeSelf)
		{
			setNextGiftText();
		}
	}

	//================================================================================

	public void OnCloseButtonPressed()
	{
		if (animator.GetBool("onscreen"))
		{
			Game.GetInstance().PlayDefaultButtonSound();
			Game.GetInstance().SetNextGameState(Game.e_gameState.GameOver_End);
			animator.SetBool("onscreen", false);
		}
	}

	// Animation Events

	void onDisappearAnimationCompleted()
	{
		if (Game.GetInstance().gameState == Game.e_gameState.FreeGift)
		{
			Game.GetInstance().SwitchToNextState();
		}
		else
		{
			Debug.LogError("This shouldn't happen");
		}
	}
}
