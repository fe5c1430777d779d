using System.Linq;
using UnityEngine;

/// <summary>
/// A level tile: on Awake it decides which passenger groups and pickups spawn and keeps a grid of
/// walkable cells in 2-unit steps.
/// </summary>
public class Ground : MonoBehaviour
{
	public Transform nextGroundLocator;

	[Header("Characters")]
	public CharacterGroup[] characterGroups;

	[Header("Pickups")]
	public int minPickups;
    public int maxPickups = 2;
	public Transform[] pickupSpawnLocations;


	[Header("Navigation")]
	public WalkableCells[] walkableCells;
	public Fence[] horizontalFences;
	public Fence[] verticalFences;

	[System.Serializable]
	public class WalkableCells
	{
		public bool[] isWalkable;
	}

	[System.Serializable]
	public class Fence
	{
		public int x;
		public int z;
	}

	// Alpine collider fix
	[Header("Safe heights")]
	public float[] minSafeHeights;

    //================================================================================
    
	private void Awake()
	{
		// Calculate current z location
		int currentNextGroundLocatorZ = Mathf.RoundToInt(nextGroundLocator.transform.localPosition.z / 2.0f);

		// Parse unwalkable items
		int max = walkableCells.Length - 2;

		// Parse safe heights
		if (minSafeHeights == null)
		{
			// One safe height per row, one fewer than walkableCells; missing data defaults every
			// row to 1.5.
			minSafeHeights = new float[walkableCells.Length-1];
			for (int i = 0; i < minSafeHeights.Length; ++i)
			{
				minSafeHeights[i] = 1.5f;
			}
		}
		else if (minSafeHeights.Length != walkableCells.Length - 1)
		{
			// A wrong-length array is resized, keeping existing values and padding new rows with
			// 1.5.
			float[] tempHeights = minSafeHeights;
			minSafeHeights = new float[walkableCells.Length-1];
			for (int i = 0; i < minSafeHeights.Length; ++i)
			{
				minSafeHeights[i] = (i < tempHeights.Length ? tempHeights[i] : 1.5f);
			}
		}

		// Ok, lets work out which character groups to spawn

		// Determine order in which to check each group
		
		int[] checkOrder = Enumerable.Range(0, characterGroups.Length).OrderBy(x => Random.value).ToArray();

		// Check then spawn, loop will exit early if any group returns that they should spawn (ie avoid extra calls to Game)
		
		for (int i = 0; i < checkOrder.Length; i++)
		{
			CharacterGroup characterGroup = characterGroups[checkOrder[i]];

			float characterGroupZ = characterGroup.transform.position.z;
			if (characterGroup.shouldAlwaysSpawn || Game.GetInstance().ShouldSpawnCharacterGroupAtZ(characterGroupZ)) // Note: Short circuit, if group is always valid, don't even ask the game if we should spawn
			{
				// The count reported to Game is the number of spawn locations, read before
				// Initialise runs.
				int numCharactersSpawned = characterGroup.characterSpawnLocations.Length;

				characterGroup.Initialise(true);

				Game.GetInstance().DidSpawnCharacterGroupAtZ(characterGroupZ, numCharactersSpawned);
			}
			else // we should not spawn
			{
				characterGroup.Initialise(false);
			}
		}
		
		// Determine how many pickups we can spawn
		if (pickupSpawnLocations.Length > 0 && maxPickups > 0)
		{
			float ourZ = transform.position.z;
			int numPickupsToSpawnHere = Game.GetInstance().GetMaxPickupsToSpawnAtZ(ourZ);

			if (Game.GetInstance().isTutorial) // Don't want to disable tutorial in a way that restricts design, hack here to disable pickups just for the tutorial
			{
				numPickupsToSpawnHere = 0;
			}
			else
			{
				// Outside the tutorial, Game's limit is clamped to this tile's range, e.g. Game
				// asks for 5 with min 0 and max 2, giving 2.
				numPickupsToSpawnHere = Mathf.Clamp(numPickupsToSpawnHere, minPickups, maxPickups);
			}

			if (numPickupsToSpawnHere > 0)
			{
				// Get pickup spawn locations in random order to pick pickups from later
				
                int[] untakenSpawnLocations = Enumerable.Range(0, pickupSpawnLocations.Length).OrderBy(x => Random.value).Take(numPickupsToSpawnHere).ToArray();
				int numPickupsSpawned = 0;
				for (int i = 0 ; i < untakenSpawnLocations.Length ; ++i)
				{
					Transform spawnLocation = pickupSpawnLocations[untakenSpawnLocations[i]];
					GameObject pickupPrefab = Game.GetInstance().GetRandomPickupPrefab();
					if (spawnLocation != null && pickupPrefab != null)
					{
						GameObject newPickup = (GameObject)Instantiate(pickupPrefab, spawnLocation.position, Quaternion.identity);
						newPickup.transform.parent = this.transform;

						numPickupsSpawned++;
					}
				}
				
				// Reports only pickups actually created, which can be fewer than requested when a
				// location or prefab is null.
				Game.GetInstance().DidSpawnPickupsAtZ(ourZ, numPickupsSpawned);
			}
		}

	}

	//================================================================================
	// Walkable grid positions

	public float GetMinSafeHeightAt(float _z)
	{
		// Local z is halved by the shift into a row index; e.g. 5 units past the tile origin
		// rounds to 5, giving row 2.
		int z = Mathf.RoundToInt(_z - transform.position.z) >> 1;

		if (z >= 0 && z < minSafeHeights.Length)
		{
			return minSafeHeights[z];
		}
		else
		{
			// Rows outside this tile return a high 20 so callers treat them as not safe at low
			// height.
			return 20f;
		}
	}

	public void MakeGroundUnwalkableAt(float _x, float _z)
	{
		// x is offset by 12 then halved, so x = -12 maps to column 0 and x = 12 to column 12.
		int x = Mathf.RoundToInt(_x + 12f) >> 1;
		int z = Mathf.RoundToInt(_z - transform.position.z) >> 1;

		// Rows are stored in reverse order of z: row z lives at index Length-(z+2). There is no
		// bounds check, so out-of-range positions throw.
		walkableCells[walkableCells.Length - (z + 2)].isWalkable[x] = false;
	}

	public void MakeGroundWalkableAt(float _x, float _z)
	{
		int x = Mathf.RoundToInt(_x + 12f) >> 1;
		int z = Mathf.RoundToInt(_z - transform.position.z) >> 1;

		walkableCells[walkableCells.Length - (z + 2)].isWalkable[x] = true;
	}
}
