using System.IO;
using UnityEngine;

/// <summary>
/// The picture of a run's score for sharing: taken from the screenshot camera, which Game places behind
/// the crashed train with the score text in view, at the first share of a game and kept for the next
/// ones; Reset drops it when a new game starts, so an old score is never shared.
/// </summary>
public class ScreenShot : MonoBehaviour {
	private string picturePath;

	public void Reset () {
		if (picturePath != null) {
			File.Delete (picturePath);
			picturePath = null;
		}
	}

	/// <summary>
	/// Hands the picture, the score text and the share URL to the device's share sheet.
	/// </summary>
	public void Share () {
		if (picturePath == null) {
			picturePath = takePicture ();
		}

		Game game = Game.GetInstance ();
		string text = game.screenShotScoreText.text + " " + GameManager.GetInstance().shareURL;

		AndroidJavaClass intentClass = new AndroidJavaClass ("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject ("android.content.Intent");
		intentObject.Call<AndroidJavaObject> ("setAction", intentClass.GetStatic<string> ("ACTION_SEND"));
		intentObject.Call<AndroidJavaObject> ("setType", "image/png");
		intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string> ("EXTRA_TEXT"), text);
		AndroidJavaClass uriClass = new AndroidJavaClass ("android.net.Uri");
		AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject> ("parse", "file://" + picturePath);
		intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string> ("EXTRA_STREAM"), uriObject);
		AndroidJavaClass unity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject> ("currentActivity");
		currentActivity.Call ("startActivity", intentObject);
	}

	/// <summary>
	/// Renders the screenshot camera at the screen's size and writes the picture as a PNG file.
	/// </summary>
	private string takePicture () {
		Camera cam = Game.GetInstance().screenShotCamera.GetComponent<Camera>();
		int width = Screen.width;
		int height = Screen.height;

		RenderTexture renderTexture = new RenderTexture (width, height, 24);
		cam.targetTexture = renderTexture;
		cam.Render ();
		RenderTexture.active = renderTexture;
		Texture2D texture = new Texture2D (width, height, TextureFormat.RGB24, false);
		texture.ReadPixels (new Rect (0, 0, width, height), 0, 0);
		texture.Apply ();
		cam.targetTexture = null;
		RenderTexture.active = null;
		Destroy (renderTexture);

		byte[] bytes = texture.EncodeToPNG ();
		Destroy (texture);
		string path = Path.Combine (Application.persistentDataPath, "screenshot.png");
		File.WriteAllBytes (path, bytes);
		return path;
	}
}
