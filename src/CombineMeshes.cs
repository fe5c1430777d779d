/*
 * At start, merges this object's and its children's meshes into one new mesh on this object's
 * MeshFilter and deactivates each source object that was merged in.
 */
using UnityEngine;


[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class CombineMeshes : MonoBehaviour
{
	void Start ()
	{
		MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
		CombineInstance[] combine = new CombineInstance[meshFilters.Length];

		int activeMeshCounter = 0;
		int vertexCounter = 0;
		Vector3 originalPos = transform.position;
		// Transforms are read as world matrices, so the position is zeroed first to bake vertices
		// relative to this object's location; rotation and scale stay in.
		transform.position = Vector3.zero;

		for(int i = 0 ; i < meshFilters.Length; i++)
		{
			// Meshes that would push the total past 65000 vertices are skipped and left active.
			if(meshFilters[i].sharedMesh != null && (vertexCounter + meshFilters[i].sharedMesh.vertices.Length) < 65000)
			{
				combine[activeMeshCounter].mesh = meshFilters[i].sharedMesh;
				combine[activeMeshCounter].transform = meshFilters[i].transform.localToWorldMatrix;
				meshFilters[i].gameObject.SetActive(false);
				vertexCounter += meshFilters[i].sharedMesh.vertices.Length;
				++activeMeshCounter;
			}
		}

		// Trims the unused slots left by skipped filters.
		System.Array.Resize(ref combine, activeMeshCounter);

		transform.position = originalPos;
		transform.GetComponent<MeshFilter>().mesh = new Mesh();
		transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
		// This object's own MeshFilter is among the children found and may have been deactivated
		// above, so it is reactivated.
		transform.gameObject.SetActive(true);
	}
}
