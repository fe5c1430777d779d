// Stand-in for the Unity engine (UnityEngine): layers, colliders and trigger events (AABB overlap each frame).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Layer names are defined by the host (Engine.DefineLayer).
	public struct LayerMask
	{
		internal static readonly string[] names = new string[32];

		internal static void Reset() { Array.Clear(names, 0, names.Length); }

		/// <summary>
		/// Unlike Unity, which has built-in layers such as Default at 0, only host-defined names
		/// are found; other names give -1 in both.
		/// </summary>
		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
	}

	public class Collider : Component
	{
		internal int generation;   // bumped whenever the collider stops taking part, so a pair cannot survive it

		public bool isTrigger { get; set; }

		// World-space axis-aligned box.
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		internal override void OnEngineDisable() { generation++; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Transform t = transform;
				Vector3 e = size * 0.5f;
				Bounds b = new Bounds(t.position, Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(t.TransformPoint(new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return b;
			}
		}
	}

	public class SphereCollider : Collider
	{
		public float radius { get; set; } = 0.5f;

		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
				return new Bounds(transform.position, Vector3.one * (2 * r));
			}
		}
	}

	public static class Physics
	{
		static readonly bool[,] ignored = new bool[32, 32];
		static Dictionary<(Collider, Collider), (int, int)> previous = new Dictionary<(Collider, Collider), (int, int)>();

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			ignored[layer1, layer2] = ignore;
			ignored[layer2, layer1] = ignore;
		}

		internal static void Reset()
		{
			Array.Clear(ignored, 0, ignored.Length);
			previous.Clear();
		}

		// Overlap test of every pair of enabled colliders on live objects (at least one a trigger, layers not ignored).
		// New pairs get OnTriggerEnter, ended pairs OnTriggerExit; pairs whose collider stopped taking part end silently.
		internal static void RunTriggers()
		{
			var live = new List<Collider>();
			var boxes = new List<Bounds>();
			foreach (GameObject go in Engine.scene)
			{
				if (go.destroyed || !go.IsLive) continue;
				foreach (Component c in go.components)
					if (c is Collider col && col.m_enabled && !col.destroyed) { live.Add(col); boxes.Add(col.bounds); }
			}
			var current = new Dictionary<(Collider, Collider), (int, int)>();
			for (int i = 0; i < live.Count; i++)
			{
				Collider a = live[i];
				int la = a.m_gameObject.layer;
				Vector3 amin = boxes[i].min, amax = boxes[i].max;
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider b = live[j];
					// Unlike Unity, a trigger pair here needs no Rigidbody on either object.
					if (ignored[la, b.m_gameObject.layer] || (!a.isTrigger && !b.isTrigger) || ReferenceEquals(a.m_gameObject, b.m_gameObject)) continue;
					Vector3 bmin = boxes[j].min, bmax = boxes[j].max;
					// Overlap uses world axis-aligned boxes, so rotated boxes and spheres act as
					// their enclosing box, unlike Unity's exact shapes.
					if (amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y && amin.z < bmax.z && bmin.z < amax.z)
						current[Key(a, b)] = Gen(Key(a, b));
				}
			}
			var exits = new List<(Collider, Collider)>();
			foreach (var p in previous)
				if (!current.TryGetValue(p.Key, out var g) && Gen(p.Key) == p.Value && Takes(p.Key.Item1) && Takes(p.Key.Item2)) exits.Add(p.Key);
			var enters = new List<(Collider, Collider)>();
			foreach (var p in current)
				if (!previous.TryGetValue(p.Key, out var g) || g != p.Value) enters.Add(p.Key);
			previous = current;
			foreach (var p in exits) { Send(p.Item1, p.Item2, "OnTriggerExit"); Send(p.Item2, p.Item1, "OnTriggerExit"); }
			foreach (var p in enters) { Send(p.Item1, p.Item2, "OnTriggerEnter"); Send(p.Item2, p.Item1, "OnTriggerEnter"); }
		}

		static (Collider, Collider) Key(Collider a, Collider b) { return a.instanceId < b.instanceId ? (a, b) : (b, a); }
		static (int, int) Gen((Collider, Collider) k) { return (k.Item1.generation, k.Item2.generation); }
		static bool Takes(Collider c) { return !c.destroyed && c.m_enabled && c.m_gameObject.IsLive; }

		// To every enabled MonoBehaviour of the receiver's object: Message(Collider) or Message().
		static void Send(Collider receiver, Collider other, string message)
		{
			GameObject go = receiver.m_gameObject;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && mb.onEnabled && !mb.destroyed && go.IsLive) Messages.Call(mb, message, other, typeof(Collider));
		}
	}
}
