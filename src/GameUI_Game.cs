using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// In-game HUD: distance, best distance, coins, passengers, pause and Go buttons, the reverse bar
/// and the on-screen controls. Each part is toggled on its own; it starts hidden.
/// </summary>
public class GameUI_Game : MonoBehaviour {
	public Text distanceText;
	public Text bestDistanceText;
	public Text moneyText;
	public GameObject moneyAddButton;
	public Text passengersText;
	public GameObject pauseButton;
	public Image pauseButtonImage;
	public Sprite pauseSprite;
	public Sprite resumeSprite;
	public GameObject goButton;
	public Image reverseBarImage;

	[Header("Controls")]
	public GameObject turnLeftButton;
	public GameObject turnRightButton;
	public GameObject upButton;
	public GameObject downButton;
	public GameObject leftButton;
	public GameObject rightButton;

	/// <summary>
	/// The coin count on show; SetMoneyText rolls it toward CLsaveData.money. It snaps on the first
	/// call, since save data is not loaded yet at _Start.
	/// </summary>
	private float shownMoney;
	private int shownMoneyInt = -1;
	private bool moneyShownOnce = false;

	public void _Start () {
		HideDistance ();
		HideBestDistance ();
		HideMoney ();
		HidePassengers ();
		HidePause ();
		HideGo ();
		HideControls ();
	}

	/// <summary>
	/// The saved best only changes when the game ends, so a run that beats it shows its own score as best.
	/// </summary>
	public void SetDistanceText () {
		int distance = Game.GetInstance().distanceTravelledThisGame;
		distanceText.text = CLutil.FormatInteger (distance);
		bestDistanceText.text = string.Format (SmartLocalization.LanguageManager.Instance.GetTextValue ("Game.BestDistanceTextFormat"), CLutil.FormatInteger (Mathf.Max (distance, CLsaveData.GetInstance().bestScore)));
	}

	public void ShowDistance () {
		distanceText.gameObject.SetActive (true);
	}

	public void HideDistance () {
		distanceText.gameObject.SetActive (false);
	}

	public void ShowBestDistance () {
		bestDistanceText.gameObject.SetActive (true);
	}

	public void HideBestDistance () {
		bestDistanceText.gameObject.SetActive (false);
	}

	/// <summary>
	/// Called every frame in every state: rolls the shown count toward the real one on UI time and
	/// writes the text only when the whole number changes.
	/// </summary>
	public void SetMoneyText () {
		int money = CLsaveData.GetInstance().money;
		if (!moneyShownOnce) {
			moneyShownOnce = true;
			shownMoney = money;
		} else if (shownMoney != money) {
			// Fast enough to finish any roll in about half a second, but never slower than 20 coins a second.
			float step = Mathf.Max (20.0f, Mathf.Abs (money - shownMoney) * 2.0f) * GameManager.GetInstance().GetUIDeltaTime ();
			shownMoney = Mathf.MoveTowards (shownMoney, money, step);
		}
		int rounded = Mathf.RoundToInt (shownMoney);
		if (rounded != shownMoneyInt) {
			shownMoneyInt = rounded;
			moneyText.text = CLutil.FormatInteger (shownMoneyInt);
		}
	}

	/// <summary>
	/// Snaps the shown count to the real one, ending any roll.
	/// </summary>
	public void ResetMoneyText () {
		shownMoney = CLsaveData.GetInstance().money;
		shownMoneyInt = -1;
		SetMoneyText ();
	}

	/// <summary>
	/// Shows the coin counter; canBuy also shows the "+" button that opens the coin store, on the
	/// screens where coins are spent.
	/// </summary>
	public void ShowMoney (bool canBuy) {
		moneyText.gameObject.SetActive (true);
		moneyAddButton.SetActive (canBuy);
	}

	public void HideMoney () {
		moneyText.gameObject.SetActive (false);
		moneyAddButton.SetActive (false);
	}

