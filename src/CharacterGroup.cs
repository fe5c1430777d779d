using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Passengers waiting by the track. Tells the Game when the train's lookahead and front reach it,
/// and hands its characters over one at a time.
/// </summary>
public class CharacterGroup : MonoBehaviour
{
	/// <summary>
	/// Theme of the place the group waits at; passenger rules refer to these by number.
	/// </summary>
	public enum e_characterGroupTag
	{
		Alpine,
		Desert,
		Ice,
		Mech,
		Medieval,
		Beach,
		Military,
		City,
		Cave,
		ToyTown
	}

	public bool shouldAlwaysSpawn;
	public Transform[] characterSpawnLocations;
	public e_characterGroupTag[] tags;

	private List<GameObject> characters = new List<GameObject>();
	private List<int> characterIDs = new List<int>();
	private GameObject bubble;

	/// <summary>
	/// Spawns one passenger per location, or switches the group off when it should not spawn.
	/// </summary>
	public void Initialise(bool spawn)
	{
		if (!spawn)
		{
			gameObject.SetActive(false);
			return;
		}

		CharacterTypes characterTypes = GameManager.GetInstance().characterTypes;
		foreach (Transform location in characterSpawnLocations)
		{
			int characterID;
			GameObject prefab = characterTypes.ChooseRandomCharacterPrefab(this, out characterID);
			GameObject character = (GameObject)Instantiate(prefab, location.position, location.rotation);
			character.transform.parent = location;
			characters.Add(character);
			characterIDs.Add(characterID);
		}
	}

	public bool HasTag(e_characterGroupTag tag)
	{
		return System.Array.IndexOf(tags, tag) >= 0;
	}

	public int GetNumCharacters()
	{
		return characters.Count;
	}

	/// <summary>
	/// Removes the next waiting character and returns it, or null when none are left.
	/// </summary>
	public GameObject GetFirstCharacter(out int characterID)
	{
		if (characters.Count == 0)
		{
			characterID = -1;
			return null;
		}

		GameObject character = characters[0];
		characterID = characterIDs[0];
		characters.RemoveAt(0);
		characterIDs.RemoveAt(0);
		return character;
	}

	public void AddBubble(GameObject bubblePrefab)
	{
		RemoveBubble();
		bubble = (GameObject)Instantiate(bubblePrefab, transform.position + new Vector3(0, 2.5f, 0), Quaternion.identity);
		bubble.transform.parent = transform;
	}

	public void RemoveBubble()
	{
		if (bubble != null)
		{
			Destroy(bubble);
			bubble = null;
		}
	}

	void OnTriggerEnter(Collider other)
	{
		Game game = Game.GetInstance();
		if (other.gameObject == game.train.frontSensor)
		{
			game.OnCharacterGroupCollision(this);
		}
		else if (other.gameObject == game.train.lookaheadSensor && GetNumCharacters() > 0)
		{
			game.OnCharacterGroupLookaheadCollision(this);
		}
	}
}
