using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Creates dialogs from prefabs under the container and keeps track of them; dialogs destroy
/// themselves once answered. It plays no sounds: callers and their callbacks do.
/// </summary>
public class GameUI_DialogManager : MonoBehaviour {
	public GameObject dialogContainer;
	public GameObject prefab_dialog_1button;
	public GameObject prefab_dialog_2buttons;
	public GameObject prefab_rating_dialog;

	/// <summary>
	/// Dialogs in creation order; destroyed ones compare equal to null and are dropped lazily.
	/// </summary>
	private List<GameObject> dialogs = new List<GameObject>();

	public void _Start () {
		dialogContainer.SetActive (true);
	}

	public void ShowStandardDialog (string bodyText, string buttonText, CLdialog.ButtonAction onClick, bool hideBackground = false) {
		CLdialog dialog = createDialog (prefab_dialog_1button).GetComponent<CLdialog>();
		dialog.Setup_1button (bodyText, buttonText, withSender (onClick), hideBackground);
	}

	/// <summary>
	/// slow reveals the body one character at a time before the button appears.
	/// </summary>
	public void ShowTutorialDialog (string bodyText, string buttonText, CLdialog.ButtonAction onClick, bool hideBackground, bool slow) {
		CLdialog dialog = createDialog (prefab_dialog_1button).GetComponent<CLdialog>();
		if (slow) {
			dialog.Setup_1button_slow (bodyText, buttonText, withSender (onClick), hideBackground);
		} else {
			dialog.Setup_1button (bodyText, buttonText, withSender (onClick), hideBackground);
		}
	}

	public void Show2ButtonDialog (string bodyText, string button1Text, CLdialog.ButtonAction button1Action, string button2Text, CLdialog.ButtonAction button2Action) {
		CLdialog dialog = createDialog (prefab_dialog_2buttons).GetComponent<CLdialog>();
		dialog.Setup_2buttons (bodyText, button1Text, withSender (button1Action), button2Text, withSender (button2Action));
	}

	/// <summary>
	/// The rating dialog records the player's answer in save data; it is saved once answered.
	/// </summary>
	public void ShowRatingDialog () {
		CLratingDialog dialog = createDialog (prefab_rating_dialog).GetComponent<CLratingDialog>();
		dialog.Setup (onRatingDialogFinished);
	}

	private void onRatingDialogFinished (GameObject dialog) {
		CLsaveData.GetInstance().Save ();
	}

	public bool IsDialogVisible () {
		return getTopDialog () != null;
	}

	/// <summary>
	/// Back button: answers the top dialog with its first button (the "No" of a two-button dialog).
	/// While a dialog is open the press is used up even if the dialog cannot be dismissed yet.
	/// </summary>
	public bool TryToDismissDialog () {
		GameObject top = getTopDialog ();
		if (top == null) {
			return false;
		}

		CLdialog dialog = top.GetComponent<CLdialog>();
		if (dialog != null) {
			if (dialog.CanDismiss ()) {
				dialog.OnButton1Pressed ();
			}
		} else {
			// The rating dialog declines at its second stage; the first stage waits for a rating.
			CLratingDialog ratingDialog = top.GetComponent<CLratingDialog>();
			if (ratingDialog.stage2UI_45star.activeSelf) {
				ratingDialog.OnRateDeclineButtonPressed ();
			} else if (ratingDialog.stage2UI_12star.activeSelf) {
				ratingDialog.OnFeedbackDeclineButtonPressed ();
			}
		}
		return true;
	}

	private GameObject createDialog (GameObject prefab) {
		GameObject newDialog = GameObject.Instantiate (prefab);
		newDialog.transform.SetParent (dialogContainer.transform, false);
		// In front of any dialog already open.
		newDialog.transform.SetAsLastSibling ();
		dialogs.Add (newDialog);
		return newDialog;
	}

	private GameObject getTopDialog () {
		dialogs.RemoveAll (d => d == null);
		return (dialogs.Count > 0) ? dialogs [dialogs.Count - 1] : null;
	}

	/// <summary>
	/// Callers pass plain callbacks; CLdialog passes itself as sender.
	/// </summary>
	private CLdialog.ButtonActionWithSender withSender (CLdialog.ButtonAction action) {
		return (GameObject sender) => {
			if (action != null) {
				action ();
			}
		};
	}
}