	/// <summary>
	/// Opens the coin store at its first pack.
	/// </summary>
	public void OnMoneyAddButtonPressed () {
		Game.GetInstance().PlayDefaultButtonSound ();
		Game.GetInstance().gameUI_coinStore.Show (CoinStoreData.CoinPack.CoinPackType.Starter);
	}

	public void SetPassengersText () {
		Train train = Game.GetInstance().train;
		passengersText.text = train.GetNumPassengers () + "/" + train.GetMaxPassengers ();
	}

	public void ShowPassengers () {
		passengersText.gameObject.SetActive (true);
	}

	public void HidePassengers () {
		passengersText.gameObject.SetActive (false);
	}

	public void ShowPause () {
		pauseButton.SetActive (true);
	}

	public void HidePause () {
		pauseButton.SetActive (false);
	}

	/// <summary>
	/// The button shows the resume icon while paused.
	/// </summary>
	public void SetPauseState (bool paused) {
		pauseButtonImage.sprite = paused ? resumeSprite : pauseSprite;
	}

	public void OnPauseButtonPressed () {
		Game.GetInstance().HandlePauseButton ();
	}

	public void ShowGo () {
		reverseBarImage.fillAmount = 0;
		goButton.SetActive (true);
	}

	public void HideGo () {
		goButton.SetActive (false);
	}

	public void OnGoButtonPressed () {
		Game.GetInstance().PlayDefaultButtonSound ();
		Game.GetInstance().HandleGoButton ();
	}

	/// <summary>
	/// Reverse progress, 0 to 1, shown as the fill of the bar on the Go button.
	/// </summary>
	public void SetReversePercentage (float percentage) {
		reverseBarImage.fillAmount = percentage;
	}

	/// <summary>
	/// Shows the button set for the saved control method; swiping needs no buttons.
	/// </summary>
	public void ShowControls () {
		CLsaveData.e_controlMethod controlMethod = CLsaveData.GetInstance().controlMethod;
		bool turn = controlMethod == CLsaveData.e_controlMethod.TurnButtons;
		bool arrows = controlMethod == CLsaveData.e_controlMethod.ArrowButtons;
		turnLeftButton.SetActive (turn);
		turnRightButton.SetActive (turn);
		upButton.SetActive (arrows);
		downButton.SetActive (arrows);
		leftButton.SetActive (arrows);
		rightButton.SetActive (arrows);
	}

	public void HideControls () {
		turnLeftButton.SetActive (false);
		turnRightButton.SetActive (false);
		upButton.SetActive (false);
		downButton.SetActive (false);
		leftButton.SetActive (false);
		rightButton.SetActive (false);
	}

	/// <summary>
	/// Turns are relative to the heading: left of Up is Left, left of Left is Down, and so on. Before
	/// the first move the train heads up.
	/// </summary>
	public void OnTurnLeftButtonPressed () {
		switch (Game.GetInstance().currentDirection) {
		case Game.e_direction.Left:
			Game.GetInstance().HandleInputDown ();
			break;
		case Game.e_direction.Down:
			Game.GetInstance().HandleInputRight ();
			break;
		case Game.e_direction.Right:
			Game.GetInstance().HandleInputUp ();
			break;
		default:
			Game.GetInstance().HandleInputLeft ();
			break;
		}
	}

	public void OnTurnRightButtonPressed () {
		switch (Game.GetInstance().currentDirection) {
		case Game.e_direction.Right:
			Game.GetInstance().HandleInputDown ();
			break;
		case Game.e_direction.Down:
			Game.GetInstance().HandleInputLeft ();
			break;
		case Game.e_direction.Left:
			Game.GetInstance().HandleInputUp ();
			break;
		default:
			Game.GetInstance().HandleInputRight ();
			break;
		}
	}

	public void OnUpButtonPressed () {
		Game.GetInstance().HandleInputUp ();
	}

	public void OnDownButtonPressed () {
		Game.GetInstance().HandleInputDown ();
	}

	public void OnLeftButtonPressed () {
		Game.GetInstance().HandleInputLeft ();
	}

	public void OnRightButtonPressed () {
		Game.GetInstance().HandleInputRight ();
	}
}
