using UnityEngine;

/// <summary>
/// The picture of a run's score for sharing. Nothing in this build captures or shares one, so the
/// start of a game has no earlier picture to drop.
/// </summary>
public class ScreenShot : MonoBehaviour {
	public void Reset () {
	}
}
