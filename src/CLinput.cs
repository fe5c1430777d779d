using UnityEngine;

/// <summary>
/// Turns touches and the back key into Game's input calls. Every touch phase is passed on (the
/// album drags with them); a touch that ends far from where it began is a swipe along its longer
/// axis, otherwise a tap.
/// </summary>
public class CLinput : MonoBehaviour {
	/// <summary>
	/// Swipe length as a fraction of the screen height.
	/// </summary>
	public float swipeThreshold = 0.05f;

	private int touchFingerId = -1;
	private Vector2 touchStartPos;

	void Update () {
		Game game = Game.GetInstance ();

		if (Input.GetKeyDown (KeyCode.Escape)) {
			game.HandleBackButton ();
		}

		for (int i = 0; i < Input.touchCount; i++) {
			Touch touch = Input.GetTouch (i);
			switch (touch.phase) {
			case TouchPhase.Began:
				// One touch at a time; later fingers are ignored until it ends.
				if (touchFingerId < 0) {
					touchFingerId = touch.fingerId;
					touchStartPos = touch.position;
					game.HandleTouchBegan (touch.position);
				}
				break;
			case TouchPhase.Moved:
				if (touch.fingerId == touchFingerId) {
					game.HandleTouchMoved (touch.position);
				}
				break;
			case TouchPhase.Ended:
				if (touch.fingerId == touchFingerId) {
					touchFingerId = -1;
					game.HandleTouchEnded (touch.position);
					handleGesture (game, touch.position - touchStartPos);
				}
				break;
			case TouchPhase.Canceled:
				if (touch.fingerId == touchFingerId) {
					touchFingerId = -1;
					game.HandleTouchCanceled (touch.position);
				}
				break;
			}
		}
	}

	private void handleGesture (Game game, Vector2 delta) {
		float threshold = swipeThreshold * Screen.height;
		if (delta.magnitude < threshold) {
			game.HandleInputTap ();
		} else if (Mathf.Abs (delta.x) > Mathf.Abs (delta.y)) {
			if (delta.x > 0) {
				game.HandleInputRight ();
			} else {
				game.HandleInputLeft ();
			}
		} else {
			if (delta.y > 0) {
				game.HandleInputUp ();
			} else {
				game.HandleInputDown ();
			}
		}
	}
}
