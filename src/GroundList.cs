using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The chain of ground tiles: loads each ground type's data, places and removes tiles, answers
/// walkability queries and picks the next tile by the GroundData rules.
/// </summary>
public class GroundList : MonoBehaviour
{
	public GroundData groundData;

	/// <summary>
	/// Every type's data, indexed like groundData.groundTypes; "loading" a type moves its entry
	/// into groundTypeData.
	/// </summary>
	public GroundTypeData[] availableGroundTypeData;

	[System.NonSerialized]
	public GroundTypeData[] groundTypeData;

	private class Tile
	{
		public Ground ground;
		public GroundData.GroundPrefab data;
		public int type;
		public float z;
		public float endZ;
	}

	private List<Tile> tiles = new List<Tile>();
	private List<int> requiredTypes = new List<int>();
	private int targetType = -1;	// the type the generator moves towards

	private Dictionary<int, float> prefabLastZ = new Dictionary<int, float>();	// by type * 1000 + index
	private Dictionary<GroundData.e_groundTag, float> tagLastZ = new Dictionary<GroundData.e_groundTag, float>();
	private HashSet<string> refusedMoves = new HashSet<string>();

	void Awake()
	{
		groundTypeData = new GroundTypeData[groundData.groundTypes.Length];
	}

	public void Reset()
	{
		foreach (Tile tile in tiles)
		{
			Destroy(tile.ground.gameObject);
		}
		tiles.Clear();
		prefabLastZ.Clear();
		tagLastZ.Clear();
		refusedMoves.Clear();
	}

	//================================================================================
	// Loading

	public void SetOnlyGroundTypeRequired(int type)
	{
		requiredTypes.Clear();
		requiredTypes.Add(type);
		targetType = type;
		for (int i = 0; i < groundTypeData.Length; i++)
		{
			if (i != type)
			{
				groundTypeData[i] = null;
			}
		}
	}

	public void SetGroundTypeRequired(int type)
	{
		if (!requiredTypes.Contains(type))
		{
			requiredTypes.Add(type);
		}
		targetType = type;
	}

