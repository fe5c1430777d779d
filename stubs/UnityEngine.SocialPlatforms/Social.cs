// Stand-in for Unity's Social facade (UnityEngine.Social): a local service holding the player's sign-in, best scores, achievement progress and host-given friends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		private static readonly LocalUser player = new LocalUser { id = "local_player", userName = "Player" };
		private static readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();
		private static readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
		private static readonly List<(UserProfile user, long value)> friends = new List<(UserProfile user, long value)>();

		public static ILocalUser localUser { get { return player; } }

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			bool ok = player.authenticated;
			if (ok)
			{
				long best;
				if (!bestScores.TryGetValue(board, out best) || score > best) bestScores[board] = score;
				Debug.Log("Social: score " + board + " " + score);
			}
			if (callback != null) callback(ok);
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			bool ok = player.authenticated;
			if (ok)
			{
				double old;
				if (!achievements.TryGetValue(achievementID, out old) || progress > old) achievements[achievementID] = progress;
				Debug.Log("Social: achievement " + achievementID + " " + achievements[achievementID].ToString(CultureInfo.InvariantCulture));
			}
			if (callback != null) callback(ok);
		}

		public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
		{
			List<IUserProfile> known = new List<IUserProfile>();
			foreach (string id in userIDs)
			{
				IUserProfile user = id == player.id ? player : (IUserProfile)friends.Select(f => f.user).FirstOrDefault(u => u.id == id);
				if (user != null) known.Add(user);
			}
			callback(known.ToArray());
		}

		public static void ShowLeaderboardUI()
		{
			Debug.Log("Social: leaderboards (" + bestScores.Count + ")");
			foreach (KeyValuePair<string, long> entry in bestScores) Debug.Log("Social: leaderboard " + entry.Key + " " + entry.Value);
		}

		public static void ShowAchievementsUI()
		{
			Debug.Log("Social: achievements (" + achievements.Count + ")");
			foreach (KeyValuePair<string, double> entry in achievements) Debug.Log("Social: achievement " + entry.Key + " " + entry.Value.ToString(CultureInfo.InvariantCulture));
		}

		// Host-facing: a friend with a score on every leaderboard (same id again = updated).
		public static void AddFriendScore(string id, string name, long value)
		{
			friends.RemoveAll(f => f.user.id == id);
			friends.Add((new UserProfile { id = id, userName = name }, value));
		}

		// Host-facing: signed out, no scores, achievements or friends, between in-process runs.
		public static void Reset()
		{
			player.authenticated = false;
			bestScores.Clear();
			achievements.Clear();
			friends.Clear();
		}

		internal static void SignOut()
		{
			player.authenticated = false;
			Debug.Log("Social: signed out");
		}

		// The board's entries, best first, ranked from 1: the player's best score and the friends' scores.
		internal static List<IScore> LeaderboardEntries(string board)
		{
			List<(string userID, long value)> entries = friends.Select(f => (f.user.id, f.value)).ToList();
			long best;
			if (bestScores.TryGetValue(board, out best)) entries.Add((player.id, best));
			return entries.OrderByDescending(e => e.value).Select((e, i) => (IScore)new Score { leaderboardID = board, userID = e.userID, value = e.value, rank = i + 1 }).ToList();
		}
	}
}
