// Stand-in for the Unity engine (UnityEngine): Object base class (fake null, names, Instantiate, Destroy) and ScriptableObject.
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

		public string name
		{
			get { return this is Component c && (object)c.m_gameObject != null ? c.m_gameObject.name : m_name; }
			set { if (this is Component c && (object)c.m_gameObject != null) c.m_gameObject.name = value; else m_name = value ?? ""; }
		}

		public int GetInstanceID() { return instanceId; }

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

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, false, default, default); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, false, default, default); }
		public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object { return (T)Clone(original, parent, instantiateInWorldSpace, false, default, default); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, true, true, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, true, true, position, rotation); }
		public static Object Instantiate(Object original) { return Clone(original, null, false, false, default, default); }
		public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, false, default, default); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Clone(original, parent, instantiateInWorldSpace, false, default, default); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, true, true, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, true, true, position, rotation); }

		static Object Clone(Object original, Transform parent, bool worldSpace, bool placed, Vector3 position, Quaternion rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if ((object)source == null)
			{
				// Plain assets (clips, materials, meshes, scriptable objects): a shallow copy.
				Object copy = (Object)original.MemberwiseClone();
				copy.instanceId = ++s_nextId;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject clone = Cloner.CloneHierarchy(source, map);
			clone.name = source.name + "(Clone)";
			Cloner.CopyState(map);
			Transform t = clone.transform, st = source.transform;
			if ((object)parent != null)
			{
				t.SetParentInternal(parent);
				clone.isAsset = parent.gameObject.isAsset;
				if (worldSpace) { t.position = st.position; t.rotation = st.rotation; }
			}
			else { t.localPosition = st.position; t.localRotation = st.rotation; }
			if (placed) { t.position = position; t.rotation = rotation; }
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
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }
		public static void DontDestroyOnLoad(Object target) { }

		// ---- Finding ----

		public static T FindObjectOfType<T>() where T : Object
		{
			T[] all = FindObjectsOfType<T>();
			return all.Length > 0 ? all[0] : null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new List<T>();
			foreach (GameObject go in Engine.scene)
			{
				if (!go.activeInHierarchy) continue;
				if (go is T g) list.Add(g);
				foreach (Component c in go.components)
					if (c is T tc && !c.destroyed) list.Add(tc);
			}
			return list.ToArray();
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Engine.scene)
			{
				if (!go.activeInHierarchy) continue;
				Component c = go.GetComponent(type);
				if ((object)c != null) return c;
			}
			return null;
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
	}
}
