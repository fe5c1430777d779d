using UnityEngine;

/// <summary>
/// The crash explosion: idle until ActivateAt, then a burst of voxel debris that flies out, falls
/// and shrinks away over about a second of game time.
/// </summary>
public class VoxelExplosion : MonoBehaviour
{
	public int numVoxels = 12;
	public float duration = 1.0f;
	public float speed = 6.0f;

	private Transform[] voxels;
	private Vector3[] velocities;
	private float age;

	public void ActivateAt(Vector3 pos)
	{
		transform.position = pos;
		age = 0;
		voxels = new Transform[numVoxels];
		velocities = new Vector3[numVoxels];
		for (int i = 0; i < numVoxels; i++)
		{
			GameObject voxel = new GameObject ("Voxel");
			voxel.transform.SetParent (transform, false);
			voxels[i] = voxel.transform;
			velocities[i] = new Vector3 (Random.Range (-1f, 1f), Random.Range (0.5f, 1.5f), Random.Range (-1f, 1f)) * speed;
		}
	}

	void Update()
	{
		if (voxels == null)
		{
			return;
		}
		float dt = Time.deltaTime;
		age += dt;
		float scale = Mathf.Clamp (1 - age / duration, 0, 1);
		for (int i = 0; i < voxels.Length; i++)
		{
			velocities[i].y -= 20f * dt;
			voxels[i].position = voxels[i].position + velocities[i] * dt;
			voxels[i].localScale = new Vector3 (scale, scale, scale);
		}
		if (age >= duration)
		{
			foreach (Transform voxel in voxels)
			{
				Destroy (voxel.gameObject);
			}
			voxels = null;
		}
	}
}
