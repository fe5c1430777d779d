// Stand-in for the Unity engine (UnityEngine): Component, Behaviour, MonoBehaviour and message dispatch by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;
		internal bool m_enabled = true;
		internal bool awoken;     // Awake has run
		internal bool onEnabled;  // OnEnable has run without a matching OnDisable
		internal bool started;    // Start has run

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }

		// Hooks for engine components (Animator, Collider, ...).
		internal virtual void OnEngineAwake() { }
		internal virtual void OnEngineDisable() { }

		// The object became live (active in the scene): Awake once, then OnEnable if enabled.
		internal void EngineActivate()
		{
			if (!awoken)
			{
				awoken = true;
				if (this is MonoBehaviour) Messages.Call(this, "Awake");
				OnEngineAwake();
				if (destroyed || !m_gameObject.IsLive) return;
			}
			if (!onEnabled && m_enabled)
			{
				onEnabled = true;
				if (this is MonoBehaviour mb)
				{
					if (!started) Engine.pendingStart.Add(mb);
					Messages.Call(this, "OnEnable");
				}
			}
		}

		internal void EngineDeactivate()
		{
			if (!onEnabled) return;
			onEnabled = false;
			OnEngineDisable();
			if (this is MonoBehaviour) Messages.Call(this, "OnDisable");
		}

		internal void SetEnabled(bool value)
		{
			if (m_enabled == value) return;
			m_enabled = value;
			if (!awoken || (object)m_gameObject == null || !m_gameObject.IsLive) return;
			if (value) EngineActivate(); else EngineDeactivate();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled { get { return m_enabled; } set { SetEnabled(value); } }
	}

	public class MonoBehaviour : Behaviour { }

	// Finds and calls message methods (any visibility) declared below MonoBehaviour; lookups are cached per type.
	internal static class Messages
	{
		static readonly Dictionary<(Type, string, Type), MethodInfo> cache = new Dictionary<(Type, string, Type), MethodInfo>();

		// argType null = parameterless; otherwise a single parameter that accepts argType.
		internal static MethodInfo Find(Type type, string name, Type argType)
		{
			var key = (type, name, argType);
			if (cache.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name) continue;
					ParameterInfo[] p = m.GetParameters();
					if (argType == null ? p.Length == 0 : p.Length == 1 && p[0].ParameterType.IsAssignableFrom(argType)) { found = m; break; }
				}
				if (found != null) break;
			}
			cache[key] = found;
			return found;
		}

		internal static bool Has(Component c, string name) { return Find(c.GetType(), name, null) != null; }

		internal static bool Call(Component c, string name) { return Invoke(c, Find(c.GetType(), name, null), null); }

		internal static bool Call(Component c, string name, object arg, Type argType)
		{
			MethodInfo m = Find(c.GetType(), name, argType);
			return m != null ? Invoke(c, m, new object[] { arg }) : Call(c, name);
		}

		// Unity logs an exception thrown by a message and carries on.
		static bool Invoke(Component c, MethodInfo m, object[] args)
		{
			if (m == null) return false;
			try { m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null); }
			catch (Exception e) { Debug.LogException(e); }
			return true;
		}

		// SendMessage semantics: every MonoBehaviour of the object, enabled or not, if the object is active.
		internal static void Send(GameObject go, string name)
		{
			if (go.destroyed || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) Call(c, name);
		}
	}
}
