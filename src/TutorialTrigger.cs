using UnityEngine;

/// <summary>
/// Shows a tutorial tip when the train's front first reaches it.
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

	private bool triggered;

	void OnTriggerEnter(Collider other)
	{
		if (!triggered && other.gameObject == Game.GetInstance().train.frontSensor)
		{
			triggered = true;
			Game.GetInstance().OnTutorialTriggered(this);
		}
	}
}