	public bool IsLoadingComplete()
	{
		foreach (int type in requiredTypes)
		{
			if (groundTypeData[type] == null)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Loads one required type per frame.
	/// </summary>
	public void LoadingTick()
	{
		foreach (int type in requiredTypes)
		{
			if (groundTypeData[type] == null)
			{
				groundTypeData[type] = availableGroundTypeData[type];
				return;
			}
		}
	}

	public void TestTick()
	{
	}

	/// <summary>
	/// Types loaded or loading; an old type counts until its last tile is removed.
	/// </summary>
	public int GetNumLoadedGroundTypes()
	{
		int num = 0;
		for (int i = 0; i < groundTypeData.Length; i++)
		{
			if (groundTypeData[i] != null || requiredTypes.Contains(i))
			{
				num++;
			}
		}
		return num;
	}

	public bool ContainsGroundWithUnlockID(int unlockID)
	{
		foreach (GroundData.GroundType groundType in groundData.groundTypes)
		{
			if (groundType.unlockID == unlockID)
			{
				return true;
			}
		}
		return false;
	}

	//================================================================================
	// Tiles

	public GameObject AddGroundPrefabNum(int groundType, int prefabNum, float x, float z)
	{
		GroundData.GroundPrefab data = groundTypeData[groundType].groundPrefabs[prefabNum];
		GameObject obj = (GameObject)Instantiate(data.prefab, new Vector3(x, 0, z), Quaternion.identity);
		obj.transform.parent = Game.GetInstance().groundParent;

		Tile tile = new Tile();
		tile.ground = obj.GetComponent<Ground>();
		tile.data = data;
		tile.type = groundType;
		tile.z = z;
		tile.endZ = tile.ground.nextGroundLocator.position.z;
		tiles.Add(tile);

		prefabLastZ[groundType * 1000 + prefabNum] = z;
		foreach (GroundData.e_groundTag tag in data.tags)
		{
			tagLastZ[tag] = z;
		}

		// Once the generator reaches the target type, the types before it are no longer required
		if (groundType == targetType)
		{
			requiredTypes.RemoveAll(t => t != groundType);
		}

		return obj;
	}

	public Vector3 GetNextGroundPos()
	{
		if (tiles.Count == 0)
		{
			return Vector3.zero;
		}
		return tiles[tiles.Count - 1].ground.nextGroundLocator.position;
	}

	/// <summary>
	/// Destroys the tiles that end before z, then unloads types that are neither required nor
	/// still on the ground.
	/// </summary>
	public void RemoveGroundBeforeZ(float z)
	{
		for (int i = tiles.Count - 1; i >= 0; i--)
		{
			if (tiles[i].endZ <= z)
			{
				Destroy(tiles[i].ground.gameObject);
				tiles.RemoveAt(i);
			}
		}

		for (int type = 0; type < groundTypeData.Length; type++)
		{
			if (groundTypeData[type] != null && !requiredTypes.Contains(type) && !tiles.Exists(t => t.type == type))
			{
				groundTypeData[type] = null;
			}
		}
	}

	private Tile getTileAtZ(float z)
	{
		foreach (Tile tile in tiles)
		{
			if (z >= tile.z && z < tile.endZ)
			{
				return tile;
			}
		}
		return null;
	}

	/// <summary>
	/// Never -1: outside the tiles it answers the nearest end's type.
	/// </summary>
	public int GetGroundTypeAtZ(float z)
	{
		if (tiles.Count == 0)
		{
			return requiredTypes.Count > 0 ? requiredTypes[0] : 0;
		}

		Tile tile = getTileAtZ(z);
		if (tile != null)
		{
			return tile.type;
		}
		return (z < tiles[0].z) ? tiles[0].type : tiles[tiles.Count - 1].type;
	}

	/// <summary>
	/// With no funnel before z this returns z, so only the train limits removal.
	/// </summary>
	public float GetLastFunnelZBefore(float z)
	{
		for (int i = tiles.Count - 1; i >= 0; i--)
		{
			if (tiles[i].data.isFunnel && tiles[i].z < z)
			{
				return tiles[i].z;
			}
		}
		return z;
	}

	public float GetMinSafeHeightAtZ(float z)
	{
		Tile tile = getTileAtZ(z);
		return (tile != null) ? tile.ground.GetMinSafeHeightAt(z) : 1.5f;
	}

	//================================================================================
	// Navigation

	private static int getColumn(float x)
	{
		return Mathf.RoundToInt(x + 12f) >> 1;
	}

	private static int getRow(Tile tile, float z)
	{
		return Mathf.RoundToInt(z - tile.z) >> 1;
	}

	private static bool hasFence(Ground.Fence[] fences, int x, int z)
	{
		foreach (Ground.Fence fence in fences)
		{
			if (fence.x == x && fence.z == z)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A step is allowed onto a walkable cell within x ±12 with no fence in between. A horizontal
	/// fence (x, z) blocks the step between rows z and z + 1 of column x; a vertical fence (x, z)
	/// blocks the step between columns x and x + 1 of row z (rows counted in the tile holding
	/// the lower cell).
	/// </summary>
	public bool CanMoveFromGroundPosToGroundPos(float fromX, float fromZ, float toX, float toZ)
	{
		if (canMove(fromX, fromZ, toX, toZ))
		{
			return true;
		}
		// Game asks again every frame while the buffer waits, so each refused move is logged once a game
		string move = "(" + Mathf.RoundToInt(fromX) + ", " + Mathf.RoundToInt(fromZ) + ") to (" + Mathf.RoundToInt(toX) + ", " + Mathf.RoundToInt(toZ) + ")";
		if (refusedMoves.Add(move))
		{
			Debug.Log("Can't move from ground pos " + move);
		}
		return false;
	}

	private bool canMove(float fromX, float fromZ, float toX, float toZ)
	{
		Tile tile = getTileAtZ(toZ);
		if (tile == null || Mathf.Abs(toX) > 12f)
		{
			return false;
		}

		int column = getColumn(toX);
		int row = getRow(tile, toZ);
		Ground.WalkableCells[] cells = tile.ground.walkableCells;
		if (!cells[cells.Length - (row + 2)].isWalkable[column])
		{
			return false;
		}

		if (Mathf.RoundToInt(fromZ) != Mathf.RoundToInt(toZ))
		{
			float lowerZ = Mathf.Min(fromZ, toZ);
			Tile lowerTile = getTileAtZ(lowerZ);
			if (lowerTile != null && hasFence(lowerTile.ground.horizontalFences, column, getRow(lowerTile, lowerZ)))
			{
				return false;
			}
		}
		else if (Mathf.RoundToInt(fromX) != Mathf.RoundToInt(toX))
		{
			if (hasFence(tile.ground.verticalFences, Mathf.Min(getColumn(fromX), column), row))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// A fixed track section in a nearby tile that starts at pos heading yaw, or null.
	/// </summary>
	public TrackLocators GetFixedTrackAtPos(Vector3 pos, float yaw)
	{
		foreach (Tile tile in tiles)
		{
			if (pos.z < tile.z - 2 || pos.z > tile.endZ + 2)
			{
				continue;
			}

			foreach (TrackLocators trackLocators in tile.ground.GetComponentsInChildren<TrackLocators>())
			{
				Vector3 startPos = trackLocators.GetStartPos();
				float headingDiff = Mathf.Abs(trackLocators.GetStartHeading() - yaw) % 360f;
				if (Mathf.Abs(startPos.x - pos.x) < 0.1f && Mathf.Abs(startPos.z - pos.z) < 0.1f && (headingDiff < 1f || headingDiff > 359f))
				{
					return trackLocators;
				}
			}
		}
		return null;
	}

	//================================================================================
	// Choosing tiles

	/// <summary>
	/// Weighted pick among the current type's tiles (or the target type's, right after a
	/// transition exit) whose start edge fits the last tile's end edge. EdgeType_UNDEFINED fits
	/// anything but TransitionMid; exits (end edge TransitionMid) are offered only once a different
	/// target type is loaded. Returns type * 1000 + index.
	/// </summary>
	public int ChooseRandomGroundPrefabNum(float z)
	{
		Tile last = tiles[tiles.Count - 1];
		GroundData.e_edgeType lastEdge = last.data.endEdgeType;
		bool targetReady = targetType >= 0 && targetType != last.type && groundTypeData[targetType] != null;
		int type = (lastEdge == GroundData.e_edgeType.TransitionMid && targetReady) ? targetType : last.type;

		GroundTypeData typeData = groundTypeData[type];
		float[] probabilities = new float[typeData.groundPrefabs.Length];
		float totalProbability = 0.0f;
		for (int i = 0; i < typeData.groundPrefabs.Length; i++)
		{
			GroundData.GroundPrefab groundPrefab = typeData.groundPrefabs[i];
			float lastZ;
			if (!groundPrefab.enabled || z < groundPrefab.minZfirst || !edgesFit(lastEdge, groundPrefab.startEdgeType) ||
				(groundPrefab.endEdgeType == GroundData.e_edgeType.TransitionMid && (!targetReady || type != last.type)) ||
				(prefabLastZ.TryGetValue(type * 1000 + i, out lastZ) && z - lastZ < groundPrefab.minZbetween))
			{
				continue;
			}

			float prob = groundPrefab.probability;
			foreach (GroundData.GroundRule rule in groundPrefab.groundRules)
			{
				if (ruleApplies(rule, z, targetReady))
				{
					prob *= rule.probabilityScale;
				}
			}
			probabilities[i] = prob;
			totalProbability += prob;
		}

		float rndValue = Random.Range(0, totalProbability);
		float minProbability = 0.0f;
		for (int i = 0; i < probabilities.Length; ++i)
		{
			if (probabilities[i] > 0.0f)
			{
				if (rndValue <= minProbability + probabilities[i])
				{
					return type * 1000 + i;
				}
				minProbability += probabilities[i];
			}
		}

		// Nothing fits: the blank tile fits every edge
		return type * 1000 + typeData.emptyPrefabNum;
	}

	private static bool edgesFit(GroundData.e_edgeType end, GroundData.e_edgeType start)
	{
		if (end == start)
		{
			return true;
		}
		if (end == GroundData.e_edgeType.TransitionMid || start == GroundData.e_edgeType.TransitionMid)
		{
			return false;
		}
		return end == GroundData.e_edgeType.EdgeType_UNDEFINED || start == GroundData.e_edgeType.EdgeType_UNDEFINED;
	}

	/// <summary>
	/// ruleParam holds the number a rule tests (z, distance, ground type, passengers); tag rules
	/// take their tag from otherPrefabNum.
	/// </summary>
	private bool ruleApplies(GroundData.GroundRule rule, float z, bool targetReady)
	{
		GroundData.e_groundTag tag = (GroundData.e_groundTag)rule.otherPrefabNum;
		float tagZ;
		bool tagAppeared = tagLastZ.TryGetValue(tag, out tagZ);

		switch (rule.ruleType)
		{
		case GroundData.e_groundRuleType.LessThanZDistanceFromStart:
			return z < rule.ruleParam;
		case GroundData.e_groundRuleType.MoreThanZDistanceFromStart:
			return z >= rule.ruleParam;
		case GroundData.e_groundRuleType.NextGroundTypeIsNotLoaded:
			return !targetReady;
		case GroundData.e_groundRuleType.GroundTypeIsNotLoaded:
			return groundTypeData[(int)rule.ruleParam] == null;
		case GroundData.e_groundRuleType.LessThanZDistanceFromTag:
			return tagAppeared && z - tagZ < rule.ruleParam;
		case GroundData.e_groundRuleType.MoreThanZDistanceFromTag:
			return !tagAppeared || z - tagZ >= rule.ruleParam;
		case GroundData.e_groundRuleType.ShouldNotSpawnDropOffStation:
			return !Game.GetInstance().ShouldSpawnDropoffStationAtZ(z);
		case GroundData.e_groundRuleType.GroundTypeIsNotUnlocked:
			return !CLsaveData.GetInstance().IsUnlocked(groundData.groundTypes[(int)rule.ruleParam].unlockID);
		case GroundData.e_groundRuleType.TagHasNotYetAppeared:
			return !tagAppeared;
		case GroundData.e_groundRuleType.TagHasAppeared:
			return tagAppeared;
		case GroundData.e_groundRuleType.LessThanPassengersPickedUpSoFar:
			return Game.GetInstance().passengersCollectedThisGame < rule.ruleParam;
		case GroundData.e_groundRuleType.MoreThanPassengersPickedUpSoFar:
			return Game.GetInstance().passengersCollectedThisGame >= rule.ruleParam;
		default:
			return false;	// DEPRECATED_ShouldNotSpawnCharacters
		}
	}
}
