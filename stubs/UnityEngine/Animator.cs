// Stand-in for the Unity engine (UnityEngine): Animator parameters and the host's animation-event table.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public enum AnimatorUpdateMode { Normal, UnscaledTime }

	// No clips are played. The host describes the animation events the game relies on with Animator.AddEvent:
	// when a parameter of an animator with that controller changes to the given value, the method is sent
	// (SendMessageUpwards, no receiver required) after the delay.
	public class Animator : Behaviour
	{
		class EventEntry { public string controller, parameter, value, method; public float delay; public bool unscaled; }
		class Pending { public Animator animator; public string method; public double due; public bool unscaled; }

		static readonly List<EventEntry> table = new List<EventEntry>();
		static readonly List<Pending> pending = new List<Pending>();

		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		public string controller { get; set; } = "";
		public AnimatorUpdateMode updateMode { get; set; }

		public static void AddEvent(string controller, string parameter, string value, string method, float delay, bool unscaled = false)
		{
			table.Add(new EventEntry { controller = controller, parameter = parameter ?? "", value = value ?? "", method = method, delay = delay, unscaled = unscaled });
		}

		internal static void ClearEvents()
		{
			table.Clear();
			pending.Clear();
		}

		public void SetBool(string name, bool value) { Set(name, value, false); }
		public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
		public void SetInteger(string name, int value) { Set(name, value, 0); }
		public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }

		// Host: whether the game has set this parameter (an unset one still has the controller's default).
		public bool IsParameterSet(string name) { return parameters.ContainsKey(name); }

		void Set(string name, object value, object initial)
		{
			object old = parameters.TryGetValue(name, out object v) ? v : initial;
			parameters[name] = value;
			if (old.Equals(value)) return;
			string text = Convert.ToString(value, CultureInfo.InvariantCulture);
			foreach (EventEntry e in table)
				if (e.controller == controller && e.parameter == name && string.Equals(e.value, text, StringComparison.OrdinalIgnoreCase))
					Schedule(e);
		}

		void Schedule(EventEntry e)
		{
			bool unscaled = e.unscaled || updateMode == AnimatorUpdateMode.UnscaledTime;
			pending.Add(new Pending { animator = this, method = e.method, unscaled = unscaled, due = (unscaled ? Time.s_unscaledTime : Time.s_time) + e.delay });
		}

		// Parameter "" entries fire once when the animator first becomes active.
		internal override void OnEngineAwake()
		{
			foreach (EventEntry e in table)
				if (e.controller == controller && e.parameter == "") Schedule(e);
		}

		// Called by Engine.Step after LateUpdate. Events of destroyed or inactive animators are dropped.
		internal static void RunEvents()
		{
			double scaledNow = Time.s_time + Time.s_deltaTime + 1e-6, unscaledNow = Time.s_unscaledTime + Time.s_unscaledDeltaTime + 1e-6;
			foreach (Pending p in pending.ToArray())
			{
				if (p.due > (p.unscaled ? unscaledNow : scaledNow)) continue;
				pending.Remove(p);
				Animator a = p.animator;
				if (a.destroyed || !a.m_enabled || !a.m_gameObject.IsLive) continue;
				a.m_gameObject.SendMessageUpwards(p.method);
			}
		}
	}
}
