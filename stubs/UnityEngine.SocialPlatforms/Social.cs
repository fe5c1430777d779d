// Stand-in for Unity's Social facade (UnityEngine.Social): a local service holding the player's sign-in, best scores,
// achievement progress and the friends (with their scores) that the host or a test gives it.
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

		// Only a signed-in player's reports are taken; a board keeps the best score, an achievement the most progress.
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
				Debug.Log("Social: achievement " + achievementID + " " + achievements[achievementID].ToString("0.##", CultureInfo.InvariantCulture));
			}
			if (callback != null) callback(ok);
		}

		public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
		{
			IEnumerable<UserProfile> known = friends.Select(f => f.user).Append(player);
			callback(userIDs.Select(id => known.FirstOrDefault(u => u.id == id)).Where(u => u != null).ToArray());
		}

		public static void ShowLeaderboardUI()
		{
			foreach (string board in bestScores.Keys)
				Debug.Log("Social: leaderboard " + board + ": " + string.Join(", ", LeaderboardEntries(board).Select((s, i) =>
					(i + 1) + ". " + (s.userID == player.id ? player.userName : friends.First(f => f.user.id == s.userID).user.userName) + " " + s.value)));
		}

		public static void ShowAchievementsUI()
		{
			foreach (KeyValuePair<string, double> entry in achievements)
				Debug.Log("Social: achievement " + entry.Key + " " + entry.Value.ToString("0.##", CultureInfo.InvariantCulture) + "%");
		}

		// Host-facing: a friend with this score on every leaderboard (the same id again updates it).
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

		// The board's entries, best first: the player's best score and the friends' scores.
		internal static List<IScore> LeaderboardEntries(string board)
		{
			IEnumerable<Score> entries = friends.Select(f => new Score { userID = f.user.id, value = f.value });
			long best;
			if (bestScores.TryGetValue(board, out best)) entries = entries.Append(new Score { userID = player.id, value = best });
			return entries.OrderByDescending(s => s.value).Cast<IScore>().ToList();
		}
	}
}
