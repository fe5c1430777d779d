/*
 * Holds an inspector-filled table of achievement definitions, each pairing an enum value with a
 * string ID and a target count, and looks one up by its enum value.
 */
using UnityEngine;

public class AchievementTypes : MonoBehaviour
{
	public enum e_achievement
	{
		TotalDistanceForward1000 = 0,
		TotalDistanceForward10000,
		TotalDistanceForward100000,
		TotalDistanceReverse1000,

		NewBackgroundsUnlocked1,
		NewBackgroundsUnlocked5,

		TrainsOwned2,
		TrainsOwned5,
		TrainsOwned10,

		FullyUpgradedTrains1,
		FullyUpgradedTrains5,
		FullyUpgradedTrains10,

		TotalPassengersDroppedOff50,
		TotalPassengersDroppedOff500,
		TotalPassengersDroppedOff5000,

		TotalPassengersDisappointed1000,

		TotalDifferentPassengersDroppedOff25,
		TotalDifferentPassengersDroppedOff50,

		GiftsOpened25,
		GiftsOpened250,

		PrizesWon50,
		PrizesWon500,
	}

	[System.Serializable]
	public class AchievementDef
	{
		public string achievementID;
		public e_achievement achievement;
		public int targetValue;
	};

	public AchievementDef[] achievements;

	/// <summary>
	/// Linear scan that returns the first entry whose enum matches, so with duplicates the earlier
	/// one wins; returns null when none matches.
	/// </summary>
	public AchievementDef GetAchievementDef( e_achievement achievement )
	{
		foreach( AchievementDef def in achievements )
		{
			if( def.achievement == achievement )
				return def;
		}

		return null;
	}
}
