// Stand-in for Unity Analytics (UnityEngine.Analytics): custom events are recorded in memory and logged, not sent.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok, TooManyItems }

	public static class Analytics
	{
		private const int maxParameters = 10;

		// Host-facing: every accepted event, in order (the data is a copy).
		public static readonly List<(string name, IDictionary<string, object> data)> Events = new List<(string name, IDictionary<string, object> data)>();

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			if (eventData != null && eventData.Count > maxParameters) return AnalyticsResult.TooManyItems;
			Dictionary<string, object> data = eventData != null ? new Dictionary<string, object>(eventData) : new Dictionary<string, object>();
			Events.Add((customEventName, data));
			Debug.Log("Analytics: " + customEventName + " {" + string.Join(", ", data.Select(p => p.Key + "=" + System.Convert.ToString(p.Value, CultureInfo.InvariantCulture))) + "}");
			return AnalyticsResult.Ok;
		}
	}
}
