using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Registry of world objects the track triggers. Each registered door opens once, when the track
/// end comes within triggerDistance of it.
/// </summary>
public class CLtriggerableList : MonoBehaviour
{
	public enum e_type
	{
		Doors
	}

	public float triggerDistance = 10.0f;

	private class Entry
	{
		public GameObject obj;
		public e_type type;
	}

	private List<Entry> entries = new List<Entry>();

	public void Add(GameObject obj, e_type type)
	{
		entries.Add(new Entry { obj = obj, type = type });
	}

	public void Remove(GameObject obj)
	{
		entries.RemoveAll(e => e.obj == obj);
	}

	void Update()
	{
		if (entries.Count == 0)
		{
			return;
		}

		float trackEndZ = Game.GetInstance().trackList.GetTrackEndZ();
		for (int i = entries.Count - 1; i >= 0; i--)
		{
			Entry entry = entries[i];
			if (trackEndZ >= entry.obj.transform.position.z - triggerDistance)
			{
				// Dropped from the list so each door opens only once
				entries.RemoveAt(i);
				if (entry.type == e_type.Doors)
				{
					entry.obj.GetComponent<CLdoors>().Open();
				}
			}
		}
	}
}
