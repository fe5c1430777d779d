using UnityEngine;

/// <summary>
/// A drop-off station with one slot per passenger. Keeps to the Game's station spacing: a station
/// placed too soon after the last one switches itself off.
/// </summary>
public class CharacterDropoff : MonoBehaviour
{
	public Transform[] locations;
	public Transform bubbleLocation;

	private int numDroppedOff;

	void Awake()
	{
		float z = transform.position.z;
		if (Game.GetInstance().ShouldSpawnDropoffStationAtZ(z))
		{
			Game.GetInstance().DidSpawnDropoffStationAtZ(z);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	public int GetNumCharacterSpacesAvailable()
	{
		return locations.Length - numDroppedOff;
	}

	/// <summary>
	/// Places the character in the next free slot and returns it.
	/// </summary>
	public GameObject DropoffCharacter(int characterID)
	{
		Transform location = locations[numDroppedOff++];
		GameObject character = (GameObject)Instantiate(GameManager.GetInstance().characterTypes.GetCharacterPrefab(characterID), location.position, location.rotation);
		character.transform.parent = location;
		return character;
	}

	void OnTriggerEnter(Collider other)
	{
		// The train only stops when it has someone to drop off and there is room
		Game game = Game.GetInstance();
		if (other.gameObject == game.train.frontSensor && game.HavePassengers() && GetNumCharacterSpacesAvailable() > 0)
		{
			game.OnCharacterDropoffCollision(this);
		}
	}
}
