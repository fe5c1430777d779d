using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A HUD text pinned to a world position: it rises from fromY to toY canvas units above that point,
/// fades out over the second half of its life, then destroys itself. It runs on game time, so it
/// freezes with the world while paused.
/// </summary>
public class CLtextRiser : MonoBehaviour {
	public Text text;

	private Vector3 worldPos;
	private Color color;
	private float fromY;
	private float toY;
	private float duration;
	private float age;
	private RectTransform canvasRectTransform;

	public void Setup (Vector3 _worldPos, string _text, Color _color, float _fromY, float _toY, float _duration) {
		worldPos = _worldPos;
		color = _color;
		fromY = _fromY;
		toY = _toY;
		duration = _duration;
		age = 0;
		text.text = _text;

		// The nearest Canvas above, whose size turns viewport points into canvas units.
		Transform t = transform.parent;
		while (t.GetComponent<Canvas> () == null) {
			t = t.parent;
		}
		canvasRectTransform = t as RectTransform;

		place ();
	}

	void Update () {
		age += GameManager.GetInstance().GetGameDeltaTime ();
		if (age >= duration) {
			Destroy (gameObject);
			return;
		}
		place ();
	}

	private void place () {
		float frac = Mathf.Clamp01 (age / duration);
		Vector3 viewportPoint = Game.GetInstance().cam_main_persp.GetComponent<Camera> ().WorldToViewportPoint (worldPos);
		Vector2 canvasSize = canvasRectTransform.sizeDelta;
		RectTransform rectTransform = transform as RectTransform;
		rectTransform.anchoredPosition = new Vector2 (viewportPoint.x * canvasSize.x, viewportPoint.y * canvasSize.y + Mathf.Lerp (fromY, toY, frac));

		Color c = color;
		c.a = color.a * CLutil.MapRange_clamp (frac, 0.5f, 1.0f, 1.0f, 0.0f);
		text.color = c;
	}
}
