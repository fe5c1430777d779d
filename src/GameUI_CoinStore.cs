using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using UnityEngine.Purchasing;

/// <summary>
/// Coin-pack store overlay, opened on top of any state when the player is short of coins or
/// taps the sale button. It never adds coins itself: CLpurchaseManager credits a successful
/// purchase. Drives itself with Update on UI time, since Game has no state for it.
/// </summary>
public class GameUI_CoinStore : MonoBehaviour
{
	public GameObject coinStoreUI;
	public Animator animator;

	public Text titleText;
	public Text subtitleText;
	public Text statusText;
	public RectTransform packsContainer;

	[Header("Prefabs")]
	public GameObject prefab_coin_pack_panel;

	public enum State
	{
		NotInitialised,
		Offline,
		Active,
		Purchasing
	}

	private State state;
	private float stateAge;

	private CoinStoreData coinStoreData;
	private GameObject[] packPanels;
	/// <summary>
	/// Index of the pack the store points at.
	/// </summary>
	private int highlightedPack;

	//================================================================================

	public void _Start()
	{
		coinStoreData = new CoinStoreData(GameManager.GetInstance().GetComponent<CLpurchaseManager>().iaps);
		Hide();
	}

	/// <summary>
	/// Opens pointing at the smallest pack that covers the coins still needed for an item of this price.
	/// </summary>
	public void Show(int price)
	{
		int coinsNeeded = price - CLsaveData.GetInstance().money;
		open(string.Format(LanguageManager.Instance.GetTextValue("CoinStore.NeedMoreCoinsFormat"), CLutil.FormatCost(coinsNeeded)), coinStoreData.GetSmallestPackCovering(coinsNeeded));
	}

	/// <summary>
	/// Opens pointing at the pack of that type (the sale button opens on the Starter pack).
	/// </summary>
	public void Show(CoinStoreData.CoinPack.CoinPackType packType)
	{
		open(LanguageManager.Instance.GetTextValue(isSale() ? "CoinStore.SaleSubtitle" : "CoinStore.Subtitle"), (int)packType);
	}

	public void Hide()
	{
		clear();
		coinStoreUI.SetActive(false);
	}

	/// <summary>
	/// True from Show until the close starts; a tap must not start a game meanwhile.
	/// </summary>
	public bool IsOnscreen()
	{
		return animator.GetBool("onscreen");
	}

	/// <summary>
	/// True until the disappear animation has finished.
	/// </summary>
	public bool IsActive()
	{
		return coinStoreUI.activeSelf;
	}

	/// <summary>
	/// Back button: closes the store if it is open.
	/// </summary>
	public bool TryToDismissCoinStore()
	{
		if (IsOnscreen())
		{
			OnCloseButtonPressed();
			return true;
		}
		return false;
	}

	private void open(string subtitle, int pack)
	{
		titleText.text = LanguageManager.Instance.GetTextValue("CoinStore.Title");
		subtitleText.text = subtitle;
		highlightedPack = pack;
		coinStoreUI.SetActive(true);
		animator.SetBool("onscreen", true);
		setState(isInitialised() ? State.Active : State.NotInitialised, true);
	}

	//================================================================================

	void Update()
	{
		if (!coinStoreUI.activeSelf)
		{
			return;
		}

		stateAge += GameManager.GetInstance().GetUIDeltaTime();

		CLpurchaseManager purchaseManager = GameManager.GetInstance().GetComponent<CLpurchaseManager>();
		bool isOnline = (Application.internetReachability != NetworkReachability.NotReachable);

		switch (state)
		{
		case State.NotInitialised:
		case State.Offline:
			if (isOnline && purchaseManager.IsInitialised())
			{
				if (stateAge > 0.5f) { setState(State.Active); }
			}
			else if (!isOnline && state == State.NotInitialised && stateAge > 0.5f)
			{
				setState(State.Offline);
			}
			break;

		case State.Active:
			if (!isOnline && stateAge > 1.0f)
			{
				setState(State.Offline);
			}
			break;

		case State.Purchasing:
			// The result dialog is shown once the manager reports the purchase over.
			if (!purchaseManager.IsPurchaseInProgress() && stateAge > 0.5f)
			{
				if (purchaseManager.DidLastPurchaseSucceed())
				{
					Game.GetInstance().gameUI_dialogManager.ShowStandardDialog(LanguageManager.Instance.GetTextValue("CoinStore.PurchaseComplete"), LanguageManager.Instance.GetTextValue("Dialog.OK"), onResultDialogDismissed, false);
				}
				else
				{
					PurchaseFailureReason reason = purchaseManager.GetLastPurchaseFailureReason();
					// A player cancel needs no report.
					if (reason != PurchaseFailureReason.UserCancelled)
					{
						string key = (reason == PurchaseFailureReason.PurchasingUnavailable) ? "CoinStore.PurchasingUnavailable" : "CoinStore.PurchaseFailed";
						Game.GetInstance().gameUI_dialogManager.ShowStandardDialog(LanguageManager.Instance.GetTextValue(key), LanguageManager.Instance.GetTextValue("Dialog.OK"), onResultDialogDismissed, false);
					}
				}
				setState(isOnline ? State.Active : State.Offline);
			}
			break;
		}
	}

