// Stand-in for Google Play Games 0.9.x (GooglePlayGames, GooglePlayGames.BasicApi): the platform works on top of the local UnityEngine.Social service.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
	public enum LeaderboardStart { TopScores, PlayerCentered }
	public enum LeaderboardCollection { Public, Social }
	public enum LeaderboardTimeSpan { Daily, Weekly, AllTime }

	public struct PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
		}
	}

	public class LeaderboardScoreData
	{
		public string Id { get; internal set; }
		public bool Valid { get; internal set; }
		public IScore[] Scores { get; internal set; }
		public ulong ApproximateCount { get; internal set; }
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		private static PlayGamesPlatform instance;

		public static bool DebugLogEnabled { get; set; }

		private PlayGamesPlatform() { }

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			// The configuration's options (saved games, requests...) do not matter to the stand-in.
			instance = new PlayGamesPlatform();
		}

		public static PlayGamesPlatform Instance
		{
			get { return instance ?? (instance = new PlayGamesPlatform()); }
		}

		// Makes this the active social platform; UnityEngine.Social already is this local service.
		public static PlayGamesPlatform Activate() { return Instance; }

		public bool IsAuthenticated() { return Social.localUser.authenticated; }

		public void SignOut() { Social.SignOut(); }

		// Every collection holds the player and the friends; time spans are not kept apart.
		public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
		{
			LeaderboardScoreData data = new LeaderboardScoreData { Id = leaderboardId, Valid = IsAuthenticated(), Scores = new IScore[0] };
			if (data.Valid)
			{
				List<IScore> entries = Social.LeaderboardEntries(leaderboardId);
				int first = 0;
				if (start == LeaderboardStart.PlayerCentered)
				{
					int player = entries.FindIndex(s => s.userID == Social.localUser.id);
					first = Math.Max(0, Math.Min(player - rowCount / 2, entries.Count - rowCount));
				}
				data.Scores = entries.Skip(first).Take(rowCount).ToArray();
				data.ApproximateCount = (ulong)entries.Count;
			}
			callback(data);
		}
	}
}
