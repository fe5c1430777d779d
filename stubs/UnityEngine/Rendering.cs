// Stand-in for the Unity engine (UnityEngine): Camera, Light, meshes, materials, sprites, Canvas, RenderSettings (nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// The game projects points only through its perspective cameras; orthographicSize is read as a setting.
	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float orthographicSize { get; set; } = 5f;

		// Null = the screen.
		public RenderTexture targetTexture { get; set; }

		// Screen width over height.
		public float aspect { get { return Screen.width / (float)Screen.height; } }

		// x, y in 0..1 across the view; z = distance in front of the camera.
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 d = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = d.z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			if (h == 0) h = 1e-6f;
			return new Vector3(0.5f + d.x / (h * aspect) * 0.5f, 0.5f + d.y / h * 0.5f, d.z);
		}

		// Clears the target to black and draws nothing on it.
		public void Render()
		{
			if (targetTexture != null) Array.Clear(targetTexture.pixels);
		}
	}

	public class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float shadowStrength { get; set; } = 1f;
	}

	public class Material : Object
	{
		// Host: a placeholder material.
		public Material(string name = "Material") { this.name = name; }
	}

	public class Sprite : Object
	{
		// Host: a placeholder sprite.
		public Sprite(string name = "Sprite") { this.name = name; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];

		// Concatenates the meshes' vertices, transformed by each instance's matrix.
		public void CombineMeshes(CombineInstance[] combine)
		{
			var verts = new List<Vector3>();
			foreach (CombineInstance ci in combine)
				if (ci.mesh != null) foreach (Vector3 v in ci.mesh.vertices) verts.Add(ci.transform.MultiplyPoint3x4(v));
			vertices = verts.ToArray();
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		// Reading creates an empty mesh when there is none.
		public Mesh mesh
		{
			get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; }
			set { sharedMesh = value; }
		}
	}

	public class MeshRenderer : Component
	{
		public Material material { get; set; }
	}

	public class Canvas : Behaviour { }

	// Written by the game's lighting fade; nothing is lit by it.
	public static class RenderSettings
	{
		public static Color ambientLight { get; set; }
		public static float ambientIntensity { get; set; }
	}
}
