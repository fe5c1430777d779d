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
		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }

		public GameObject(string name, params Type[] components)
		{
			Init(name, Array.IndexOf(components, typeof(RectTransform)) >= 0);
			Register();
			foreach (Type t in components)
				if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
		}

		internal GameObject(string name, bool asset, bool rect, bool active)
		{
			Init(name, rect);
			isAsset = asset;
			m_activeSelf = active;
		}

		void Init(string name, bool rect)
		{
			this.name = name;
			Transform t = rect ? new RectTransform() : new Transform();
			t.m_gameObject = this;
			components.Add(t);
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

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy { get { return m_activeSelf && ((object)transform.m_parent == null || transform.m_parent.m_gameObject.activeInHierarchy); } }
		public bool CompareTag(string t) { return tag == t; }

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
				foreach (Type req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (req != null && (object)GetComponent(req) == null) AddComponent(req);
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

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				if (c.GetType().Name == type && !c.destroyed) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in components)
				if (c is T t && !c.destroyed) list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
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

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			for (Transform t = transform; (object)t != null; t = t.m_parent)
				if (includeInactive || t.m_gameObject.activeInHierarchy) list.AddRange(t.m_gameObject.GetComponents<T>());
			return list.ToArray();
		}

		// ---- Messages (no receiver is required) ----

		public void SendMessage(string methodName) { Messages.Send(this, methodName, null); }
		public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) { Messages.Send(this, methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { Messages.Send(this, methodName, null); }
		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null); }

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			for (Transform t = transform; (object)t != null; t = t.m_parent) Messages.Send(t.m_gameObject, methodName, value);
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null); }

		public void BroadcastMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			Messages.Send(this, methodName, value);
			foreach (Transform ch in transform.children.ToArray()) ch.m_gameObject.BroadcastMessage(methodName, value, options);
		}

		// ---- Lookup (active scene objects only) ----

		// Exact name, or a path "a/b" (a leading "/" means a root object).
		public static GameObject Find(string name)
		{
			string[] parts = name.Split('/');
			bool rooted = name.StartsWith("/");
			foreach (GameObject go in Engine.scene)
			{
				if (go.destroyed || !go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
				Transform t = go.transform;
				int i = parts.Length - 2;
				for (; i >= 0 && parts[i] != ""; i--)
				{
					t = t.m_parent;
					if ((object)t == null || t.name != parts[i]) break;
				}
				if (i >= 0 && parts[i] != "") continue;
				if (rooted && (object)t.m_parent != null) continue;
				return go;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Engine.scene)
				if (!go.destroyed && go.activeInHierarchy && go.tag == tag) return go;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.scene.FindAll(go => !go.destroyed && go.activeInHierarchy && go.tag == tag).ToArray();
		}
	}
}
