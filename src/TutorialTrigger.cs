using UnityEngine;

/// <summary>
/// Shows a tutorial tip when the train's front reaches it.
/// </summary>
public class TutorialTrigger : MonoBehaviour
{
	// Order matters: Game shows each tip once, in increasing order
	public enum TutorialNum
	{
		Coins,
		Pickup,
		DropOff,
		End
	}

	public TutorialNum tutorialNum;
	public Transform highlightLocator;	// may be null: no highlight ring

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject == Game.GetInstance().train.frontSensor)
		{
			Game.GetInstance().OnTutorialTriggered(this);
		}
	}
}
