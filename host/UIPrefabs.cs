// Host: plays the Unity engine's part by building the HUD, end-of-game and dialog UI (what their Unity prefabs and
// scene objects hold): the dialog prefabs (one button, two buttons, rating), the text riser prefab, and the HUD and
// end-screen widgets that must sit inside a panel or button so that hiding the parent hides them. Blank art; fixed
// captions (rating dialog, buttons, the continue offers) come from localisation keys, as a localised-text component
// would give them.
using System;
using System.Linq;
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
		hud.pauseButton = button(hud.gameObject, "pauseButton");
		hud.pauseButtonImage = hud.pauseButton.GetComponent<Image>();
		hud.goButton = button(hud.gameObject, "goButton");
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
		labelled(buttons, "restartButton", "GameOverEnd.RestartButton");
		GameObject albumButton = labelled(buttons, "albumButton", "GameOverEnd.AlbumButton");
		end.albumBadge = widget(albumButton, "albumBadge");
		end.albumBadgeText = text(end.albumBadge, "albumBadgeText");
		end.freeGiftButton = labelled(buttons, "freeGiftButton", "GameOverEnd.FreeGiftButton");
		end.spinButton = labelled(buttons, "spinButton", "GameOverEnd.SpinButton");
		end.leaderboardButton = labelled(buttons, "leaderboardButton", "GameOverEnd.LeaderboardButton");
		end.achievementsButton = labelled(buttons, "achievementsButton", "GameOverEnd.AchievementsButton");
		end.shareButton = labelled(buttons, "shareButton", "GameOverEnd.ShareButton");

		// Continue screen: the offers that have no text of their own get their fixed captions
		GameUI_GameOverContinue offers = game.gameUI_gameOverContinue;
		offers.continueTextAnimator = panel(offers, offers.gameObject, "continueTextAnimator");
		localized(offers.continueTextAnimator.gameObject, "text", "GameOverContinue.ContinueText");
		offers.continueAdAnimator = panel(offers, offers.gameObject, "continueAdAnimator");
		labelled(offers.continueAdAnimator.gameObject, "adButton", "GameOverContinue.AdButton");
		offers.continueAdsDisabledAnimator = panel(offers, offers.gameObject, "continueAdsDisabledAnimator");
		labelled(offers.continueAdsDisabledAnimator.gameObject, "freeButton", "GameOverContinue.FreeButton");
	}

	static GameObject labelled(GameObject parent, string name, string key)
	{
		GameObject go = button(parent, name);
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
		dialog.button1 = button(prefab, "button1").GetComponent<Button>();
		dialog.button1Text = text(dialog.button1.gameObject, "button1Text");
		if (twoButtons) {
			dialog.button2 = button(prefab, "button2").GetComponent<Button>();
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
		for (int i = 1; i <= 5; i++) labelled(dialog.stage1UI, "star" + i + "Button", "RatingDialog.Star" + i);
		dialog.stage2UI_12star = stage(prefab, "stage2UI_12star", "RatingDialog.FeedbackText");
		labelled(dialog.stage2UI_12star, "feedbackAcceptButton", "RatingDialog.FeedbackAccept");
		labelled(dialog.stage2UI_12star, "feedbackDeclineButton", "RatingDialog.FeedbackDecline");
		dialog.stage2UI_3star = stage(prefab, "stage2UI_3star", "RatingDialog.ThanksText");
		dialog.stage2UI_45star = stage(prefab, "stage2UI_45star", "RatingDialog.RateText");
		labelled(dialog.stage2UI_45star, "rateAcceptButton", "RatingDialog.RateAccept");
		labelled(dialog.stage2UI_45star, "rateDeclineButton", "RatingDialog.RateDecline");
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

	static GameObject button(GameObject parent, string name)
	{
		return widget(parent, name, typeof(Image), typeof(Button));
	}

	static Text text(GameObject parent, string name)
	{
		return widget(parent, name, typeof(Text)).GetComponent<Text>();
	}
}

// Host: stands in for a localised-text component on a prefab's fixed caption: the Text shows the key's text in the
// current language whenever it is enabled.
public class UILocalizedText : MonoBehaviour
{
	public string key;

	void OnEnable()
	{
		GetComponent<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue(key);
	}
}
