using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

/// <summary>
/// Language choice, entered from Settings and returning there. Lists the GameManager.e_language
/// values that have texts shipped; the choice is kept in PlayerPrefs under its own key (the save
/// data has no language field) and applied again at start.
/// </summary>
public class GameUI_Language : MonoBehaviour
{
	private const string languagePrefsKey = "Language";

	/// <summary>
	/// SmartLocalization language code for each GameManager.e_language value, in enum order.
	/// </summary>
	private static readonly string[] languageCodes = { "en", "fr", "it", "de", "es", "pt", "ru", "zh-CHS", "zh-CHT", "ja", "ko" };

	public GameObject languageUI;
	public Animator animator;

	public Text titleText;
	public RectTransform languageButtonsContainer;

	[Header("Prefabs")]
	public GameObject prefab_language_button;

	private GameObject[] languageButtons;

	public void _Start()
	{
		// Re-applies the player's earlier choice before any screen reads a text.
		if (PlayerPrefs.HasKey(languagePrefsKey))
		{
			LanguageManager.Instance.ChangeLanguage(PlayerPrefs.GetString(languagePrefsKey));
		}
		Hide();
	}

	public void Show()
	{
		populate();
		languageUI.SetActive(true);
		animator.SetBool("onscreen", true);
	}

	public void Hide()
	{
		clear();
		languageUI.SetActive(false);
	}

	private void clear()
	{
		if (languageButtons == null) { return; }
		foreach (GameObject button in languageButtons)
		{
			if (button != null) { Destroy(button); }
		}
		languageButtons = null;
	}

	/// <summary>
	/// One button per language with texts; each is named after its language and marks the current one.
	/// </summary>
	private void populate()
	{
		clear();
		titleText.text = LanguageManager.Instance.GetTextValue("Language.Title");

		languageButtons = new GameObject[languageCodes.Length];
		float y = 0;
		for (int i = 0; i < languageCodes.Length; i++)
		{
			if (!LanguageManager.Instance.AvailableLanguages.Contains(languageCodes[i]))
			{
				continue;
			}

			GameManager.e_language language = (GameManager.e_language)i;
			GameObject button = (GameObject)Object.Instantiate(prefab_language_button);
			button.name = language.ToString();
			RectTransform rt = button.GetComponent<RectTransform>();
			rt.SetParent(languageButtonsContainer, false);
			rt.anchoredPosition = new Vector2(0, -y);
			y += rt.sizeDelta.y + 10.0f;

			button.transform.Find("nameText").GetComponent<Text>().text = LanguageManager.Instance.GetTextValue("Language." + language);
			Text selectedText = button.transform.Find("selectedText").GetComponent<Text>();
			selectedText.text = LanguageManager.Instance.GetTextValue("Language.Selected");
			selectedText.gameObject.SetActive(LanguageManager.Instance.LoadedLanguage == languageCodes[i]);

			int languageIndex = i;
			button.GetComponent<Button>().onClick.AddListener(() => OnLanguageButtonPressed(languageIndex));
			languageButtons[i] = button;
		}
	}

	//================================================================================

	/// <summary>
	/// language is a GameManager.e_language value.
	/// </summary>
	public void OnLanguageButtonPressed(int language)
	{
		if (animator.GetBool("onscreen"))
		{
			Game.GetInstance().PlayDefaultButtonSound();
			LanguageManager.Instance.ChangeLanguage(languageCodes[language]);
			PlayerPrefs.SetString(languagePrefsKey, languageCodes[language]);
			PlayerPrefs.Save();
			populate();

			Game.GetInstance().SetNextGameState(Game.e_gameState.Settings);
			animator.SetBool("onscreen", false);
		}
	}

	public void HandleBackButton()
	{
		if (Game.GetInstance().gameStateAge > 0.5f)
		{
			OnCloseButtonPressed();
		}
	}

	public void OnCloseButtonPressed()
	{
		if (animator.GetBool("onscreen"))
		{
			Game.GetInstance().PlayDefaultButtonSound();
			Game.GetInstance().SetNextGameState(Game.e_gameState.Settings);
			animator.SetBool("onscreen", false);
		}
	}

	// Animation Events

	void onDisappearAnimationCompleted()
	{
		if (Game.GetInstance().gameState == Game.e_gameState.Language)
		{
			Game.GetInstance().SwitchToNextState();
		}
		else
		{
			Debug.LogError("This shouldn't happen");
		}
	}
}
