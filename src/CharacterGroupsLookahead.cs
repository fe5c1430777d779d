using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The character groups the train's lookahead has seen ahead, each with the track section it was
/// seen at.
/// </summary>
public class CharacterGroupsLookahead : MonoBehaviour
{
	class Entry
	{
		public CharacterGroup characterGroup;
		public int trackSectionNum;
	}

	private List<Entry> entries = new List<Entry>();

	public void Reset()
	{
		entries.Clear ();
	}

	/// <summary>
	/// Adds the group, or moves it to this section if the lookahead sees it again.
	/// </summary>
	public void AddCharacterGroupAtTrackSection(CharacterGroup characterGroup, int trackSectionNum)
	{
		foreach (Entry entry in entries)
		{
			if (entry.characterGroup == characterGroup)
			{
				entry.trackSectionNum = trackSectionNum;
				return;
			}
		}
		Entry newEntry = new Entry ();
		newEntry.characterGroup = characterGroup;
		newEntry.trackSectionNum = trackSectionNum;
		entries.Add (newEntry);
	}

	public void RemoveCharacterGroup(CharacterGroup characterGroup)
	{
		entries.RemoveAll (entry => entry.characterGroup == characterGroup);
	}

	/// <summary>
	/// Drops groups behind this section, and groups already destroyed.
	/// </summary>
	public void RemoveAllCharacterGroupsBeforeTrackSection(int trackSectionNum)
	{
		entries.RemoveAll (entry => entry.characterGroup == null || entry.trackSectionNum < trackSectionNum);
	}

	/// <summary>
	/// The nearest section with a group, or a large number when there is none.
	/// </summary>
	public int GetFirstCharacterGroupTrackSectionNum()
	{
		int first = int.MaxValue / 2;
		foreach (Entry entry in entries)
		{
			first = Mathf.Min (first, entry.trackSectionNum);
		}
		return first;
	}
}
