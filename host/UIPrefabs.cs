// Host: plays the Unity engine's part by building the HUD, end-of-game and dialog UI (what their Unity prefabs and
// scene objects hold): the dialog prefabs (one button, two buttons, rating), the text riser prefab, and the HUD,
// continue, end-screen and start-screen widgets that must sit inside a panel or button so that hiding the parent hides
// them. Blank art; fixed captions (rating dialog, buttons, the continue offers) come from localisation keys, as a
// localised-text component would give them; each button's onClick calls its handler, as set in the Inspector.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class UIPrefabs
{
	public static void Build(GameObject gameManager)
	{
		Game game = gameManager.GetComponent<Game>();

		// Dialogs
		GameUI_DialogManager dialogManager = game.gameUI_dialogManager;
		dialogManager.dialogContainer = widget(dialogManager.gameObject, "dialogContainer");
		dialogManager.prefab_dialog_1button = dialog("prefab_dialog_1button", false);
		dialogManager.prefab_dialog_2buttons = dialog("prefab_dialog_2buttons", true);
		dialogManager.prefab_rating_dialog = ratingDialog();

		// Risers
		GameObject riser = Engine.CreatePrefab("prefab_text_riser", typeof(RectTransform), typeof(Text), typeof(CLtextRiser));
		// Anchored at the canvas's bottom-left corner, where viewport (0,0) lands.
		riser.GetComponent<RectTransform>().anchorMin = Vector2.zero;
		riser.GetComponent<RectTransform>().anchorMax = Vector2.zero;
		riser.GetComponent<CLtextRiser>().text = riser.GetComponent<Text>();
		game.gameUI_risers.prefab_text_riser = riser;

		// HUD: the icon and the reverse bar belong to their buttons
		GameUI_Game hud = game.gameUI_game;
		hud.pauseButton = button(hud.gameObject, "pauseButton", hud, "OnPauseButtonPressed");
		hud.pauseButtonImage = hud.pauseButton.GetComponent<Image>();
		hud.goButton = button(hud.gameObject, "goButton", hud, "OnGoButtonPressed");
		localized(hud.goButton, "label", "Game.GoButton");
		hud.reverseBarImage = Engine.CreateChild(hud.goButton, "reverseBarImage", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
		hud.reverseBarImage.type = Image.Type.Filled;

		// Game over caption inside its root
		GameUI_GameOverText gameOverText = game.gameUI_gameOverText;
		gameOverText.gameOverTextUI = widget(gameOverText.gameObject, "gameOverTextUI");
		gameOverText.gameOverText = text(gameOverText.gameOverTextUI, "gameOverText");

		// End screen: root, then panels (each its own Animator) holding their texts and buttons
		GameUI_GameOverEnd end = game.gameUI_gameOverEnd;
		end.gameOverEndUI = widget(end.gameObject, "gameOverEndUI");
		end.resultsAnimator = panel(end, end.gameOverEndUI, "resultsAnimator");
		end.distanceResultText = text(end.resultsAnimator.gameObject, "distanceResultText");
		end.coinsResultText = text(end.resultsAnimator.gameObject, "coinsResultText");
		end.passengersResultText = text(end.resultsAnimator.gameObject, "passengersResultText");
		end.newBestAnimator = panel(end, end.gameOverEndUI, "newBestAnimator");
		end.newBestText = text(end.newBestAnimator.gameObject, "newBestText");
		end.objectiveAnimator = panel(end, end.gameOverEndUI, "objectiveAnimator");
		end.objectiveText = text(end.objectiveAnimator.gameObject, "objectiveText");
		end.objectiveProgressImage = Engine.CreateChild(end.objectiveAnimator.gameObject, "objectiveProgressImage", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
		end.objectiveProgressImage.type = Image.Type.Filled;
		end.unlockAnimator = panel(end, end.gameOverEndUI, "unlockAnimator");
		end.unlockText = text(end.unlockAnimator.gameObject, "unlockText");
		end.buttonsAnimator = panel(end, end.gameOverEndUI, "buttonsAnimator");
		GameObject buttons = end.buttonsAnimator.gameObject;
		labelled(buttons, "restartButton", "GameOverEnd.RestartButton", end, "OnRestartButtonPressed");
		GameObject albumButton = labelled(buttons, "albumButton", "GameOverEnd.AlbumButton", end, "OnAlbumButtonPressed");
		end.albumBadge = widget(albumButton, "albumBadge");
		end.albumBadgeText = text(end.albumBadge, "albumBadgeText");
		end.freeGiftButton = labelled(buttons, "freeGiftButton", "GameOverEnd.FreeGiftButton", end, "OnFreeGiftButtonPressed");
		end.spinButton = labelled(buttons, "spinButton", "GameOverEnd.SpinButton", end, "OnSpinButtonPressed");
		end.leaderboardButton = labelled(buttons, "leaderboardButton", "GameOverEnd.LeaderboardButton", end, "OnLeaderboardButtonPressed");
		end.achievementsButton = labelled(buttons, "achievementsButton", "GameOverEnd.AchievementsButton", end, "OnAchievementsButtonPressed");
		end.shareButton = labelled(buttons, "shareButton", "GameOverEnd.ShareButton", end, "OnShareButtonPressed");

		// Continue screen: the offers that have no text of their own get their fixed captions; the coins offer's
		// price is the label of its button
		GameUI_GameOverContinue offers = game.gameUI_gameOverContinue;
		offers.continueSkipButton = button(offers.gameObject, "continueSkipButton", offers, "OnContinueSkipButtonPressed");
		offers.continueTextAnimator = panel(offers, offers.gameObject, "continueTextAnimator");
		localized(offers.continueTextAnimator.gameObject, "text", "GameOverContinue.ContinueText");
		offers.continueAdAnimator = panel(offers, offers.gameObject, "continueAdAnimator");
		labelled(offers.continueAdAnimator.gameObject, "adButton", "GameOverContinue.AdButton", offers, "OnContinueAdButtonPressed");
		offers.continueCoinsAnimator = panel(offers, offers.gameObject, "continueCoinsAnimator");
		offers.continueCoinsText = text(offers.continueCoinsAnimator.gameObject, "continueCoinsText");
		GameObject coinsButton = button(offers.continueCoinsAnimator.gameObject, "continueCoinsButton", offers, "OnContinueCoinsButtonPressed");
		offers.continueCoinsButtonText = text(coinsButton, "continueCoinsButtonText");
		offers.continueAdsDisabledAnimator = panel(offers, offers.gameObject, "continueAdsDisabledAnimator");
		labelled(offers.continueAdsDisabledAnimator.gameObject, "freeButton", "GameOverContinue.FreeButton", offers, "OnContinueAdsDisabledButtonPressed");

		// Start screen: the skip button, shown after three failed tutorials, inside the screen's root
		GameUI_StartScreen start = game.gameUI_startScreen;
		start.startScreenUI = widget(start.gameObject, "startScreenUI");
		start.skipTutorialButtonUI = labelled(start.startScreenUI, "skipTutorialButtonUI", "StartScreen.SkipTutorialButton", start, "OnSkipTutorialButtonPressed");
	}

	static GameObject labelled(GameObject parent, string name, string key, Component target, string method, string argument = null)
	{
		GameObject go = button(parent, name, target, method, argument);
		localized(go, "label", key);
		return go;
	}

	// A dialog: backdrop, body text and one or two buttons with their labels
	static GameObject dialog(string name, bool twoButtons)
	{
		GameObject prefab = Engine.CreatePrefab(name, typeof(RectTransform), typeof(CLdialog));
		CLdialog dialog = prefab.GetComponent<CLdialog>();
		dialog.backgroundImage = Engine.CreateChild(prefab, "backgroundImage", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
		dialog.backgroundImage.color = new Color(0, 0, 0, 0.5f);
		dialog.bodyText = text(prefab, "bodyText");
		dialog.button1 = button(prefab, "button1", dialog, "OnButton1Pressed").GetComponent<Button>();
		dialog.button1Text = text(dialog.button1.gameObject, "button1Text");
		if (twoButtons) {
			dialog.button2 = button(prefab, "button2", dialog, "OnButton2Pressed").GetComponent<Button>();
			dialog.button2Text = text(dialog.button2.gameObject, "button2Text");
		}
		return prefab;
	}

	// The rating dialog: stars first, then one of three answers
	static GameObject ratingDialog()
	{
		GameObject prefab = Engine.CreatePrefab("prefab_rating_dialog", typeof(RectTransform), typeof(CLratingDialog));
		CLratingDialog dialog = prefab.GetComponent<CLratingDialog>();
		dialog.stage1UI = stage(prefab, "stage1UI", "RatingDialog.Stage1Text");
		for (int i = 1; i <= 5; i++)
			labelled(dialog.stage1UI, "star" + i + "Button", "RatingDialog.Star" + i, dialog, "OnRatingButtonPressed", i.ToString());
		dialog.stage2UI_12star = stage(prefab, "stage2UI_12star", "RatingDialog.FeedbackText");
		labelled(dialog.stage2UI_12star, "feedbackAcceptButton", "RatingDialog.FeedbackAccept", dialog, "OnFeedbackAcceptButtonPressed");
		labelled(dialog.stage2UI_12star, "feedbackDeclineButton", "RatingDialog.FeedbackDecline", dialog, "OnFeedbackDeclineButtonPressed");
		dialog.stage2UI_3star = stage(prefab, "stage2UI_3star", "RatingDialog.ThanksText");
		dialog.stage2UI_45star = stage(prefab, "stage2UI_45star", "RatingDialog.RateText");
		labelled(dialog.stage2UI_45star, "rateAcceptButton", "RatingDialog.RateAccept", dialog, "OnRateAcceptButtonPressed");
		labelled(dialog.stage2UI_45star, "rateDeclineButton", "RatingDialog.RateDecline", dialog, "OnRateDeclineButtonPressed");
		return prefab;
	}

	static GameObject stage(GameObject parent, string name, string key)
	{
		GameObject go = widget(parent, name);
		localized(go, "text", key);
		return go;
	}

	static void localized(GameObject parent, string name, string key)
	{
		text(parent, name).gameObject.AddComponent<UILocalizedText>().key = key;
	}

	// A screen's panel with its own Animator, named after the Animator field as the scene fill would name it
	static Animator panel(Component screen, GameObject parent, string field)
	{
		GameObject go = widget(parent, field);
		Animator animator = go.AddComponent<Animator>();
		animator.controller = screen.GetType().Name + "." + field;
		animator.updateMode = AnimatorUpdateMode.UnscaledTime;
		return animator;
	}

	// A UI child on its parent's layer
	static GameObject widget(GameObject parent, string name, params Type[] components)
	{
		GameObject go = Engine.CreateChild(parent, name, components.Prepend(typeof(RectTransform)).ToArray());
		go.layer = parent.layer;
		return go;
	}

	// A button whose onClick calls target.method(argument)
	static GameObject button(GameObject parent, string name, Component target, string method, string argument = null)
	{
		GameObject go = widget(parent, name, typeof(Image), typeof(Button));
		UIButtonHandler.Add(go, target, method, argument);
		return go;
	}

	static Text text(GameObject parent, string name)
	{
		return widget(parent, name, typeof(Text)).GetComponent<Text>();
	}
}

// Host: stands in for a localised-text component on a prefab's fixed caption: the Text shows the key's text in the
// current language while it is enabled, and again whenever the language changes.
public class UILocalizedText : MonoBehaviour
{
	public string key;

	void OnEnable()
	{
		SmartLocalization.LanguageManager.Instance.OnChangeLanguage += onChangeLanguage;
		onChangeLanguage(SmartLocalization.LanguageManager.Instance);
	}

	void OnDisable()
	{
		SmartLocalization.LanguageManager.Instance.OnChangeLanguage -= onChangeLanguage;
	}

	void onChangeLanguage(SmartLocalization.LanguageManager languageManager)
	{
		GetComponent<Text>().text = languageManager.GetTextValue(key);
	}
}

// Host: stands in for a button's onClick call set in the Inspector: a click calls the target's handler, with its one
// argument if it has one. Instantiate carries it to the copy, pointing at the copy's component.
public class UIButtonHandler : MonoBehaviour
{
	public Component target;
	public string method;
	public string argument;

	public static void Add(GameObject button, Component target, string method, string argument = null)
	{
		UIButtonHandler handler = button.AddComponent<UIButtonHandler>();
		handler.target = target;
		handler.method = method;
		handler.argument = argument;
	}

	void Awake()
	{
		GetComponent<Button>().onClick.AddListener(call);
	}

	void call()
	{
		MethodInfo handler = target.GetType().GetMethod(method);
		handler.Invoke(target, argument == null ? null
			: new[] { Convert.ChangeType(argument, handler.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) });
	}
}
