using UnityEngine;

/// <summary>
/// The data of one ground type: its tiles and the special tiles Game places itself.
/// </summary>
public class GroundTypeData : MonoBehaviour
{
	public int emptyPrefabNum;		// blank walkable tile, 4 units deep
	public int tutorialPrefabNum;	// tile placed at z 0 at every game start
	public AudioClip ambienceClip;

	public GroundData.GroundPrefab[] groundPrefabs;
}
