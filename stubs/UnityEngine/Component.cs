// Stand-in for the Unity engine (UnityEngine): Component, Behaviour, MonoBehaviour and message dispatch by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Component : Object
	{
		internal GameObject m_gameObject;
		internal bool m_enabled = true;
		internal bool awoken;     // Awake has run
		internal bool onEnabled;  // OnEnable has run without a matching OnDisable
		internal bool started;    // Start has run

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
		public bool CompareTag(string t) { return m_gameObject.CompareTag(t); }

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return m_gameObject.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_gameObject.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName) { m_gameObject.SendMessageUpwards(methodName); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_gameObject.SendMessageUpwards(methodName, value, options); }
		public void BroadcastMessage(string methodName) { m_gameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_gameObject.BroadcastMessage(methodName, value, options); }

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
		public bool isActiveAndEnabled { get { return m_enabled && (object)m_gameObject != null && m_gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public static void print(object message) { Debug.Log(message); }

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.invokes.Add(new Engine.Timed { obj = this, method = methodName, due = Time.s_time + time, repeat = repeatRate });
		}

		public void CancelInvoke() { Engine.invokes.RemoveAll(i => ReferenceEquals(i.obj, this)); }
		public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => ReferenceEquals(i.obj, this) && i.method == methodName); }
		public bool IsInvoking(string methodName) { return Engine.invokes.Exists(i => ReferenceEquals(i.obj, this) && i.method == methodName); }
	}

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

		// Unity logs an exception thrown by a message and carries on; Engine.ThrowExceptions lets it escape instead.
		static bool Invoke(Component c, MethodInfo m, object[] args)
		{
			if (m == null) return false;
			try { m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null); }
			catch (Exception e) when (!Engine.ThrowExceptions) { Debug.LogException(e); }
			return true;
		}

		// SendMessage semantics: every MonoBehaviour of the object, enabled or not, if the object is active.
		internal static void Send(GameObject go, string name, object value)
		{
			if ((object)go == null || go.destroyed || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				if (value == null) Call(c, name);
				else Call(c, name, value, value.GetType());
			}
		}
	}
}
