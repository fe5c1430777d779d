/*
 * Connects the game to Google Play Games through Unity's Social API: OnEnable configures and
 * activates the Play Games platform, and Social calls then go to it. StartAuthenticate_Google
 * signs the user in and, on success, starts an asynchronous chain. The chain loads the top 100
 * social scores of a leaderboard, then loads the profiles for those user IDs, and finally stores
 * name and score pairs for GetFriendsScores. Score posting and achievement progress are sent
 * through Social, with results only logged or ignored, and leaderboard and achievement
 * availability both mean only that the user is authenticated.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

using System;
using System.Collections.Generic;
 
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class CLgameCenterManager : MonoBehaviour
{
    /// <summary>
    /// A display pair of a player's name and a leaderboard score narrowed to int.
    /// </summary>
    public class FriendsScore
    {
        public string name;
        public int score;

        public FriendsScore(string _name, int _score)
        {
            name = _name;
            score = _score;
        }
    }

    [HeaderAttribute("Leaderboards")]
    public string leaderboardPrefix;
    public string bestDistanceLeaderboardID;

    [HeaderAttribute("Achievements")]
    public string achievementPrefix;

    bool haveLeaderboardMetadata;
    bool haveAchievementMetadata;
    bool haveFriends;
    List<FriendsScore> friendsScores;

    /// <summary>
    /// Runs the platform setup each time the component is enabled.
    /// </summary>
    void OnEnable()
    {
        Debug.Log("CLgameCenterManager::OnEnable");

        onEnable_Google();
    }

    void OnDisable()
    {
        Debug.Log("CLgameCenterManager::OnDisable");

        onDisable_Google();
    }

    #region Google

    void onEnable_Google()
    {
        Debug.Log("CLgameCenterManager::onEnable_Google");

        // Builds the client configuration with the builder's defaults, adding no options.
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .Build();
        
        PlayGamesPlatform.InitializeInstance(config);

        PlayGamesPlatform.DebugLogEnabled = false;

        // Activate the Google Play Games platform
        PlayGamesPlatform.Activate();

        Debug.Log("CLgameCenterManager::onEnable_Google done");
    }

    public bool IsAuthenticated_Google()
    {
        return PlayGamesPlatform.Instance.IsAuthenticated();
    }

    public void StartAuthenticate_Google()
    {
        // Authentication completes asynchronously; a failure is only logged, and friends scores
        // are requested only after success.
        Social.localUser.Authenticate((bool success) =>
        {
            Debug.Log(String.Format("Social.localUser.Authenticate callback (success={0})", success));

            if (success)
            {
                LoadFriendsScores();
            }
        });

    }

    /// <summary>
    /// Signing out leaves any stored friends scores and haveFriendsScores as they were.
    /// </summary>
    public void SignOut_Google()
    {
        PlayGamesPlatform.Instance.SignOut();
    }

    void onDisable_Google()
    {
        Debug.Log("CLgameCenterManager:: removing event handlers");
    }

    #endregion

    #region leaderboards

    public bool AreLeaderboardsAvailable()
    {
        return IsAuthenticated_Google();
    }

    void loadLeaderboards()
    {
        Debug.LogWarning("Not implemented on this platform");
    }    

    /// <summary>
    /// Reports to a fixed leaderboard ID string; the callback only logs the result, and failures
    /// are not retried.
    /// </summary>
    public void PostScore(int score)
    {
        //unncessary to check auth state in unity package:
        Social.ReportScore(score, "YOUR_LEADERBOARD_ID_BEST_DISTANCE",
                   (bool success) =>
                   {
                       Debug.Log("Post Score to GPGS: success=" + success);
                   });
    }

    public void ShowLeaderboard()
    {
        Social.ShowLeaderboardUI();
    }
    
    #endregion

    #region achievements

    public bool AreAchievementsAvailable()
    {
        return IsAuthenticated_Google();
    }

    void loadAchievements()
    {
        Debug.LogWarning("Not implemented on this platform");
    }

    public void ShowAchievements()
    {
        Social.ShowAchievementsUI();
    }

    /// <summary>
    /// Maps each achievement to a Play Games ID through the switch, then reports progress as a
    /// percentage of the achievement's target, which comes from the AchievementTypes component on
    /// this object.
    /// </summary>
    public void ReportAchievementProgress(AchievementTypes.e_achievement achievement, int currentValue)
    {
        // The definition is fetched before the switch, so it is looked up even for achievements
        // that have no ID.
        AchievementTypes.AchievementDef def = GetComponent<AchievementTypes>().GetAchievementDef(achievement);
        string googleID = null;

        switch (achievement)
        {
            case AchievementTypes.e_achievement.TotalDistanceForward1000:               googleID = "YOUR_ACHIEVEMENT_ID_01"; break;
            case AchievementTypes.e_achievement.TotalDistanceForward10000:              googleID = "YOUR_ACHIEVEMENT_ID_02"; break;
            case AchievementTypes.e_achievement.TotalDistanceForward100000:             googleID = "YOUR_ACHIEVEMENT_ID_03"; break;
            case AchievementTypes.e_achievement.TotalDistanceReverse1000:               googleID = "YOUR_ACHIEVEMENT_ID_04"; break;
            case AchievementTypes.e_achievement.NewBackgroundsUnlocked1:                googleID = "YOUR_ACHIEVEMENT_ID_05"; break;
            case AchievementTypes.e_achievement.NewBackgroundsUnlocked5:                googleID = "YOUR_ACHIEVEMENT_ID_06"; break;
            case AchievementTypes.e_achievement.TrainsOwned2:                           googleID = "YOUR_ACHIEVEMENT_ID_07"; break;
            case AchievementTypes.e_achievement.TrainsOwned5:                           googleID = "YOUR_ACHIEVEMENT_ID_08"; break;
            case AchievementTypes.e_achievement.TrainsOwned10:                          googleID = "YOUR_ACHIEVEMENT_ID_09"; break;
            case AchievementTypes.e_achievement.FullyUpgradedTrains1:                   googleID = "YOUR_ACHIEVEMENT_ID_10"; break;
            case AchievementTypes.e_achievement.FullyUpgradedTrains5:                   googleID = "YOUR_ACHIEVEMENT_ID_11"; break;
            case AchievementTypes.e_achievement.FullyUpgradedTrains10:                  googleID = "YOUR_ACHIEVEMENT_ID_12"; break;
            case AchievementTypes.e_achievement.TotalPassengersDroppedOff50:            googleID = "YOUR_ACHIEVEMENT_ID_13"; break;
            case AchievementTypes.e_achievement.TotalPassengersDroppedOff500:           googleID = "YOUR_ACHIEVEMENT_ID_14"; break;
            case AchievementTypes.e_achievement.TotalPassengersDroppedOff5000:          googleID = "YOUR_ACHIEVEMENT_ID_15"; break;
            case AchievementTypes.e_achievement.TotalPassengersDisappointed1000:        googleID = "YOUR_ACHIEVEMENT_ID_16"; break;
            case AchievementTypes.e_achievement.TotalDifferentPassengersDroppedOff25:   googleID = "YOUR_ACHIEVEMENT_ID_17"; break;
            case AchievementTypes.e_achievement.TotalDifferentPassengersDroppedOff50:   googleID = "YOUR_ACHIEVEMENT_ID_18"; break;
            case AchievementTypes.e_achievement.GiftsOpened25:                          googleID = "YOUR_ACHIEVEMENT_ID_19"; break;
            case AchievementTypes.e_achievement.GiftsOpened250:                         googleID = "YOUR_ACHIEVEMENT_ID_20"; break;
            case AchievementTypes.e_achievement.PrizesWon50:                            googleID = "YOUR_ACHIEVEMENT_ID_21"; break;
            case AchievementTypes.e_achievement.PrizesWon500:                           googleID = "YOUR_ACHIEVEMENT_ID_22"; break;
        }

        if (googleID != null)
        {
            // The float cast avoids integer division: 250 of 1000 gives 25.0, and values past the
            // target clamp to 100.
            float progress = 100.0f * Mathf.Clamp((float)currentValue / def.targetValue, 0.0f, 1.0f);

            //unncessary to check auth state in unity package:
            Social.ReportProgress(googleID, progress, (bool success) =>
            {
            });
        }
        else
        {
            // Achievements missing from the switch are logged as errors, and nothing is reported
            // for them.
            Debug.LogError("No GPGS Achievement ID for achievement " + achievement);
        }
    }
    #endregion

    #region friends

    void loadFriends()
    {
        Debug.Log("CLgameCenterManager::loadFriends");

        Debug.LogWarning("Not implemented on this platform");
    }    

    /// <summary>
    /// Set to true only after a load yields at least one matched score; no shown code sets it back
    /// to false.
    /// </summary>
    public bool haveFriendsScores { get; private set; }

    public void LoadFriendsScores()
    {
        Debug.Log("CLgameCenterManager::LoadFriendsScores");

        loadFriendsScores_Google();
    }

    /// <summary>
    /// Returns null until the first successful load, and afterwards the stored list itself rather
    /// than a copy.
    /// </summary>
    public List<FriendsScore> GetFriendsScores()
    {
        return haveFriendsScores ? friendsScores : null;
    }

    void loadFriendsScores_Google()
    {
        // Requests up to 100 top all-time scores from the social collection. On invalid data only
        // a log line is written, and earlier results are kept.
        PlayGamesPlatform.Instance.LoadScores("YOUR_LEADERBOARD_ID_BEST_DISTANCE", 
            LeaderboardStart.TopScores, 100, 
            LeaderboardCollection.Social, LeaderboardTimeSpan.AllTime, 
            (LeaderboardScoreData data) => 
            {
                if (data.Valid)
                {
                    Debug.Log("Loaded " + data.Scores.Length + " of approx " + data.ApproximateCount + " scores");

                    loadFriendsNamesForScores_Google(data.Scores);                    
                }
                else
                {
                    Debug.Log("Failed to load friends scores");
                }
            } );
    }

    /// <summary>
    /// Second step of the chain: collects user IDs in score order, asks Social for their profiles,
    /// then matches each score to a profile.
    /// </summary>
    void loadFriendsNamesForScores_Google(IScore[] scores)
    {
        //Get the list of user IDs for the scores we are going to display
        List<string> userIDs = new List<string>();
        foreach(IScore score in scores)
        {
            userIDs.Add(score.userID);
        }

        Social.LoadUsers(userIDs.ToArray(), (IUserProfile[] users) => 
        {
            Debug.Log("Friends names and scores loaded");

            // This local list shadows the field and replaces it only when at least one score
            // matched a profile, so an empty result keeps the previous list.
            List<FriendsScore> friendsScores = null;

            friendsScores = new List<FriendsScore>();
            foreach (IScore score in scores)
            {
                IUserProfile userProfile = findUser_Google(users, score.userID);

                if (userProfile != null)
                {
                    Debug.Log("Got Score " + score.value + " for " + userProfile.userName);
                    // IScore.value is a long, and this cast narrows it to int.
                    FriendsScore friendsScore = new FriendsScore(userProfile.userName, (int)score.value);
                    friendsScores.Add(friendsScore);
                }
                else
                {
                    // Scores whose user has no returned profile are logged and left out.
                    Debug.Log("AN UNKNOWN USER HAS SCORE " + score.value);
                }
            }

            //Success
            if (friendsScores.Count > 0)
            {
                this.friendsScores = friendsScores;
                haveFriendsScores = true;
            }

        });
    }

    /// <summary>
    /// Linear search by ID that returns null when no profile matches; across all scores this costs
    /// scores times users comparisons.
    /// </summary>
    IUserProfile findUser_Google(IUserProfile[] users, string userID)
    {
        foreach(IUserProfile user in users)
        {
            if (user.id == userID)
            {
                return user;
            }
        }

        return null;
    }

    #endregion
}
