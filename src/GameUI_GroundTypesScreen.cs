using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

/// <summary>
/// Lists the enabled ground types: an unlocked one starts the next game on it (the world
/// reloads), a locked one with a price can be bought with coins.
/// </summary>
public class GameUI_GroundTypesScreen : MonoBehaviour
{
	public GameObject groundTypesScreenUI;
	public Animator animator;

	public Text titleText;
	public ScrollRect scrollView;
	public GameObject scrollViewContent;

	[Header("Prefabs")]
	public GameObject prefab_ground_type_panel;

	/// <summary>
	/// One entry per ground type, null for disabled ones, so indices match groundData.groundTypes.
	/// </summary>
	private GameObject[] panels;

	/// <summary>
	/// Set when the close animation starts, so repeated close requests are ignored meanwhile.
	/// </summary>
	private bool closing = false;

	//================================================================================

	public void _Start()
	{
		Hide();
	}

	public void Show()
	{
		titleText.text = LanguageManager.Instance.GetTextValue("GroundTypesScreen.Title");
		groundTypesScreenUI.SetActive(true);
		populate();
		scrollView.verticalNormalizedPosition = 1.0f;
		animator.SetBool("onscreen", true);
	}

	public void Hide()
	{
		clear();
		groundTypesScreenUI.SetActive(false);
	}

	//-----------------------------------

	private void clear()
	{
		if (panels == null) { return; }
		for (int i = 0; i < panels.Length; i++)
		{
			if (panels[i] != null)
			{
				GameObject.Destroy(panels[i]);
				panels[i] = null;
			}
		}
	}

	private void populate()
	{
		clear();

		GroundData.GroundType[] groundTypes = Game.GetInstance().groundData.groundTypes;
		CLsaveData saveData = CLsaveData.GetInstance();
		panels = new GameObject[groundTypes.Length];

		float y = 0;
		for (int i = 0; i < groundTypes.Length; i++)
		{
			GroundData.GroundType groundType = groundTypes[i];
			if (!groundType.enabled)
			{
				continue;
			}

			GameObject panel = (GameObject)Object.Instantiate(prefab_ground_type_panel);
			panel.name = "GroundType" + i;
			RectTransform rt = panel.GetComponent<RectTransform>();
			rt.SetParent(scrollViewContent.transform, false);
			rt.anchoredPosition = new Vector2(0, -y);
			y += rt.sizeDelta.y + 10.0f;

			bool unlocked = saveData.IsUnlocked(groundType.unlockID);
			panel.GetComponent<Image>().sprite = groundType.sprite;
			panel.transform.Find("nameText").GetComponent<Text>().text = LanguageManager.Instance.GetTextValue(groundType.nameKey);

			string statusKey = "GroundTypesScreen.Locked";
			if (unlocked)
			{
				statusKey = (i == Game.GetInstance().startGroundType && !Game.GetInstance().isTutorial) ? "GroundTypesScreen.Selected" : "GroundTypesScreen.Unlocked";
			}
			panel.transform.Find("statusText").GetComponent<Text>().text = LanguageManager.Instance.GetTextValue(statusKey);

			// Grounds without a price only unlock through the long-term objectives.
			Text costText = panel.transform.Find("costText").GetComponent<Text>();
			costText.text = string.Format(LanguageManager.Instance.GetTextValue("GroundTypesScreen.UnlockCostFormat"), CLutil.FormatCost(groundType.unlockCost));
			costText.gameObject.SetActive(!unlocked && groundType.unlockCost > 0);

			int index = i;
			panel.GetComponent<Button>().onClick.AddListener(() => OnGroundTypeButtonPressed(index));
			panels[i] = panel;
		}

		scrollViewContent.GetComponent<RectTransform>().sizeDelta = new Vector2(0, Mathf.Max(0, y - 10.0f));
	}

	//================================================================================

	/// <summary>
	/// index is the ground type's index in groundData.groundTypes.
	/// </summary>
	public void OnGroundTypeButtonPressed(int index)
	{
		if (closing)
		{
			return;
		}

		GroundData.GroundType groundType = Game.GetInstance().groundData.groundTypes[index];
		if (CLsaveData.GetInstance().IsUnlocked(groundType.unlockID))
		{
			Game.GetInstance().PlayDefaultButtonSound();
			// The world has to be rebuilt for another ground, so the game goes through Loading.
			Game.GetInstance().SetNextStartGroundType(index, false);
			Game.GetInstance().SetGameState(Game.e_gameState.Loading);
		}
		else if (groundType.unlockCost > 0)
		{
			onBuy(groundType);
		}
	}

	private void onBuy(GroundData.GroundType groundType)
	{
		Game.GetInstance().PlayDefaultButtonSound();
		CLsaveData saveData = CLsaveData.GetInstance();
		int cost = groundType.unlockCost;
		if (saveData.money >= cost)
		{
			GameManager.GetInstance().GetComponent<CLanalytics>().RecordSpend(cost, "Buy Ground", "Buy " + groundType.editorLabel, saveData.totalMoneyRemoved + cost);
			saveData.RemoveMoney(cost);
			saveData.Unlock(groundType.unlockID);
			saveData.RecordGroundUnlocked(groundType.unlockID);
			saveData.Save();
			populate();
		}
		else
		{
			// Not enough money opens the coin store with the price needed.
			Game.GetInstance().gameUI_coinStore.Show(cost);
		}
	}

	//================================================================================

	public void HandleBackButton()
	{
		// 1 s is the transition animation time, as on the train screen.
		if (Game.GetInstance().gameStateAge > 1.0f)
		{
			OnCloseButtonPressed();
		}
	}

	public void OnCloseButtonPressed()
	{
		if (closing) { return; }

		if (Game.GetInstance().gameState == Game.e_gameState.GroundTypesScreen)
		{
			Game.GetInstance().PlayDefaultButtonSound();
			animator.SetBool("onscreen", false);
			closing = true;
		}
		else
		{
			Debug.LogError("This shouldn't happen");
		}
	}

	//================================================================================
	// Animation events

	void OnDisappearAnimationCompleted()
	{
		closing = false;
		Game.GetInstance().SetGameState(Game.e_gameState.StartScreen);
	}
}
