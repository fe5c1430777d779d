// Stand-in for Google Play Games 0.9.x (GooglePlayGames, GooglePlayGames.BasicApi): the platform works on top of the
// local UnityEngine.Social service.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
	public enum LeaderboardStart { TopScores }
	public enum LeaderboardCollection { Social }
	public enum LeaderboardTimeSpan { AllTime }

	public struct PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
		}
	}

	public class LeaderboardScoreData
	{
		public bool Valid { get; internal set; }
		public IScore[] Scores { get; internal set; }
		public ulong ApproximateCount { get; internal set; }
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		private static readonly PlayGamesPlatform instance = new PlayGamesPlatform();

		public static bool DebugLogEnabled { get; set; }

		private PlayGamesPlatform() { }

		// The configuration's options (saved games, requests...) do not matter to the stand-in.
		public static void InitializeInstance(PlayGamesClientConfiguration configuration) { }

		public static PlayGamesPlatform Instance { get { return instance; } }

		// Makes this the active social platform; UnityEngine.Social already is this local service.
		public static PlayGamesPlatform Activate() { return instance; }

		public bool IsAuthenticated() { return Social.localUser.authenticated; }

		public void SignOut() { Social.SignOut(); }

		// Top scores of the board (the player and the friends, as the service holds them); signed out, the load fails.
		public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
		{
			LeaderboardScoreData data = new LeaderboardScoreData { Valid = IsAuthenticated(), Scores = new IScore[0] };
			if (data.Valid)
			{
				IScore[] entries = Social.LeaderboardEntries(leaderboardId).ToArray();
				data.Scores = entries.Take(rowCount).ToArray();
				data.ApproximateCount = (ulong)entries.Length;
			}
			callback(data);
		}
	}
}
