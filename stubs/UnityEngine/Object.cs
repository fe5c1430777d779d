// Stand-in for the Unity engine (UnityEngine): Object base class (fake null, names, Instantiate, Destroy, FindObjectsOfType).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId;
		internal int instanceId = ++s_nextId;
		internal bool destroyed;
		string m_name = "";

		/// <summary>
		/// Reading the name of a destroyed object still returns it here, while Unity throws a
		/// MissingReferenceException.
		/// </summary>
		public string name
		{
			get { return this is Component c && (object)c.m_gameObject != null ? c.m_gameObject.name : m_name; }
			set { if (this is Component c && (object)c.m_gameObject != null) c.m_gameObject.name = value; else m_name = value ?? ""; }
		}

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object o) { return o is Object other ? this == other : o == null && destroyed; }
		public override int GetHashCode() { return instanceId; }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		// ---- Instantiate ----

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, false, default, default); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, true, position, rotation); }

		// A root clone of a prefab or scene object (GameObject or one of its components), placed where its source is
		// in the world unless a position is given.
		static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (IsNull(source)) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<Object, Object>();
			GameObject clone = Cloner.CloneHierarchy(source, map);
			clone.name = source.name + "(Clone)";
			Cloner.CopyState(map);
			Transform t = clone.transform;
			t.localPosition = placed ? position : source.transform.position;
			t.localRotation = placed ? rotation : source.transform.rotation;
			clone.Register();
			if (clone.IsLive) clone.PropagateActive(true);
			return map[original];
		}

		// ---- Destroy ----

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			if (t > 0) Engine.timedDestroys.Add(new Engine.Timed { obj = obj, due = Time.s_time + t });
			else if (!Engine.destroyQueue.Contains(obj)) Engine.destroyQueue.Add(obj);
		}
		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }

		// ---- Finding ----

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (GameObject go in Engine.scene)
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c) && !c.destroyed) list.Add(c);
			}
			return list.ToArray();
		}
	}
}