	private bool isInitialised()
	{
		return GameManager.GetInstance().GetComponent<CLpurchaseManager>().IsInitialised() && Application.internetReachability != NetworkReachability.NotReachable;
	}

	private bool isSale()
	{
		CLsaveData.SaleDetails saleDetails;
		return CLsaveData.GetInstance().GetSaleTimeRemaining(out saleDetails) > 0;
	}

	private void setState(State newState, bool force = false)
	{
		if (newState == state && !force)
		{
			return;
		}
		state = newState;
		stateAge = 0.0f;

		switch (state)
		{
		case State.NotInitialised:
			statusText.text = LanguageManager.Instance.GetTextValue("CoinStore.Refreshing");
			break;
		case State.Offline:
			statusText.text = LanguageManager.Instance.GetTextValue("CoinStore.Offline");
			break;
		case State.Purchasing:
			statusText.text = LanguageManager.Instance.GetTextValue("CoinStore.Purchasing");
			break;
		case State.Active:
			statusText.text = string.Empty;
			break;
		}
		refreshPanels();
	}

	//================================================================================

	private void clear()
	{
		if (packPanels == null) { return; }
		for (int i = 0; i < packPanels.Length; i++)
		{
			GameObject.Destroy(packPanels[i]);
		}
		packPanels = null;
	}

	/// <summary>
	/// One panel per pack while the store is active: coins, price (the sale product during a
	/// sale) and the pointer on the suggested pack.
	/// </summary>
	private void refreshPanels()
	{
		clear();
		if (state != State.Active)
		{
			return;
		}

		bool sale = isSale();
		packPanels = new GameObject[coinStoreData.coinPacks.Length];
		for (int i = 0; i < packPanels.Length; i++)
		{
			CoinStoreData.CoinPack pack = coinStoreData.coinPacks[i];
			GameObject panel = (GameObject)Object.Instantiate(prefab_coin_pack_panel);
			panel.name = "CoinPack" + i;
			RectTransform rt = panel.GetComponent<RectTransform>();
			rt.SetParent(packsContainer, false);
			rt.anchoredPosition = new Vector2(0, -i * (rt.sizeDelta.y + 10.0f));

			CLpurchaseManager.CLproduct product = getProduct(pack, sale);
			panel.transform.Find("coinsText").GetComponent<Text>().text = CLutil.FormatCost(pack.coins);
			panel.transform.Find("priceText").GetComponent<Text>().text = (product != null) ? product.GetLocalizedPriceString() : LanguageManager.Instance.GetTextValue("TrainStore.NotApplicable");
			Text saleText = panel.transform.Find("saleText").GetComponent<Text>();
			saleText.text = LanguageManager.Instance.GetTextValue("CoinStore.SaleText");
			saleText.gameObject.SetActive(sale && pack.iap.product_sale != null);
			Text highlightText = panel.transform.Find("highlightText").GetComponent<Text>();
			highlightText.text = LanguageManager.Instance.GetTextValue("CoinStore.BestChoice");
			highlightText.gameObject.SetActive(i == highlightedPack);

			Button button = panel.GetComponent<Button>();
			button.interactable = (product != null);
			int packIndex = i;
			button.onClick.AddListener(() => OnBuyButtonPressed(packIndex));
			packPanels[i] = panel;
		}
	}

	/// <summary>
	/// The sale product while a sale runs (when the pack has one), otherwise the full-price one.
	/// </summary>
	private CLpurchaseManager.CLproduct getProduct(CoinStoreData.CoinPack pack, bool sale)
	{
		if (sale && pack.iap.product_sale != null)
		{
			return pack.iap.product_sale;
		}
		return pack.iap.product;
	}

	//================================================================================

	/// <summary>
	/// Pack buttons exist only while the store is active, and only one with a product is
	/// interactable.
	/// </summary>
	public void OnBuyButtonPressed(int packIndex)
	{
		if (!IsOnscreen())
		{
			return;
		}
		CLpurchaseManager.CLproduct product = getProduct(coinStoreData.coinPacks[packIndex], isSale());
		Debug.Log("Start Purchase: " + coinStoreData.coinPacks[packIndex].iap.editorName + " (" + product.GetLocalizedTitle() + ")");

		Game.GetInstance().PlayDefaultButtonSound();
		setState(State.Purchasing);
		GameManager.GetInstance().GetComponent<CLpurchaseManager>().StartPurchase(product);
	}

	public void OnCloseButtonPressed()
	{
		// No closing while a purchase is under way, nor twice during the exit animation.
		if (state == State.Purchasing || !IsOnscreen())
		{
			return;
		}
		Game.GetInstance().PlayDefaultButtonSound();
		animator.SetBool("onscreen", false);
	}

	private void onResultDialogDismissed()
	{
		Game.GetInstance().PlayDefaultButtonSound();
	}

	// Animation Events

	void onDisappearAnimationCompleted()
	{
		// Reopened during the exit animation: stays up.
		if (!IsOnscreen())
		{
			Hide();
		}
	}
}
