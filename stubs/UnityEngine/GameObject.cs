// Stand-in for the Unity engine (UnityEngine): GameObject (components, activation, lookup, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset;     // asset space (prefab): no messages, no physics, not found by Find
		internal bool registered;  // listed in Engine.scene or Engine.assets
		internal bool dying;       // being destroyed
		bool m_activeSelf = true;

		public int layer { get; set; }

		public GameObject(string name) : this(name, new Type[0]) { }

		public GameObject(string name, params Type[] components) : this(name, components, false, true) { }

		// Registered in the scene or asset space, with the given components (RectTransform makes a UI transform).
		internal GameObject(string name, Type[] components, bool asset, bool active) : this(name, asset, Array.IndexOf(components, typeof(RectTransform)) >= 0, active)
		{
			Register();
			foreach (Type t in components) AddComponent(t);
		}

		// Unregistered, with only its transform (Instantiate's copy).
		internal GameObject(string name, bool asset, bool rect, bool active)
		{
			this.name = name;
			Transform t = rect ? new RectTransform() : new Transform();
			t.m_gameObject = this;
			components.Add(t);
			isAsset = asset;
			m_activeSelf = active;
		}

		// Lists this object and its children in the scene (or asset) registry, in the space of this object.
		internal void Register()
		{
			if (!registered) { registered = true; (isAsset ? Engine.assets : Engine.scene).Add(this); }
			foreach (Transform c in transform.children)
			{
				c.m_gameObject.isAsset = isAsset;
				c.m_gameObject.Register();
			}
		}

		// Moves this subtree to the other space (when parented across spaces).
		internal void SetSpace(bool asset)
		{
			if (isAsset != asset)
			{
				(isAsset ? Engine.assets : Engine.scene).Remove(this);
				isAsset = asset;
				(isAsset ? Engine.assets : Engine.scene).Add(this);
			}
			foreach (Transform c in transform.children) c.m_gameObject.SetSpace(asset);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy { get { return m_activeSelf && ((object)transform.m_parent == null || transform.m_parent.m_gameObject.activeInHierarchy); } }

		// Live = active in hierarchy in the scene and not being destroyed: the state in which messages are sent.
		internal bool IsLive
		{
			get { return !isAsset && !dying && m_activeSelf && ((object)transform.m_parent == null || transform.m_parent.m_gameObject.IsLive); }
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool was = IsLive;
			m_activeSelf = value;
			if (IsLive != was) PropagateActive(!was);
		}

		// Runs Awake/OnEnable (or OnDisable) for every component of this subtree whose live state changed, parent first.
		internal void PropagateActive(bool live)
		{
			foreach (Component c in components.ToArray())
			{
				if (IsLive != live) return;
				if (c.destroyed) continue;
				if (live) c.EngineActivate(); else c.EngineDeactivate();
			}
			foreach (Transform ch in transform.children.ToArray())
				if (ch.m_gameObject.m_activeSelf && !ch.destroyed && ch.m_gameObject.IsLive == live) ch.m_gameObject.PropagateActive(live);
		}

		// ---- Components ----

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return transform;
			if (type == typeof(RectTransform)) return transform as RectTransform ?? MakeRectTransform();
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if ((object)GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			components.Add(c);
			if (IsLive) c.EngineActivate();
			return c;
		}

		RectTransform MakeRectTransform()
		{
			Transform old = transform;
			RectTransform rt = new RectTransform();
			rt.m_gameObject = this;
			rt.m_localPosition = old.m_localPosition;
			rt.m_localRotation = old.m_localRotation;
			rt.m_localScale = old.m_localScale;
			rt.m_parent = old.m_parent;
			if ((object)old.m_parent != null) old.m_parent.children[old.m_parent.children.IndexOf(old)] = rt;
			rt.children.AddRange(old.children);
			foreach (Transform c in rt.children) c.m_parent = rt;
			old.children.Clear();
			old.destroyed = true;
			components[0] = rt;
			return rt;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T t && !c.destroyed) return t;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in components)
				if (c is T t && !c.destroyed) list.Add(t);
			return list.ToArray();
		}

		// This object first, then its children depth-first; inactive objects are skipped unless asked for.
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(this, list, includeInactive);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
		{
			if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) return;
			foreach (Component c in go.components)
				if (c is T t && !c.destroyed) list.Add(t);
			foreach (Transform ch in go.transform.children) Collect(ch.m_gameObject, list, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; (object)t != null; t = t.m_parent)
			{
				T c = t.m_gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		// SendMessageUpwards (no receiver required), as animation events are delivered.
		internal void SendMessageUpwards(string methodName)
		{
			for (Transform t = transform; (object)t != null; t = t.m_parent) Messages.Send(t.m_gameObject, methodName);
		}

		// ---- Lookup (active scene objects only) ----

		public static GameObject Find(string name)
		{
			return Engine.scene.Find(go => !go.destroyed && go.activeInHierarchy && go.name == name);
		}
	}
}
