// Stand-in for the Unity engine (UnityEngine): Engine, the host-facing player loop (frames, object registry, queues).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal static readonly List<GameObject> assets = new List<GameObject>();
		internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Timed> timedDestroys = new List<Timed>();

		internal class Timed
		{
			public Object obj;
			public double due;      // on the scaled clock
		}

		// Destroys every object silently and clears time, input, animator events, layers and other engine state.
		public static void Reset()
		{
			foreach (GameObject go in scene) MarkDestroyed(go);
			foreach (GameObject go in assets) MarkDestroyed(go);
			scene.Clear();
			assets.Clear();
			pendingStart.Clear();
			destroyQueue.Clear();
			timedDestroys.Clear();
			Time.Reset();
			Input.Reset();
			Animator.ClearEvents();
			LayerMask.Reset();
			Physics.Reset();
			Random.Reset();
			PlayerPrefs.Reset();
			Application.Reset();
			Screen.Reset();
			QualitySettings.Reset();
			AudioListener.Reset();
		}

		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components) c.destroyed = true;
		}

		// One frame of dt seconds (real time).
		public static void Step(float dt)
		{
			Time.s_unscaledDeltaTime = dt;
			Time.s_deltaTime = dt * Time.timeScale;
			Input.BeginFrame();
			RunStarts();
			Physics.RunTriggers();
			RunMessage("Update");
			Animator.RunEvents();
			double now = Time.s_time + Time.s_deltaTime + 1e-6;
			foreach (Timed t in timedDestroys.ToArray())
				if (t.due <= now) { timedDestroys.Remove(t); Object.Destroy(t.obj); }
			FlushDestroyQueue();
			Time.s_time += Time.s_deltaTime;
			Time.s_unscaledTime += dt;
			Input.EndFrame();
		}

		static void RunStarts()
		{
			for (int round = 0; round < 100 && pendingStart.Count > 0; round++)
			{
				MonoBehaviour[] list = pendingStart.ToArray();
				pendingStart.Clear();
				foreach (MonoBehaviour mb in list)
				{
					if (mb.started || mb.destroyed || !mb.onEnabled || !mb.m_gameObject.IsLive) continue;
					mb.started = true;
					Messages.Call(mb, "Start");
				}
			}
		}

		static void RunMessage(string message)
		{
			foreach (GameObject go in scene.ToArray())
			{
				if (go.destroyed || !go.IsLive) continue;
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour mb && mb.started && mb.onEnabled && !mb.destroyed && Messages.Has(mb, message) && go.IsLive)
						Messages.Call(mb, message);
			}
		}

		internal static void FlushDestroyQueue()
		{
			for (int round = 0; round < 100 && destroyQueue.Count > 0; round++)
			{
				Object[] list = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
			scene.RemoveAll(go => go.destroyed);
			assets.RemoveAll(go => go.destroyed);
		}

		// OnDisable, detach, mark destroyed (the whole subtree for a GameObject). No game script has LateUpdate or
		// OnDestroy, so the engine sends neither.
		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				go.dying = true;
				go.PropagateActive(false);
				go.transform.SetParentInternal(null);
				MarkSubtree(go);
			}
			else if (obj is Component c)
			{
				if (c is Transform) return;
				c.EngineDeactivate();
				c.m_gameObject.components.Remove(c);
				c.destroyed = true;
			}
			else obj.destroyed = true;
		}

		static void MarkSubtree(GameObject go)
		{
			MarkDestroyed(go);
			foreach (Transform ch in go.transform.children) MarkSubtree(ch.m_gameObject);
		}

		// A root object in asset space (a prefab): never in the scene, no messages, no physics, not found by Find;
		// with the given components (RectTransform makes a UI transform).
		public static GameObject CreatePrefab(string name, params Type[] components)
		{
			return new GameObject(name, components, true, true);
		}

		// A child in the same space as its parent, with the given components (RectTransform makes a UI transform).
		public static GameObject CreateChild(GameObject parent, string name, params Type[] components)
		{
			GameObject go = new GameObject(name, components, parent.isAsset, false);
			go.transform.SetParent(parent.transform, false);
			go.SetActive(true);
			return go;
		}

		public static void DefineLayer(int index, string name) { LayerMask.names[index] = name; }

		public static void SetInternetReachability(NetworkReachability r) { Application.s_reachability = r; }

		public static void SendApplicationFocus(bool focus) { Broadcast("OnApplicationFocus", focus); }

		static void Broadcast(string message, bool value)
		{
			foreach (GameObject go in scene.ToArray())
			{
				if (go.destroyed || !go.IsLive) continue;
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour && c.onEnabled && !c.destroyed) Messages.Call(c, message, value, typeof(bool));
			}
		}
	}
}
