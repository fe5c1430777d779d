using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The laid track: an ordered list of sections (placed track prefabs and fixed track from ground
/// tiles), and the buffer the player steers at its end. Distances are measured along the track
/// from the start position and stay valid when old sections are removed.
/// </summary>
public class TrackList : MonoBehaviour
{
	public GameObject prefab_buffer;

	class Section
	{
		public GameObject placedObject;	// null for fixed track, which belongs to its ground tile
		public Vector3[] points;
		public float startDistance;
		public float length;
	}

	private List<Section> sections = new List<Section>();
	private int numRemovedSections;
	private Vector3 startPos;
	private Vector3 endPos;
	private float endHeading;
	private float endDistance;
	private float bufferDistance;
	private GameObject buffer;

	void Awake()
	{
		buffer = Instantiate (prefab_buffer, Vector3.zero, Quaternion.identity) as GameObject;
	}

	public void Reset()
	{
		foreach (Section section in sections)
		{
			if (section.placedObject != null)
			{
				Destroy (section.placedObject);
			}
		}
		sections.Clear ();
		numRemovedSections = 0;
		SetStartPos (Vector3.zero);
		bufferDistance = 0;
	}

	/// <summary>
	/// The start of the first section, heading up.
	/// </summary>
	public void SetStartPos(Vector3 pos)
	{
		startPos = pos;
		endPos = pos;
		endHeading = 0;
		endDistance = 0;
	}

	public float GetStartZ()
	{
		return startPos.z;
	}

	/// <summary>
	/// Places a piece at the end of the track, turned to the end heading.
	/// </summary>
	public void AddTrackPrefab(GameObject prefab)
	{
		GameObject piece = Instantiate (prefab, endPos, Quaternion.Euler (new Vector3 (0, endHeading, 0))) as GameObject;
		piece.transform.parent = GetComponent<Game> ().trackParent;
		addSection (piece.GetComponent<TrackLocators> (), piece);
	}

	/// <summary>
	/// Refused when a piece already starts where the new one would, so no tile edge is used twice.
	/// </summary>
	public bool TryToAddTrack(GameObject prefab)
	{
		if (DoesAnyTrackStartAtPosition (endPos))
		{
			return false;
		}
		AddTrackPrefab (prefab);
		return true;
	}

	/// <summary>
	/// Appends track that is already part of a ground tile; it is never destroyed here.
	/// </summary>
	public void AddFixedTrack(TrackLocators trackLocators)
	{
		addSection (trackLocators, null);
	}

	void addSection(TrackLocators trackLocators, GameObject placedObject)
	{
		Section section = new Section ();
		section.placedObject = placedObject;
		section.points = trackLocators.GetPoints ();
		section.startDistance = endDistance;
		section.length = TrackLocators.GetLength (section.points);
		sections.Add (section);
		endPos = trackLocators.GetEndPos ();
		endHeading = trackLocators.GetEndHeading ();
		endDistance += section.length;
	}

	public bool DoesAnyTrackStartAtPosition(Vector3 pos)
	{
		foreach (Section section in sections)
		{
			if (Mathf.Abs (section.points[0].x - pos.x) < 0.1f && Mathf.Abs (section.points[0].z - pos.z) < 0.1f)
			{
				return true;
			}
		}
		return false;
	}

	public int GetNumTrackSegments()
	{
		return numRemovedSections + sections.Count;
	}

	/// <summary>
	/// Centre of the tile the next piece will fill (one unit on from the end), already checked by the
	/// move that led into it, and the end direction (0 up, 1 right, 2 down, 3 left).
	/// </summary>
	public void GetTrackCoordsAndDirection(out float x, out float z, out int dir)
	{
		dir = GetTrackEndDirection ();
		x = endPos.x + Mathf.Sin (endHeading * Mathf.Deg2Rad);
		z = endPos.z + Mathf.Cos (endHeading * Mathf.Deg2Rad);
	}

	public int GetTrackEndDirection()
	{
		return Mathf.RoundToInt (endHeading / 90f) & 3;
	}

	public void GetTrackEndPositionAndRotation(out Vector3 pos, out float rot)
	{
		pos = endPos;
		rot = endHeading;
	}

	public float GetTrackEndZ()
	{
		return endPos.z;
	}

	public void MoveBufferToEndOfTrack()
	{
		bufferDistance = endDistance;
		SetTrackEndPos ();
	}

	public void ResetBufferDistance(float d)
	{
		bufferDistance = d;
	}

	/// <summary>
	/// Moves the buffer on by delta but no further than maxPastEnd beyond the end; returns the
	/// distance actually moved.
	/// </summary>
	public float MoveBufferForward(float delta, float maxPastEnd)
	{
		float newDistance = Mathf.Min (bufferDistance + delta, endDistance + maxPastEnd);
		float moved = Mathf.Max (newDistance - bufferDistance, 0);
		bufferDistance += moved;
		return moved;
	}

	public bool HasBufferPassedEnd()
	{
		return bufferDistance > endDistance;
	}

	public float GetBufferDistancePastEnd()
	{
		return Mathf.Max (bufferDistance - endDistance, 0);
	}

	/// <summary>
	/// Moves the buffer back and takes up the pieces it has backed out of.
	/// </summary>
	public void MoveBufferBackward(float amount)
	{
		bufferDistance -= amount;
		while (sections.Count > 1 && sections[sections.Count - 1].startDistance >= bufferDistance)
		{
			Section section = sections[sections.Count - 1];
			if (section.placedObject != null)
			{
				Destroy (section.placedObject);
			}
			sections.RemoveAt (sections.Count - 1);
			Section last = sections[sections.Count - 1];
			endPos = last.points[last.points.Length - 1];
			endHeading = TrackLocators.SnapHeading (TrackLocators.HeadingOf (last.points[last.points.Length - 2], endPos));
			endDistance = last.startDistance + last.length;
		}
	}

	public Vector3 GetBufferPos()
	{
		Vector3 pos;
		float heading;
		GetPosAndHeadingAtDistance (bufferDistance, out pos, out heading);
		return pos;
	}

	/// <summary>
	/// Puts the buffer object at the buffer distance, facing along the track.
	/// </summary>
	public void SetTrackEndPos()
	{
		Vector3 pos;
		float heading;
		GetPosAndHeadingAtDistance (bufferDistance, out pos, out heading);
		buffer.transform.position = pos;
		buffer.transform.eulerAngles = new Vector3 (0, heading, 0);
	}

	public void SetBufferAnimating(bool animating)
	{
		buffer.GetComponent<Animator> ().SetBool ("animating", animating);
	}

	/// <summary>
	/// Takes up the oldest sections while they lie wholly before z. Distances and section numbers
	/// of the rest do not change.
	/// </summary>
	public void RemoveTrackBeforeZ(float z)
	{
		while (sections.Count > 0)
		{
			Section section = sections[0];
			if (section.points[0].z >= z || section.points[section.points.Length - 1].z >= z)
			{
				break;
			}
			if (section.placedObject != null)
			{
				Destroy (section.placedObject);
			}
			sections.RemoveAt (0);
			numRemovedSections++;
		}
	}

	//
	// Used by Train
	//

	public float GetBufferDistance()
	{
		return bufferDistance;
	}

	/// <summary>
	/// Position and heading at a distance from the start; before the first section or past the end
	/// the track is extended straight.
	/// </summary>
	public void GetPosAndHeadingAtDistance(float d, out Vector3 pos, out float heading)
	{
		if (sections.Count == 0 || d > endDistance)
		{
			heading = endHeading;
			pos = endPos + new Vector3 (Mathf.Sin (heading * Mathf.Deg2Rad), 0, Mathf.Cos (heading * Mathf.Deg2Rad)) * (d - endDistance);
			return;
		}
		Section section = sections[getSectionIndexAtDistance (d)];
		TrackLocators.GetPosAndHeadingAlong (section.points, d - section.startDistance, out pos, out heading);
	}

	/// <summary>
	/// Number of the section under d, counting removed ones; past the end it is the number the next
	/// section will get.
	/// </summary>
	public int GetSegmentNumAtDistance(float d)
	{
		if (sections.Count == 0 || d > endDistance)
		{
			return numRemovedSections + sections.Count;
		}
		return numRemovedSections + getSectionIndexAtDistance (d);
	}

	int getSectionIndexAtDistance(float d)
	{
		for (int i = sections.Count - 1; i > 0; i--)
		{
			if (d >= sections[i].startDistance)
			{
				return i;
			}
		}
		return 0;
	}
}
