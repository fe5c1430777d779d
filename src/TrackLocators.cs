using UnityEngine;

/// <summary>
/// The path of one track section: locators run in order from the entry point to the exit point,
/// curves are approximated by several points. Used on the track prefabs and on fixed track in
/// ground tiles.
/// </summary>
public class TrackLocators : MonoBehaviour
{
	public Transform[] locators;

	public Vector3 GetStartPos()
	{
		return locators[0].position;
	}

	/// <summary>
	/// Entry heading in degrees (0 = +z, 90 = +x), snapped to the 90 degree track lattice.
	/// </summary>
	public float GetStartHeading()
	{
		return SnapHeading (HeadingOf (locators[0].position, locators[1].position));
	}

	public Vector3 GetEndPos()
	{
		return locators[locators.Length - 1].position;
	}

	public float GetEndHeading()
	{
		return SnapHeading (HeadingOf (locators[locators.Length - 2].position, locators[locators.Length - 1].position));
	}

	/// <summary>
	/// World positions of the locators, in order.
	/// </summary>
	public Vector3[] GetPoints()
	{
		Vector3[] points = new Vector3[locators.Length];
		for (int i = 0; i < locators.Length; i++)
		{
			points[i] = locators[i].position;
		}
		return points;
	}

	public static float GetLength(Vector3[] points)
	{
		float length = 0;
		for (int i = 1; i < points.Length; i++)
		{
			length += (points[i] - points[i - 1]).magnitude;
		}
		return length;
	}

	/// <summary>
	/// Walks the polyline by d; before the start or past the end it extends the first or last chord.
	/// The heading is that of the chord under d.
	/// </summary>
	public static void GetPosAndHeadingAlong(Vector3[] points, float d, out Vector3 pos, out float heading)
	{
		int last = points.Length - 1;
		for (int i = 1; i <= last; i++)
		{
			Vector3 chord = points[i] - points[i - 1];
			float chordLength = chord.magnitude;
			if (d <= chordLength || i == last)
			{
				pos = points[i - 1] + chord * (d / chordLength);
				heading = HeadingOf (points[i - 1], points[i]);
				return;
			}
			d -= chordLength;
		}
		pos = points[0];
		heading = 0;
	}

	public static float HeadingOf(Vector3 from, Vector3 to)
	{
		float h = (float)(System.Math.Atan2 (to.x - from.x, to.z - from.z) * 180.0 / System.Math.PI);
		return (h + 360f) % 360f;
	}

	public static float SnapHeading(float heading)
	{
		return (Mathf.Round (heading / 90f) * 90f) % 360f;
	}
}
