using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// CLsaveData
/// </summary>
/// 
/// This must be added to the Game Manager prefab
/// 
public class CLsaveData : MonoBehaviour
{
	private const string KEY_Version = "ch";
	private const string KEY_CheckStart = "ci";
	private const string KEY_CheckEnd = "cj";
	
	private const string KEY_TotalGamesPlayed = "aa";
	private const string KEY_TotalTutorialCompletions = "ab";
	private const string KEY_CurrentTutorialFails = "co";
	private const string KEY_TutorialSkipped = "cq";
	private const string KEY_TotalDistanceTravelled = "ac";
	private const string KEY_TotalDistanceTravelledReverse = "ad";
	private const string KEY_TotalPassengersDroppedOff = "ae";
	private const string KEY_TotalPassengersDisappointed = "af";
	private const string KEY_BestScore = "ag";
	private const string KEY_TotalGamesWhenBestScoreSet = "ah";
	private const string KEY_Money = "ai";
	private const string KEY_TotalMoneyAddedFree = "aj";
	private const string KEY_TotalMoneyAddedFP = "ak";
	private const string KEY_TotalMoneyAddedSale = "al";
	private const string KEY_TotalMoneyRemoved = "am";
	private const string KEY_Spins = "an";
	private const string KEY_SpinsUsed = "ao";
	private const string KEY_PrizesWon = "ap";
	private const string KEY_Characters = "aq";
	private const string KEY_Trains = "ar";
	private const string KEY_CurrentTrain = "as";
	private const string KEY_Unlocks = "at";
	private const string KEY_CurrentUnlockID = "au";
	private const string KEY_CurrentUnlockProgress = "av";
	private const string KEY_LastGroundUnlockID = "aw";
	private const string KEY_TotalGamesWhenLastGroundUnlocked = "ax";
	private const string KEY_FreeGiftsCollected = "ay";
	private const string KEY_FreeGiftStartTime = "az";
	private const string KEY_ControlMethod = "cr";
	private const string KEY_BatterySaverEnabled = "ba";
	private const string KEY_SoundEnabled = "bb";
	private const string KEY_AdsEnabled = "bc";
	private const string KEY_NotificationsEnabled = "cp";
	private const string KEY_CoinDoublerOwned = "bd";
	private const string KEY_CoinTriplerOwned = "be";
	private const string KEY_DisableAdsOwned = "bf";
	private const string KEY_TemporaryCoinMultiplierActive = "bg";
	private const string KEY_TemporaryCoinMultiplierMultiple = "bh";
	private const string KEY_TemporaryCoinMultiplierEndTime = "bi";
	private const string KEY_RatingStatus = "bj";
	private const string KEY_NumGamesSinceRatingStatusSet = "bk";
	private const string KEY_RegisteredForNotifications = "bl";
	private const string KEY_LastAdShownTime = "bm";
	private const string KEY_NumAdSkipsSinceLastAdShown = "bn";
	private const string KEY_DidGPGSSignOut = "bo";
	private const string KEY_InstallTime = "bp";
	private const string KEY_TotalGameTime = "bq";
	private const string KEY_ScheduledSales = "br";
	private const string KEY_LastPurchaseTime_FP = "bs";
	private const string KEY_LastPurchaseTime_sale = "bt";
	private const string KEY_NumPurchases_FP = "bu";
	private const string KEY_NumPurchases_sale = "bv";
	private const string KEY_LastPurchaseWasSale = "bw";
	private const string KEY_LastPurchaseGameTime = "bx";
	private const string KEY_TotalGamesWhenLastSeenFlashSale = "by";
	private const string KEY_LastSeenFlashSaleStartTime = "bz";
	private const string KEY_LastSeenFlashSaleTime = "ca";
	private const string KEY_LastSeenFlashSaleGameTime = "cb";
	private const string KEY_NumFlashSalesSeen = "cc";
	private const string KEY_LastSeenSaleStartTime = "cd";
	private const string KEY_LastSeenSaleTime = "ce";
	private const string KEY_NumSalesSeen = "cf";
	private const string KEY_LastSeenTipTimes = "cg";
	private const string KEY_PerfSettingsFrameRate = "ck";
	private const string KEY_PerfSettingsHalfRes = "cl";
	private const string KEY_PerfSettingsQualityLevel = "cm";
	private const string KEY_PerfSettingsAntialiasing = "cn";
	
	private static int kMinGamesPlayedForFlashSale = 10;
	private static int kMinBestScoreForFlashSale = 80;
	private static int kMinGamesPlayedSinceLastSeenFlashSale = 10;
	/// <summary>
	/// All the sale thresholds are in seconds, or in whole days and hours where the names say so.
	/// Example: 4 * 24 * 3600 is 345600 seconds.
	/// </summary>
	private static int kMinRealTimeBeforeFirstFlashSale = 4 * 24 * 3600;
	private static int kMinGameTimeBeforeFirstFlashSale = 2 * 3600;
	private static int kMinRealTimeSinceLastSeenFlashSale = 7 * 24 * 3600;
	private static int kMinGameTimeSinceLastSeenFlashSale = 2 * 3600;
	private static int kMinRealTimeSinceLastFullPricePurchase_FlashSale = 1 * 24 * 3600;
	private static int kMinGameTimeSinceLastFullPricePurchase_FlashSale = 2 * 3600;
	private static int kMinRealTimeSinceLastSalePurchase_FlashSale = 4 * 24 * 3600;
	private static int kMinGameTimeSinceLastSalePurchase_FlashSale = 3 * 3600;
	private static int kFlashSaleLength1 = 5 * 60;
	private static int kFlashSaleLength2 = 15 * 60;
	private static int kFlashSaleLength3 = 30 * 60;
	private static int kFlashSaleLength4 = 60 * 60;
	private static int kMinGamesPlayedForSale = 10;
	private static int kMinBestScoreForSale = 80;
	private static int kMinRealTimeBeforeFirstSale = 1 * 24 * 3600;
	private static int kMinGameTimeBeforeFirstSale = 1 * 3600;
	private static int kMinRealTimeSinceLastSeenSale = 3 * 24 * 3600;
	private static int kMinRealTimeSinceLastFullPricePurchase = 1 * 24 * 3600;
	private static int kMinRealTimeSinceLastSalePurchase = 4 * 24 * 3600;
	private static int kSaleDayLength = 24 * 3600;
	private static int kSaleDayVariance = 1 * 3600;
	private static int kSaleDays1 = 3;
	private static int kSaleDays2 = 7;
	private static int kSaleDays3 = 15;
	private static int kSaleDays4 = 30;
	private static int kSaleDays5 = 60;
	private static int kSaleHourLength = 3600;
	private static int kSaleHours1 = 2;
	private static int kSaleHours2 = 4;
	private static int kSaleHours3 = 12;
	private static int kSaleHours4 = 24;

	/// <summary>
	/// isUnlocked
	/// </summary>
	/// <param name="rewardType"></param>
	/// <returns></returns>
	/// Returns true if the player has unlocked the unlock reward with the specified type.
	/// For example, isUnlocked(e_longTermRewardType.Unlock_Ice) returns true if Ice is unlocked.
	public bool isUnlocked(CLlongTermObjectives.e_longTermRewardType rewardType)
	{
        // Disabled reward types always read as locked, even if their ID was unlocked earlier.
        CLlongTermObjectives lTO = GameManager.GetInstance().longTermObjectives;
        if (lTO.IsRewardTypeEnabled(rewardType))
        {
            int unlockID = lTO.GetUnlockIDForRewardType(rewardType);
            if (longTermUnlocks.ContainsKey(unlockID))
            {
                return longTermUnlocks[unlockID];
            }
        }
        return false;
	}

	/// <summary>
	/// ShouldShowSkipTutorialButton
	/// </summary>
	/// Returns whether the SkipTutorial button should be visible on the start screen.
	public bool ShouldShowSkipTutorialButton()
	{
		// Only show it if the player hasn't completed the tutorial and has failed it at least 3 times.
		if (totalTutorialCompletions <= 0 && currentTutorialFails >= 3 && !tutorialSkipped)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// ShouldShowStartScreenButtons
	/// </summary>
	/// <returns></returns>
	/// Returns whether the play and settings buttons, and the spin text, should be displayed on the start screen. This
	/// returns false if the player hasn't played a game and doesn't own more than one train.
    public bool ShouldShowStartScreenButtons()
	{
        // The buttons appear after one finished game or once a second train is owned.
        if (totalGamesPlayed >= 1 || ownedTrains.Count > 1)
		{
            return true;
		}
		return false;
	}

	/// <summary>
	/// GetAchievementCurrentValue
	/// </summary>
	/// <param name="a"></param>
	/// <returns></returns>
    /// Returns the cumulative value of a given achievement i.e. 10 if the display text is "Play 10 Games"
    public int GetAchievementCurrentValue(AchievementTypes.e_achievement a)
    {
        switch (a)
        {
            case AchievementTypes.e_achievement.TotalDistanceForward1000:
            case AchievementTypes.e_achievement.TotalDistanceForward10000:
            case AchievementTypes.e_achievement.TotalDistanceForward100000:
                return totalDistanceTravelledForward;

            case AchievementTypes.e_achievement.TotalDistanceReverse1000:
                return totalDistanceTravelledReverse;

            case AchievementTypes.e_achievement.NewBackgroundsUnlocked1:
            case AchievementTypes.e_achievement.NewBackgroundsUnlocked5:
                // Add up all of the unlocked ground types - this is a nasty way of doing it
                return (isUnlocked(CLlongTermObjectives.e_longTermRewardType.Unlock_Desert) ? 1 : 0) +
                    (isUnlocked(CLlongTermObjectives.e_longTermRewardType.Unlock_Ice) ? 1 : 0) +
                    (isUnlocked(CLlongTermObjectives.e_longTermRewardType.Unlock_Mech) ? 1 : 0) +
                    (isUnlocked(CLlongTermObjectives.e_longTermRewardType.Unlock_Beach) ? 1 : 0) +
                    (isUnlocked(CLlongTermObjectives.e_longTermRewardType.Unlock_Medieval) ? 1 : 0) +
                    (isUnlocked(CLlongTermObjectives.e_longTermRewardType.Unlock_Military) ? 1 : 0) +
                    (isUnlocked(CLlongTermObjectives.e_longTermRewardType.Unlock_City) ? 1 : 0) +
                    (isUnlocked(CLlongTermObjectives.e_longTermRewardType.Unlock_Cave) ? 1 : 0) +
                    (isUnlocked(CLlongTermObjectives.e_longTermRewardType.Unlock_ToyTown) ? 1 : 0);
               
            case AchievementTypes.e_achievement.TrainsOwned2:
            case AchievementTypes.e_achievement.TrainsOwned5:
            case AchievementTypes.e_achievement.TrainsOwned10:
                return ownedTrains.Count;
            
            case AchievementTypes.e_achievement.FullyUpgradedTrains1:
            case AchievementTypes.e_achievement.FullyUpgradedTrains5:
            case AchievementTypes.e_achievement.FullyUpgradedTrains10:
                // Find out how many owned trains are max level
                int numFullyUpgradedTrains = 0;
                foreach (OwnedTrain train in ownedTrains)
                {
                    // A train counts as fully upgraded once it can take no more carriages.
                    if (!train.CanAddCarriage())
                    {
                        numFullyUpgradedTrains++;
                    }
                }
                return numFullyUpgradedTrains;

            case AchievementTypes.e_achievement.TotalPassengersDroppedOff50:
            case AchievementTypes.e_achievement.TotalPassengersDroppedOff500:
            case AchievementTypes.e_achievement.TotalPassengersDroppedOff5000:
                return totalPassengersDroppedOff;

            case AchievementTypes.e_achievement.TotalPassengersDisappointed1000:
                return totalPassengersDisappointed;

            case AchievementTypes.e_achievement.TotalDifferentPassengersDroppedOff25:
            case AchievementTypes.e_achievement.TotalDifferentPassengersDroppedOff50:
                CharacterTypes characterTypes = GameManager.GetInstance().characterTypes;
                int numDifferentPassengersDroppedOff = 0;
                // Passenger IDs are indexes into the characterTypes array, so only IDs below its
                // length are counted here.
                for (int i = 0; i < characterTypes.characterTypes.Length; i++)
                {
                    if (GetPassengerTimesDroppedOff(i) > 0)
                    {
                        numDifferentPassengersDroppedOff++;
                    }
                }
                return numDifferentPassengersDroppedOff;

            case AchievementTypes.e_achievement.GiftsOpened25:
            case AchievementTypes.e_achievement.GiftsOpened250:
                return numFreeGiftsCollected;

            case AchievementTypes.e_achievement.PrizesWon50:
            case AchievementTypes.e_achievement.PrizesWon500:
                return prizesWon;
                
            default:
                // Any achievement added to the enum must get a case here, or its progress reads as
                // 0.
                Debug.LogError("This shouldn't happen");
                return 0;
        }
    }

	/// <summary>
	/// checkAchievementProgress
	/// </summary>
	/// <param name="a"></param>
	/// <param name="oldVal"></param>
	/// <param name="newVal"></param>
    /// Reports newly achieved achievements to Game Center.
    /// 
    private void checkAchievementProgress(AchievementTypes.e_achievement a, int oldVal, int newVal)
    {
        AchievementTypes achievementTypes = GetComponent<AchievementTypes>();
        AchievementTypes.AchievementDef def = achievementTypes.GetAchievementDef(a);
        int targetVal = def.targetValue;

        // Only increases are reported, so a call whose count did not change sends nothing. The
        // target value is looked up but does not affect whether progress is reported.
        if (newVal > oldVal)
        {
            GetComponent<CLgameCenterManager>().ReportAchievementProgress(a, newVal);
        }
    }

	private static CLsaveData _instance;

	public static CLsaveData GetInstance()
	{
		if (_instance == null)
		{
            // The instance is found by the scene object's name on first use and cached. Renaming
            // that object breaks every caller.
            _instance = GameObject.Find("Game Manager").GetComponent<CLsaveData>();
		}

		return _instance;
	}

	//
	// Contents of the save file
	//

	public int totalGamesPlayed { get; private set; }
	
	/// <summary>
	/// How many times the player has fully completed the tutorial over their entire history.
	/// </summary>
	/// If the player has played this update before, this will be equivalent to
	/// whether of not they've successfully completed a tutorial game. But at least one known player
	/// has completed the tutorial twice even without reaching an unlock point.
	public int totalTutorialCompletions { get; private set; }
	
	/// <summary>
	/// The number of consecutive tutorial games the player has failed to complete since their last completion.
	/// </summary>
	/// This is used to determine whether to show the skip tutorial button. This value is reset to zero
	/// when a tutorial is completed. It is incremented when a game ends when the tutorial carriage is the
	/// last remaining.
	public int currentTutorialFails { get; private set; }
	
	/// <summary>
	/// Whether the player has skipped the tutorial.
	/// </summary>
	/// This will be set to false when a game is played. It is done this way so that no heavy new
	/// code is executed at the precise moment that the skip button is pressed.
	public bool tutorialSkipped { get; private set; }
	
	public int totalDistanceTravelledForward { get; private set; }
	public int totalDistanceTravelledReverse { get; private set; }
	public int totalPassengersDroppedOff { get; private set; }
	public int totalPassengersDisappointed { get; private set; }
	public int money { get; private set; }
	public int totalMoneyAddedFree { get; private set; }
	public int totalMoneyAddedFP { get; private set; }
	public int totalMoneyAddedSale { get; private set; }
	public int totalMoneyRemoved { get; private set; }
	public int spinsRemaining { get; private set; }
	public int spinsUsed { get; private set; }
	public int prizesWon { get; private set; }
	public int bestScore { get; private set; }
	public int totalGamesWhenBestScoreSet { get; private set; }
	
	private List<OwnedTrain> ownedTrains;
	
	// Each passenger ID is a different integer, and this is also the index into the characterTypes array.
	private Dictionary<int, int> pickedUpPassengers;
	private Dictionary<int, int> droppedOffPassengers;
	private List<int> seenInAlbumPassengers;
	
	// The key is the ID from the LongTermObjectives class, so 1-12, and the bool is true if the
	// player has reached that required total number of passengers. 
	private Dictionary<int, bool> longTermUnlocks;

	/// <summary>
	/// currentLongTermUnlockID
	/// </summary>
	/// This is between 1 and 12, representing the next objective (listed in order in LongTermObjectives). The unlock progress
	/// represents the number of passengers accumulated, and when it reaches the number required by the current objective
	/// (e.g. 125 for objective 1), the player has unlocked it, its reward granted, and the next objective is cycled in.
	public int currentLongTermUnlockID { get; private set; }
	public int currentLongTermUnlockProgress { get; private set; }

	/// <summary>
	/// lastGroundUnlockID
	/// </summary>
	/// These two are used for decision-making such as what background to show on the Start screen, and whether to
	/// forcefully show the next unlock. The LastGroundUnlockID lets us know the last time they
	/// unlocked a ground layer; they can have multiple unlocked at once. The TotalGamesWhenLastGroundUnlocked lets us
	/// know how many games it has been since they they last unlocked a ground layer.
	public int lastGroundUnlockID { get; private set; }
	private int totalGamesWhenLastGroundUnlocked;

	/// <summary>
	/// GetFirstNotUnlockedUnlockID
	/// </summary>
	/// <returns></returns>
	/// Returns the unlockID of the first unlock that has not been unlocked, or zero
	/// if all unlocks have been unlocked. This is used to determine which is the next unlock to display, and
	/// to determine whether the player has finished all unlocks.
	public int GetFirstNotUnlockedUnlockID()
	{
        CLlongTermObjectives lTO = GameManager.GetInstance().longTermObjectives;
        CLlongTermObjectives.LongTermObjective[] objectives = lTO.longTermObjectives;
        for (int i = 0; i < objectives.Length; i++)
        {
            if (objectives[i].enabled)
            {
                int unlockID = objectives[i].unlockID;
                // Objectives are checked in array order, so the next unlock is the earliest
                // enabled one not yet unlocked, whatever its ID.
                if (!longTermUnlocks.ContainsKey(unlockID) || !longTermUnlocks[unlockID])
                {
                    return unlockID;
                }
            }
        }
        return 0;
	}
	
    /// <summary>
    /// ProcessUnlocks
    /// </summary>
    /// <param name="passengersDroppedOff"></param>
    /// <param name="unlockedID"></param>
    /// <returns></returns>
    /// This processes the forward progress towards the long-term unlocks and should be called when
    /// a game ends successfully. If an unlock was obtained, the unlocked ID is returned
    /// so the UI can display it.
	public bool ProcessUnlocks(int passengersDroppedOff, out int unlockedID)
	{
        CLlongTermObjectives lTO = GameManager.GetInstance().longTermObjectives;
        CLlongTermObjectives.LongTermObjective currentObj = lTO.GetObjectiveFromUnlockID(currentLongTermUnlockID);
        if (currentObj != null)
        {
            // Progress never exceeds the requirement, so extra passengers from the unlocking game
            // are not carried over. Example: 120 of 125 plus 10 drop-offs gives 125, the unlock
            // fires, and progress restarts at 0.
            currentLongTermUnlockProgress = Mathf.Clamp(currentLongTermUnlockProgress + passengersDroppedOff, 0, currentObj.passengersRequired);

            if (currentLongTermUnlockProgress == currentObj.passengersRequired)
            {
                // The player has unlocked this unlock. Make a note of its unlock ID so the UI can access it later.
                // No need to make a note of the amount.

                // Store the current number of backgrounds unlocked, with some hardcoded math
                int oldBackgroundUnlocksCount = GetAchievementCurrentValue(AchievementTypes.e_achievement.NewBackgroundsUnlocked1);
                int oldBackgroundUnlocksCount2 = GetAchievementCurrentValue(AchievementTypes.e_achievement.NewBackgroundsUnlocked5);


                // The flag must be set before GetFirstNotUnlockedUnlockID runs below; otherwise
                // the same ID would be chosen again.
                longTermUnlocks[currentLongTermUnlockID] = true;
                switch (currentObj.rewardType)
                {
                    case CLlongTermObjectives.e_longTermRewardType.Unlock_Medieval:
                    case CLlongTermObjectives.e_longTermRewardType.Unlock_Beach:
                    case CLlongTermObjectives.e_longTermRewardType.Unlock_Military:
                    case CLlongTermObjectives.e_longTermRewardType.Unlock_City:
                    case CLlongTermObjectives.e_longTermRewardType.Unlock_Cave:
                    case CLlongTermObjectives.e_longTermRewardType.Unlock_ToyTown:
                    case CLlongTermObjectives.e_longTermRewardType.Unlock_Desert:
                    case CLlongTermObjectives.e_longTermRewardType.Unlock_Ice:
                    case CLlongTermObjectives.e_longTermRewardType.Unlock_Mech:
                        Debug.Log("Unlocked ground unlock ID " + currentLongTermUnlockID + " when " + totalGamesPlayed + " games played");
                        RecordGroundUnlocked(currentLongTermUnlockID);
                        break;
                }

                // Move on to the next unlock and return the newly unlocked unlockID.
                unlockedID = currentLongTermUnlockID;
                // This yields 0 when every enabled objective is unlocked. The lookup then finds no
                // objective and later calls go through the else branch.
                currentLongTermUnlockID = GetFirstNotUnlockedUnlockID();
                currentLongTermUnlockProgress = 0;

                // Get the current number of backgrounds unlocked, with some hardcoded math
                int newBackgroundUnlocksCount = GetAchievementCurrentValue(AchievementTypes.e_achievement.NewBackgroundsUnlocked1);
                int newBackgroundUnlocksCount2 = GetAchievementCurrentValue(AchievementTypes.e_achievement.NewBackgroundsUnlocked5);

                checkAchievementProgress(AchievementTypes.e_achievement.NewBackgroundsUnlocked1, oldBackgroundUnlocksCount, newBackgroundUnlocksCount);
                checkAchievementProgress(AchievementTypes.e_achievement.NewBackgroundsUnlocked5, oldBackgroundUnlocksCount2, newBackgroundUnlocksCount2);
                return true;
            }
        }
		else
		{
			// Get us to the next incomplete unlock. Needed since the first unlock will be skipped if the player has a
			// long history of passenger drops.
			currentLongTermUnlockID = GetFirstNotUnlockedUnlockID();
			currentLongTermUnlockProgress = 0;
		}
		unlockedID = 0;
        return false;
    }

    /// <summary>
	/// Unlock
    /// </summary>
    /// <param name="unlockID"></param>
    /// Forcefully unlocks an unlock and moves to the next unlock.
	public void Unlock(int unlockID)
	{
		Debug.Log("UNLOCKING " + unlockID);
		// This sets the flag even for IDs with no objective. The current objective only advances
		// when it is the one unlocked, and its progress is discarded.
		longTermUnlocks[unlockID] = true;
		if (unlockID == currentLongTermUnlockID)
		{
			currentLongTermUnlockID = GetFirstNotUnlockedUnlockID();
			currentLongTermUnlockProgress = 0;
		}
	}

	/// <summary>
	/// numFreeGiftsCollected
	/// </summary>
	/// The number of free gifts the player has opened, and the timestamp of the last one.
	public int numFreeGiftsCollected { get; private set; }
	private int freeGiftStartTime;

	/// <summary>
	/// getFreeGiftNumSeconds
	/// </summary>
	/// <param name="freeGiftNum"></param>
	/// <returns></returns>
	/// Returns the amount of real time in seconds that the player needs to wait after their previous free gift
	/// before being able to claim their next one.
	private int getFreeGiftNumSeconds(int freeGiftNum)
	{
		// The wait grows with each gift collected and stays at 6 hours from the eighth gift
		// onward. The first gift (count 0) is available at once.
		switch (freeGiftNum)
		{
		case 0: return 0;
		case 1: return 5 * 60;
		case 2: return 15 * 60;
		case 3: return 30 * 60;
		case 4: return 60 * 60;
		case 5: return 2 * 3600;
		case 6: return 3 * 3600;
		case 7: return 4 * 3600;
		default: return 6 * 3600;
		}
	}
	
	/// <summary>
	/// GetTimeToFreeGift
	/// </summary>
	/// <returns></returns>
	/// Returns the amount of real time in seconds until the player can open their next free gift. This can
	/// be zero, even if the time falls back after setting the current time - since the player has
	/// already waited the required amount of time, it doesn't matter if the date has fallen back to
	/// an arbitrary position in the past.
	public int GetTimeToFreeGift()
	{
		// A clock set backwards makes elapsed negative, which could give a wait longer than the
		// schedule; the clamp below bounds it.
		int elapsed = CLutil.GetCurrentTimestamp() - freeGiftStartTime;
		// In case of an error, cap the amount of time to just under a day as a maximum.
		return Mathf.Clamp(getFreeGiftNumSeconds(numFreeGiftsCollected) - elapsed, 0, 24 * 3600 - 60);
	}

	/// <summary>
	/// RecordCollectFreeGift
	/// </summary>
	/// Call this when the player opens a free gift. Starts the timer for the next one.
	public void RecordCollectFreeGift()
	{
		int oldVal = GetAchievementCurrentValue(AchievementTypes.e_achievement.GiftsOpened25);
		int oldVal2 = GetAchievementCurrentValue(AchievementTypes.e_achievement.GiftsOpened250);

		numFreeGiftsCollected++;
		// The next gift's wait is measured from the moment this one is collected.
		freeGiftStartTime = CLutil.GetCurrentTimestamp();

		int newVal = GetAchievementCurrentValue(AchievementTypes.e_achievement.GiftsOpened25);
		int newVal2 = GetAchievementCurrentValue(AchievementTypes.e_achievement.GiftsOpened250);

		checkAchievementProgress(AchievementTypes.e_achievement.GiftsOpened25, oldVal, newVal);
		checkAchievementProgress(AchievementTypes.e_achievement.GiftsOpened250, oldVal2, newVal2);
	}

	/// <summary>
	/// IncrementPrizesWon
	/// </summary>
	public void IncrementPrizesWon()
	{
		int oldVal = GetAchievementCurrentValue(AchievementTypes.e_achievement.PrizesWon50);
		int oldVal2 = GetAchievementCurrentValue(AchievementTypes.e_achievement.PrizesWon500);

		prizesWon++;

		int newVal = GetAchievementCurrentValue(AchievementTypes.e_achievement.PrizesWon50);
		int newVal2 = GetAchievementCurrentValue(AchievementTypes.e_achievement.PrizesWon500);

		checkAchievementProgress(AchievementTypes.e_achievement.PrizesWon50, oldVal, newVal);
		checkAchievementProgress(AchievementTypes.e_achievement.PrizesWon500, oldVal2, newVal2);
	}

	/// <summary>
	/// e_controlMethod
	/// </summary>
	public enum e_controlMethod
	{
		Swipe,
		TurnButtons,
		ArrowButtons
	};
	
	public e_controlMethod controlMethod { get; private set; }
	public bool batterySaverEnabled { get; private set; }
	public bool soundEnabled { get; private set; }
	public bool adsEnabled { get; private set; }
	public bool notificationsEnabled { get; private set; }
	public bool coinDoublerOwned { get; private set; }
	public bool coinTriplerOwned { get; private set; }
	public bool disableAdsOwned { get; private set; }
	public bool temporaryCoinMultiplierActive { get; private set; }
	public int temporaryCoinMultiplierMultiple { get; private set; }
	private int temporaryCoinMultiplierEndTime;

	/// <summary>
	/// ratingStatus
	/// </summary>
	/// This describes the status of the rating we'd like to have for showing the rating UI. See e_ratingStatus for details.
	public enum e_ratingStatus
	{
		NotRated, Low_LeftFeedback, Low_NoFeedback, Medium, High_Rated, High_NotRated
	};
	public e_ratingStatus ratingStatus { get; private set; }

	/// <summary>
	/// numGamesSinceRatingStatusSet
	/// </summary>
	public int numGamesSinceRatingStatusSet { get; private set; }

	/// <summary>
	/// haveRegisteredForNotifications
	/// </summary>
	public bool haveRegisteredForNotifications { get; private set; }

	/// <summary>
	/// lastAdShownTime
	/// </summary>
	public int lastAdShownTime { get; private set; }

	/// <summary>
	/// numAdSkipsSinceLastAdShown
	/// </summary>
	public int numAdSkipsSinceLastAdShown { get; private set; }

	/// <summary>
	/// didGPGSSignOut
	/// </summary>
	public bool didGPGSSignOut { get; private set; }

	/// <summary>
	/// installTime
	/// </summary>
	public int installTime { get; private set; }

	/// <summary>
	/// totalGameTime
	/// </summary>
	public float totalGameTime { get; private set; }

	/// <summary>
	/// SaleDetails
	/// </summary>
	/// This is returned from GetRemainingSaleTime to let UI code know what the best sale is.
	public struct SaleDetails
	{
		public int startTime; // Sale start time - may be in the past
		public int endTime; // Sale end time - always in the future
		public bool flashSale; // Whether this is a flash sale
	}
	
	/// <summary>
	/// scheduledSales
	/// </summary>
	/// This is a list of sale opportunities, which consist of a start time, end time, and flash sale flag. These
	/// are either preset sales decided at program start, or flash sales which are generated when a game ends.
	public List<SaleDetails> scheduledSales { get; private set; }

	/// <summary>
	/// lastPurchaseTime_FP
	/// </summary>
	public int lastPurchaseTime_FP { get; private set; }

	/// <summary>
	/// lastPurchaseTime_sale
	/// </summary>
	public int lastPurchaseTime_sale { get; private set; }

	/// <summary>
	/// numPurchases_FP
	/// </summary>
	public int numPurchases_FP { get; private set; }

	/// <summary>
	/// numPurchases_sale
	/// </summary>
	public int numPurchases_sale { get; private set; }

	/// <summary>
	/// lastPurchaseWasSale
	/// </summary>
	public bool lastPurchaseWasSale { get; private set; }

	/// <summary>
	/// lastPurchaseGameTime
	/// </summary>
	public int lastPurchaseGameTime { get; private set; }

	/// <summary>
	/// totalGamesWhenLastSeenFlashSale
	/// </summary>
	public int totalGamesWhenLastSeenFlashSale { get; private set; }

	/// <summary>
	/// lastSeenFlashSaleStartTime
	/// </summary>
	public int lastSeenFlashSaleStartTime { get; private set; }

	/// <summary>
	/// lastSeenFlashSaleTime
	/// </summary>
	public int lastSeenFlashSaleTime { get; private set; }

	/// <summary>
	/// lastSeenFlashSaleGameTime
	/// </summary>
	public int lastSeenFlashSaleGameTime { get; private set; }

	/// <summary>
	/// numFlashSalesSeen
	/// </summary>
	public int numFlashSalesSeen { get; private set; }

	/// <summary>
	/// lastSeenSaleStartTime
	/// </summary>
	public int lastSeenSaleStartTime { get; private set; }

	/// <summary>
	/// lastSeenSaleTime
	/// </summary>
	public int lastSeenSaleTime { get; private set; }

    /// <summary>
    /// numSalesSeen
    /// </summary>
	public int numSalesSeen { get; private set; }

	/// <summary>
	/// lastSeenTipTimes
	/// </summary>
	/// Key is the background index. The value is the last timestamp the tip was shown, or zero.
	private Dictionary<int, int> lastSeenTipTimes;

	/// <summary>
	/// perfSettingsFrameRate
	/// </summary>
	public int perfSettingsFrameRate { get; private set; }

	/// <summary>
	/// perfSettingsHalfRes
	/// </summary>
	public bool perfSettingsHalfRes { get; private set; }

	/// <summary>
	/// perfSettingsQualityLevel
	/// </summary>
	public int perfSettingsQualityLevel { get; private set; }

	/// <summary>
	/// perfSettingsAntialiasing
	/// </summary>
	public bool perfSettingsAntialiasing { get; private set; }

	/// <summary>
	/// OwnedTrain
	/// </summary>
	public class OwnedTrain
	{
		public TrainTypes.TrainType trainType;
		public int extraCarriages;
		public int totalDistanceTravelledSinceRefuel;
		public int totalDistanceTravelledSinceRepair;
		public int lastJourneyEndTimestamp;

		/// <summary>
		/// CanAddCarriage
		/// </summary>
		/// <returns></returns>
		/// This returns true if the train can afford another carriage without going past its
		/// maximum.
		public bool CanAddCarriage()
		{
			// False once start plus extra carriages reach the maximum. Example: 3 + 2 with a
			// maximum of 5 cannot take another carriage.
			return trainType.startCarriages + extraCarriages < trainType.maxCarriages;
		}
        
        /// <summary>
        /// GetFuelPercentage
        /// </summary>
        /// <returns></returns>
        public int GetFuelPercentage()
        {
			// Once the distance limit is reached and the refuel wait has expired, reading the
			// percentage refills the tank as a side effect. Calling this getter can change saved
			// state.
			if (totalDistanceTravelledSinceRefuel >= trainType.distanceBeforeRefuel)
			{
				if (GetTimeToFreeRefuel() <= 0)
				{
					// If they've been travelling a really long time still without quitting, the
					// number can be above the distance they need to travel.
					totalDistanceTravelledSinceRefuel = 0;
					return 100;
				}
			}
			
			// Percentage of fuel left, rounded up so that any fuel at all shows at least 1.
			// Example: 250 of 1000 travelled gives ceil(75) = 75, and 999 of 1000 gives 1.
			return Mathf.Clamp(Mathf.CeilToInt(100f * (trainType.distanceBeforeRefuel - totalDistanceTravelledSinceRefuel) / trainType.distanceBeforeRefuel), 0, 100);
        }

		/// <summary>
		/// GetRepairPercentage
		/// </summary>
		/// <returns></returns>
		public int GetRepairPercentage()
		{
			// Same side effect as fuel: after the repair wait has expired, reading the value
			// resets the distance to fully repaired.
			if (totalDistanceTravelledSinceRepair >= trainType.distanceBeforeRepair)
			{
				if (GetTimeToFreeRepair() <= 0)
				{
					// If they've been travelling a really long time still without quitting, the
					// number can be above the distance they need to travel.
					totalDistanceTravelledSinceRepair = 0;
					return 100;
				}
			}
			
			// Rounded up and clamped to 0 to 100. Distances past the limit read as 0 until the
			// timer expires.
			return Mathf.Clamp(Mathf.CeilToInt(100f * (trainType.distanceBeforeRepair - totalDistanceTravelledSinceRepair) / trainType.distanceBeforeRepair), 0, 100);
		}
        
        /// <summary>
        /// GetTimeToFreeRefuel
        /// </summary>
        /// <returns></returns>
        public int GetTimeToFreeRefuel()
        {
            int currentTime = CLutil.GetCurrentTimestamp();
            // A timestamp of 0, as given to newly added trains, makes the elapsed time huge, so a
            // new train has no wait.
            int journeyTimeElapsed = currentTime - lastJourneyEndTimestamp;
			// The wait never goes negative. Example: 30 minutes to refuel and 600 seconds since
			// the journey ended leaves 1200 seconds.
			return Mathf.Max(0, trainType.minutesToRefuel * 60 - journeyTimeElapsed);
        }

		/// <summary>
		/// GetTimeToFreeRepair
		/// </summary>
		/// <returns></returns>
		public int GetTimeToFreeRepair()
		{
			int currentTime = CLutil.GetCurrentTimestamp();
			int journeyTimeElapsed = currentTime - lastJourneyEndTimestamp;
			return Mathf.Max(0, trainType.minutesToRepair * 60 - journeyTimeElapsed);
		}

		/// <summary>
		/// GetCurrentMaxPassengers
		/// </summary>
		/// <returns></returns>
		/// This returns the current maximum passenger capacity of this train, taking into account the base
		/// train type and all of the upgrades.
		public int GetCurrentMaxPassengers()
		{
			// Each carriage holds two passengers.
			return (trainType.startCarriages + extraCarriages) * 2;
		}
	}
	
	
	/// <summary>
	/// currentTrain
	/// </summary>
	/// This is the train that is currently chosen by the player. 
	public OwnedTrain currentTrain { get; private set; }

	// Use this for initialization
	void Start()
	{
		// A missing, old or tampered save all end up here, and all progress is replaced with
		// defaults.
		if (!Load())
		{
			// This is done on the launch of a fresh game too.
			Debug.LogWarning("Load failed - resetting");
			
			// There seems to be a rare bug whereby some values in PlayerPrefs (such as
			// total games played) don't get wiped out when reinstalling the app.
			// Explicitly wiping them seems like the only solution.
			PlayerPrefs.DeleteAll();
			
			Reset();
			// Saving at once writes a valid version and end marker, so the next launch loads
			// instead of resetting again.
			Save();
		}
		else
		{
			Debug.Log("Load succeeded");
		}

        // Sound is applied after loading or resetting so that the audio state matches the saved
        // setting.
        GameManager.GetInstance().Audio_SetSoundEnabledByPlayer(soundEnabled);
	}
	
	/// <summary>
	/// Reset
	/// </summary>
	/// Called on first-time launch.
	public void Reset()
	{
		totalGamesPlayed = 0;
		totalTutorialCompletions = 0;
		currentTutorialFails = 0;
		tutorialSkipped = false;
		totalDistanceTravelledForward = 0;
		totalDistanceTravelledReverse = 0;
		totalPassengersDroppedOff = 0;
		totalPassengersDisappointed = 0;
		money = 0;
		totalMoneyAddedFree = 0;
		totalMoneyAddedFP = 0;
		totalMoneyAddedSale = 0;
		totalMoneyRemoved = 0;
		spinsRemaining = 0;
		spinsUsed = 0;
        prizesWon = 0;
		bestScore = 0;
		totalGamesWhenBestScoreSet = 0;

		// The list must exist before AddOwnedTrain, which counts owned trains for achievements
		// before and after adding.
		ownedTrains = new List<OwnedTrain>(10);

		pickedUpPassengers = new Dictionary<int, int>(10);
		droppedOffPassengers = new Dictionary<int, int>(10);
		seenInAlbumPassengers = new List<int>(10);
		
		GameManager GM = GameManager.GetInstance();

		// Add the first train
		AddOwnedTrain(GM.trainTypes.trainTypes[0]);
		SetCurrentTrain(ownedTrains[0]);
		
		longTermUnlocks = new Dictionary<int, bool>(20);
		// longTermUnlocks is empty at this point, so this picks the first enabled objective, or 0
		// if none are enabled.
		currentLongTermUnlockID = GetFirstNotUnlockedUnlockID();
		currentLongTermUnlockProgress = 0;

		lastGroundUnlockID = 0;
		totalGamesWhenLastGroundUnlocked = 0;
		
		numFreeGiftsCollected = 0;
		freeGiftStartTime = 0;

		controlMethod = e_controlMethod.Swipe;
		batterySaverEnabled = false;
		soundEnabled = true;
		adsEnabled = true;
		notificationsEnabled = true;
		coinDoublerOwned = false;
		coinTriplerOwned = false;
		disableAdsOwned = false;
		temporaryCoinMultiplierActive = false;
		// A multiple of 1 with the flag off means there is no temporary bonus.
		temporaryCoinMultiplierMultiple = 1;
		temporaryCoinMultiplierEndTime = 0;
		
		ratingStatus = e_ratingStatus.NotRated;
		numGamesSinceRatingStatusSet = 0;
		
		haveRegisteredForNotifications = false;
		
		lastAdShownTime = 0;
		numAdSkipsSinceLastAdShown = 0;

		didGPGSSignOut = false;

		installTime = CLutil.GetCurrentTimestamp();
		totalGameTime = 0;

		scheduledSales = new List<SaleDetails>(10);
		lastPurchaseTime_FP = 0;
		lastPurchaseTime_sale = 0;
		numPurchases_FP = 0;
		numPurchases_sale = 0;
		lastPurchaseWasSale = false;
		lastPurchaseGameTime = 0;
		totalGamesWhenLastSeenFlashSale = 0;
		lastSeenFlashSaleStartTime = 0;
		lastSeenFlashSaleTime = 0;
		lastSeenFlashSaleGameTime = 0;
		numFlashSalesSeen = 0;
		lastSeenSaleStartTime = 0;
		lastSeenSaleTime = 0;
		numSalesSeen = 0;

		lastSeenTipTimes = new Dictionary<int, int>(10);
        
		perfSettingsFrameRate = 0;
		perfSettingsHalfRes = false;
		perfSettingsQualityLevel = 0;
		perfSettingsAntialiasing = false;
	}

	/// <summary>
	/// IncrementTotalGameTime
	/// </summary>
	/// <param name="dt"></param>
	public void IncrementTotalGameTime(float dt)
	{
		totalGameTime += dt;
	}

	/// <summary>
	/// AddMoney
	/// </summary>
	/// <param name="m"></param>
	/// <param name="free"></param>
	/// <param name="sale"></param>
	public void AddMoney(int m, bool free, bool sale)
	{
		money += m;
		// Free money is not treated as a purchase. Only paid additions update the purchase
		// counters and times that SetupSales uses.
		if (free)
		{
			totalMoneyAddedFree += m;
		}
		else if (sale)
		{
			totalMoneyAddedSale += m;
			numPurchases_sale++;
			lastPurchaseTime_sale = CLutil.GetCurrentTimestamp();
			lastPurchaseGameTime = (int)totalGameTime;
			lastPurchaseWasSale = true;
		}
		else
		{
			totalMoneyAddedFP += m;
            numPurchases_FP++;
			lastPurchaseTime_FP = CLutil.GetCurrentTimestamp();
			lastPurchaseGameTime = (int)totalGameTime;
			lastPurchaseWasSale = false;
		}
	}
    
    /// <summary>
    /// RemoveMoney
    /// </summary>
    /// <param name="m"></param>
    public void RemoveMoney(int m)
    {
		// Removal is limited to the current balance, so money never goes negative.
		// totalMoneyRemoved only counts what was actually taken.
		int amtRemoved = Mathf.Min(money, m);
        money -= amtRemoved;
        totalMoneyRemoved += amtRemoved;
    }
    
    /// <summary>
    /// AddSpin
    /// </summary>
    public void AddSpin()
    {
		spinsRemaining++;
    }
    
    /// <summary>
    /// IncrementSpinsUsedAndRemoveSpin
    /// </summary>
    public void IncrementSpinsUsedAndRemoveSpin()
    {
        spinsUsed++;
		// Using a spin with none left still counts as used, but the remaining count stays at 0.
		spinsRemaining = Mathf.Max(spinsRemaining - 1, 0);
	}

	/// <summary>
	/// IncrementPassengerTimesPickedUp
	/// </summary>
	public void IncrementPassengerTimesPickedUp(int passengerID)
	{
		pickedUpPassengers[passengerID] = GetPassengerTimesPickedUp(passengerID) + 1;
	}
	
	/// <summary>
	/// GetPassengerTimesPickedUp
	/// </summary>
	/// <param name="passengerID"></param>
	public int GetPassengerTimesPickedUp(int passengerID)
	{
		return pickedUpPassengers.ContainsKey(passengerID) ? pickedUpPassengers[passengerID] : 0;
	}

	/// <summary>
	/// IncrementPassengerTimesDroppedOff
	/// </summary>
	public void IncrementPassengerTimesDroppedOff(int passengerID)
	{
		droppedOffPassengers[passengerID] = GetPassengerTimesDroppedOff(passengerID) + 1;
	}
	
	/// <summary>
	/// GetPassengerTimesDroppedOff
	/// </summary>
	/// <param name="passengerID"></param>
	public int GetPassengerTimesDroppedOff(int passengerID)
	{
		return droppedOffPassengers.ContainsKey(passengerID) ? droppedOffPassengers[passengerID] : 0;
	}

	/// <summary>
	/// IsUnlocked
	/// </summary>
	/// <param name="unlockID"></param>
	public bool IsUnlocked(int unlockID)
	{
		// An ID missing from the table counts as unlocked only when it is 0, which is the value
		// meaning there is no unlock.
		return longTermUnlocks.ContainsKey(unlockID) ? longTermUnlocks[unlockID] : unlockID == 0;
	}
	
	//
	// GetNumGamesSinceLastGroundUnlocked
	//

	/// <summary>
	/// Returns the number of games that have been played since a ground unlock. We use this to make sure they see
	/// an unlock event every so often - if it's been more than e.g. eight games since one, we'll forcibly display
	/// the next unlock at the end of the game.
	/// </summary>
	/// <returns>The number of games since the last ground unlock.</returns>
	public int GetNumGamesSinceLastGroundUnlocked()
	{
		// totalGamesWhenLastGroundUnlocked starts at 0, so before any ground unlock this equals
		// total games played.
		return totalGamesPlayed - totalGamesWhenLastGroundUnlocked;
	}
	
	/// <summary>
	/// SetControlMethod
	/// </summary>
	/// <param name="val"></param>
	public void SetControlMethod(e_controlMethod val)
	{
		controlMethod = val;
	}
	
	/// <summary>
	/// SetBatterySaverEnabled
	/// </summary>
	/// <param name="val"></param>
	public void SetBatterySaverEnabled(bool val)
	{
		batterySaverEnabled = val;
	}
	
	/// <summary>
	/// SetSoundEnabled
	/// </summary>
	/// <param name="val"></param>
	public void SetSoundEnabled(bool val)
	{
		soundEnabled = val;
        GameManager.GetInstance().Audio_SetSoundEnabledByPlayer(soundEnabled);
	}
	
	/// <summary>
	/// SetAdsEnabled
	/// </summary>
	/// <param name="val"></param>
	public void SetAdsEnabled(bool val)
	{
		adsEnabled = val;
	}
	
	/// <summary>
	/// SetNotificationsEnabled
	/// </summary>
	/// <param name="val"></param>
	public void SetNotificationsEnabled(bool val)
	{
		notificationsEnabled = val;
	}
	
	/// <summary>
	/// SetCoinDoublerOWned
	/// </summary>
	/// <param name="val"></param>
	public void SetCoinDoublerOwned(bool val)
	{
		coinDoublerOwned = val;
	}

	/// <summary>
	/// SetRatingStatus
	/// </summary>
	/// <param name="val"></param>
	public void SetRatingStatus(e_ratingStatus val)
	{
		ratingStatus = val;
		// Changing the status restarts its game counter; RecordEndResult increments it once per
		// game.
		numGamesSinceRatingStatusSet = 0;
	}

	/// <summary>
	/// SetRegisteredForNotification
	/// </summary>
	/// <param name="val"></param>
	public void SetRegisteredForNotifications(bool val)
	{
		haveRegisteredForNotifications = val;
	}
	
	/// <summary>
	/// SetCoinTriplerOwned
	/// </summary>
	/// <param name="val"></param>
	public void SetCoinTriplerOwned(bool val)
	{
		coinTriplerOwned = val;
	}
	
	/// <summary>
	/// SetDisableAdsOwned
	/// </summary>
	/// <param name="val"></param>
	public void SetDisableAdsOwned(bool val)
	{
		disableAdsOwned = val;
	}
	
	/// <summary>
	/// GetTemporaryCoinMultiplierTimeLeft
	/// </summary>
	/// <returns></returns>
	public int GetTemporaryCoinMultiplierTimeLeft()
	{
		// First, calculate the "true" value of whether it's still active
		int currentTimestamp = CLutil.GetCurrentTimestamp();
		// Expiry is applied lazily here. The active flag is only cleared when time is queried, so
		// the saved flag may stay true after the end time.
		if (currentTimestamp >= temporaryCoinMultiplierEndTime)
		{
			temporaryCoinMultiplierActive = false;
		}
		return temporaryCoinMultiplierActive ? temporaryCoinMultiplierEndTime - currentTimestamp : 0;
	}
	
	/// <summary>
	/// SetTemporaryCoinMultiplier
	/// </summary>
	/// <param name="multiplier"></param>
	/// <param name="seconds"></param>
	/// Set a bonus that lasts for a few minutes. This is done if they watch an ad to keep the
	/// bonus in effect for some number of minutes. Note that this doesn't say anything about the
	/// purchased long-term upgrades - see GetCoinMultiplier for how to combine these.
	public void SetTemporaryCoinMultiplier(int multiplier, int seconds)
	{
		int currentTimestamp = CLutil.GetCurrentTimestamp();
		if (GetTemporaryCoinMultiplierTimeLeft() > 0)
		{
			// A weaker multiplier never replaces or extends a stronger active one.
			if (temporaryCoinMultiplierMultiple > multiplier)
			{
				// The player is already getting a better deal than this, so leave them with
				// the original deal for its full period. This prevents them
				// being rewarded for watching multiple ads in succession.
				return;
			}
			else
			{
				temporaryCoinMultiplierMultiple = multiplier;
				// An equal or better multiplier keeps whichever end time is later, so watching
				// again never shortens the bonus.
				temporaryCoinMultiplierEndTime = Mathf.Max(currentTimestamp + seconds, temporaryCoinMultiplierEndTime);
			}
		}
		else
		{
			temporaryCoinMultiplierMultiple = multiplier;
			temporaryCoinMultiplierEndTime = currentTimestamp + seconds;
			temporaryCoinMultiplierActive = true;
		}
	}
	
	/// <summary>
	/// GetCoinMultiplier
	/// </summary>
	/// <returns></returns>
	/// Determines the best multiple from the base coin gain, multiplier bonuses and the currrent temporary
	/// multiple.
	public int GetCoinMultiplier()
	{
		// Get the best of the long-term upgrades.
		int bestMultiple = 1;
		if (coinDoublerOwned)
		{
			// The results are not combined; the best single multiple wins. Example: owning the
			// tripler plus a temporary x2 gives 3, not 6.
			bestMultiple = Mathf.Max(bestMultiple, 2);
		}
		if (coinTriplerOwned)
		{
			bestMultiple = Mathf.Max(bestMultiple, 3);
		}

		// If the temporary multiplier is active, it might be better
		if (GetTemporaryCoinMultiplierTimeLeft() > 0)
		{
			bestMultiple = Mathf.Max(bestMultiple, temporaryCoinMultiplierMultiple);
		}
		return bestMultiple;
	}
	
	/// <summary>
	/// GetNumUnseenDroppedOffPassengers
	/// </summary>
	/// <returns></returns>
	public int GetNumUnseenDroppedOffPassengers()
	{
		int ret = 0;
		foreach (KeyValuePair<int, int> kvp in droppedOffPassengers)
		{
			int passengerID = kvp.Key;
			int count = kvp.Value;
			// A passenger counts as unseen only if they have been dropped off at least once and
			// are not yet in the album list.
			if (count > 0 && !seenInAlbumPassengers.Contains(passengerID))
			{
				ret++;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// HaveSeenCharacterInAlbum
	/// </summary>
	/// <param name="characterID"></param>
	public bool HaveSeenCharacterInAlbum(int characterID)
	{
		return seenInAlbumPassengers.Contains(characterID);
	}
	
	/// <summary>
	/// SetSeenCharacterInAlbum
	/// </summary>
	/// <param name="characterID"></param>
	public void SetSeenCharacterInAlbum(int characterID)
	{
		if (!seenInAlbumPassengers.Contains(characterID))
		{
			seenInAlbumPassengers.Add(characterID);
		}
	}
	
	/// <summary>
	/// SetCurrentTrain
	/// </summary>
	/// <param name="t"></param>
	/// Sets the train that is currently selected by the player.
	public void SetCurrentTrain(OwnedTrain t)
	{
		currentTrain = t;
	}
	
	/// <summary>
	/// GetOwnedTrain
	/// </summary>
	/// <param name="trainType"></param>
	/// <returns></returns>
	/// Determines the owned train matching the given type, or null.
	public OwnedTrain GetOwnedTrain(TrainTypes.TrainType trainType)
	{
		foreach (OwnedTrain train in ownedTrains)
		{
			if (train.trainType == trainType)
			{
				return train;
			}
		}
		return null;
	}
	
	/// <summary>
	/// AddOwnedTrain
	/// </summary>
	/// <param name="trainType"></param>
	/// Adds a train with the given type to the list, with nothing upgraded.
	public OwnedTrain AddOwnedTrain(TrainTypes.TrainType trainType)
	{
		// Store the current number of train achivements, with some hardcoded math
        int trainCount = GetAchievementCurrentValue(AchievementTypes.e_achievement.TrainsOwned2);
        int trainCount2 = GetAchievementCurrentValue(AchievementTypes.e_achievement.TrainsOwned5);
        int trainCount3 = GetAchievementCurrentValue(AchievementTypes.e_achievement.TrainsOwned10);        

		OwnedTrain train = new OwnedTrain();
		train.trainType = trainType;
		train.extraCarriages = 0;
		train.totalDistanceTravelledSinceRefuel = 0;
		train.totalDistanceTravelledSinceRepair = 0;
		train.lastJourneyEndTimestamp = 0;
		ownedTrains.Add(train);

		// Get the new number of train achivements, with some hardcoded math
        int trainCountNew = GetAchievementCurrentValue(AchievementTypes.e_achievement.TrainsOwned2);
        int trainCountNew2 = GetAchievementCurrentValue(AchievementTypes.e_achievement.TrainsOwned5);
        int trainCountNew3 = GetAchievementCurrentValue(AchievementTypes.e_achievement.TrainsOwned10);  

		// Do an achievement check for each type of train possible
        checkAchievementProgress(AchievementTypes.e_achievement.TrainsOwned2, trainCount, trainCountNew);
        checkAchievementProgress(AchievementTypes.e_achievement.TrainsOwned5, trainCount2, trainCountNew2);
        checkAchievementProgress(AchievementTypes.e_achievement.TrainsOwned10, trainCount3, trainCountNew3);

		return train;
	}
	
	/// <summary>
	/// AddCarriage
	/// </summary>
	/// <param name="train"></param>
	/// Adds a carriage to the specified train.
	public void AddCarriage(OwnedTrain train)
	{
		// Store the current number of train achivements, with some hardcoded math
        int trainCount = GetAchievementCurrentValue(AchievementTypes.e_achievement.FullyUpgradedTrains1);
        int trainCount2 = GetAchievementCurrentValue(AchievementTypes.e_achievement.FullyUpgradedTrains5);
        int trainCount3 = GetAchievementCurrentValue(AchievementTypes.e_achievement.FullyUpgradedTrains10);        

		train.extraCarriages++;

		// Get the new number of train achivements, with some hardcoded math
        int trainCountNew = GetAchievementCurrentValue(AchievementTypes.e_achievement.FullyUpgradedTrains1);
        int trainCountNew2 = GetAchievementCurrentValue(AchievementTypes.e_achievement.FullyUpgradedTrains5);
        int trainCountNew3 = GetAchievementCurrentValue(AchievementTypes.e_achievement.FullyUpgradedTrains10);

		// Do an achievement check for each type of fully upgraded train possible
        checkAchievementProgress(AchievementTypes.e_achievement.FullyUpgradedTrains1, trainCount, trainCountNew);
        checkAchievementProgress(AchievementTypes.e_achievement.FullyUpgradedTrains5, trainCount2, trainCountNew2);
        checkAchievementProgress(AchievementTypes.e_achievement.FullyUpgradedTrains10, trainCount3, trainCountNew3);  
	}
	
	/// <summary>
	/// Refuel
	/// </summary>
	/// <param name="train"></param>
	/// Refuels the specified train - just resets the value.
	public void Refuel(OwnedTrain train)
	{
		train.totalDistanceTravelledSinceRefuel = 0;
	}

	/// <summary>
	/// Repair
	/// </summary>
	/// <param name="train"></param>
	/// Repairs the specified train - just resets the value.
	public void Repair(OwnedTrain train)
	{
		train.totalDistanceTravelledSinceRepair = 0;
	}
    
    /// <summary>
    /// GetTimeToNextTrainRefuelled
    /// </summary>
    /// <param name="ownedTrain"></param>
    /// <returns></returns>
    /// Only trains that are out of fuel are considered.
    public int GetTimeToNextTrainRefuelled(out OwnedTrain ownedTrain)
    {
        ownedTrain = null;
        // When no train is out of fuel, the out parameter stays null and this large sentinel is
        // returned. Callers must check for null.
        int bestTime = 99999999;
        foreach (OwnedTrain train in ownedTrains)
        {
			// Reading the percentage may itself refill a train whose timer has expired, which
			// removes it from consideration here.
			if (train.GetFuelPercentage() <= 0)
			{
	            int timeToFreeRefuel = train.GetTimeToFreeRefuel();
	            if (timeToFreeRefuel < bestTime)
	            {
	                ownedTrain = train;
	                bestTime = timeToFreeRefuel;
	            }
	        }
        }
        return bestTime;
    }

	/// <summary>
	/// GetTimeToNextTrainRepaired
	/// </summary>
	/// <param name="ownedTrain"></param>
	/// <returns></returns>
	/// Only trains that are fully broken down are considered.
	public int GetTimeToNextTrainRepaired(out OwnedTrain ownedTrain)
	{
		ownedTrain = null;
		// Same sentinel and null result as the refuel search when no train is fully broken.
		int bestTime = 99999999;
		foreach (OwnedTrain train in ownedTrains)
		{
			if (train.GetRepairPercentage() <= 0)
			{
				int timeToFreeRepair = train.GetTimeToFreeRepair();
				if (timeToFreeRepair < bestTime)
				{
					ownedTrain = train;
					bestTime = timeToFreeRepair;
				}
			}
		}
		return bestTime;
	}
	
	/// <summary>
	/// RecordTutorialCompletion
	/// </summary>
	public void RecordTutorialCompletion()
    {
        totalTutorialCompletions++;
    }
    
    /// <summary>
    /// ResetTutorialFails
    /// </summary>
    /// Call this when a player first completes the tutorial.
    public void ResetTutorialFails()
    {
        currentTutorialFails = 0;
    }
    
    /// <summary>
    /// RecordTutorialFail
    /// </summary>
    /// Call this when a player fails to complete the tutorial in the first three games since finishing it or resetting.
    public void RecordTutorialFail()
    {
        currentTutorialFails++;
    }
    
    /// <summary>
    /// RecordTutorialSkipped
    /// </summary>
    /// Call this when the button in the start screen is pressed to skip the tutorial.
    public void RecordTutorialSkipped()
    {
        tutorialSkipped = true;
    }
    
    /// <summary>
    /// getLastSeenTipTime
    /// </summary>
    /// <param name="tipID"></param>
    /// <returns></returns>
    private int getLastSeenTipTime(int tipID)
	{
		if (lastSeenTipTimes.ContainsKey(tipID))
		{
			return lastSeenTipTimes[tipID];
		}
		return 0;
	}
	
	/// <summary>
	/// HaveSeenTip
	/// </summary>
	/// <param name="tipID"></param>
	/// <returns></returns>
	public bool HaveSeenTip(int tipID)
	{
		return lastSeenTipTimes.ContainsKey(tipID);
	}
	
	/// <summary>
	/// GetTimeSinceLastSeenTip
	/// </summary>
	/// <param name="tipID"></param>
	/// <returns></returns>
	public int GetTimeSinceLastSeenTip(int tipID)
	{
		// A tip never seen gives a last time of 0, so the result is the full current timestamp.
		// Use HaveSeenTip to tell the two cases apart.
		return CLutil.GetCurrentTimestamp() - getLastSeenTipTime(tipID);
	}
	
	/// <summary>
	/// SetSeenTip
	/// </summary>
	/// <param name="tipID"></param>
	/// Call this method after having displayed a particular tip.
	public void SetSeenTip(int tipID)
	{
		lastSeenTipTimes[tipID] = CLutil.GetCurrentTimestamp();
	}

	/// <summary>
	/// SetPerfSettings
	/// </summary>
	/// <param name="frameRate"></param>
	/// <param name="halfRes"></param>
	/// <param name="qualityLevel"></param>
	/// <param name="antialiasing"></param>
	public void SetPerfSettings(int frameRate, bool halfRes, int qualityLevel, bool antialiasing)
	{
		perfSettingsFrameRate = frameRate;
		perfSettingsHalfRes = halfRes;
		perfSettingsQualityLevel = qualityLevel;
		perfSettingsAntialiasing = antialiasing;
	}

    /// <summary>
    /// RecordEndResult
    /// </summary>
    public void RecordEndResult(int distanceTravelled, int distanceReversed, int passengersDroppedOff, int passengersDisappointed)
    {
		// Store the current achievement values, with some hardcoded math
		int oldVal = GetAchievementCurrentValue(AchievementTypes.e_achievement.TotalDistanceForward1000);
		int oldVal2 = GetAchievementCurrentValue(AchievementTypes.e_achievement.TotalDistanceForward10000);
		int oldVal3 = GetAchievementCurrentValue(AchievementTypes.e_achievement.TotalDistanceForward100000);
		int oldVal4 = GetAchievementCurrentValue(AchievementTypes.e_achievement.TotalDistanceReverse1000);
		int oldVal5 = GetAchievementCurrentValue(AchievementTypes.e_achievement.TotalPassengersDroppedOff50);
		int oldVal6 = GetAchievementCurrentValue(AchievementTypes.e_achievement.TotalPassengersDroppedOff500);
		int oldVal7 = GetAchievementCurrentValue(AchievementTypes.e_achievement.TotalPassengersDroppedOff5000);
		int oldVal8 = GetAchievementCurrentValue(AchievementTypes.e_achievement.TotalPassengersDisappointed1000);
		// The distinct-passenger baselines come from a snapshot taken at the start of the game.
		// Per-passenger drop-offs are recorded during play, so a value read now would already
		// include this game.
		int oldVal9 = Game.GetInstance().startOfGame_TotalDifferentPassengersDroppedOff25;
		int oldVal10 = Game.GetInstance().startOfGame_TotalDifferentPassengersDroppedOff50;

        // The counters change only after all the old achievement values above have been read, so
        // each check sees the increase from this game.
        totalGamesPlayed++;
        totalPassengersDroppedOff += passengersDroppedOff;
        totalPassengersDisappointed += passengersDisappointed;
        numGamesSinceRatingStatusSet++;
        totalDistanceTravelledForward += distanceTravelled;
        totalDistanceTravelledReverse += distanceReversed;
        
        // bestScore is the longest forward distance in a single game; reverse distance never
        // counts.
        if (distanceTravelled > bestScore)
        {
            bestScore = distanceTravelled;
            totalGamesWhenBestScoreSet = totalGamesPlayed;
        }
        
        // Update the stats for the current train
        currentTrain.totalDistanceTravelledSinceRefuel += distanceTravelled;
        currentTrain.totalDistanceTravelledSinceRepair += distanceTravelled;
        // The end time of the journey starts the free refuel and repair timers for this train.
        currentTrain.lastJourneyEndTimestamp = CLutil.GetCurrentTimestamp();
        
		int newVal = GetAchievementCurrentValue(AchievementTypes.e_achievement.TotalDistanceForward1000);
		int newVal2 = GetAchievementCurrentValue(AchievementTypes.e_achievement.TotalDistanceForward10000);
        int newVal3 = GetAchievementCurrentValue(AchievementTypes.e_achievement.TotalDistanceForward100000);
		int newVal4 = GetAchievementCurrentValue(AchievementTypes.e_achievement.TotalDistanceReverse1000);        

		// Perform an achievement check for each achievement type that applies to this method
        checkAchievementProgress(AchievementTypes.e_achievement.TotalDistanceForward1000, oldVal, newVal);
        checkAchievementProgress(AchievementTypes.e_achievement.TotalDistanceForward10000, oldVal2, newVal2);
        checkAchievementProgress(AchievementTypes.e_achievement.TotalDistanceForward100000, oldVal3, newVal3);
        checkAchievementProgress(AchievementTypes.e_achievement.TotalDistanceReverse1000, oldVal4, newVal4);
        
		int newVal5 = GetAchievementCurrentValue(AchievementTypes.e_achievement.TotalPassengersDroppedOff50);
		int newVal6 = GetAchievementCurrentValue(AchievementTypes.e_achievement.TotalPassengersDroppedOff500);
        int newVal7 = GetAchievementCurrentValue(AchievementTypes.e_achievement.TotalPassengersDroppedOff5000);

		// Perform an achievement check for each achievement type that applies to this method
        checkAchievementProgress(AchievementTypes.e_achievement.TotalPassengersDroppedOff50, oldVal5, newVal5);
        checkAchievementProgress(AchievementTypes.e_achievement.TotalPassengersDroppedOff500, oldVal6, newVal6);
        checkAchievementProgress(AchievementTypes.e_achievement.TotalPassengersDroppedOff5000, oldVal7, newVal7);

		int newVal8 = GetAchievementCurrentValue(AchievementTypes.e_achievement.TotalPassengersDisappointed1000);

        checkAchievementProgress(AchievementTypes.e_achievement.TotalPassengersDisappointed1000, oldVal8, newVal8);

		int newVal9 = GetAchievementCurrentValue(AchievementTypes.e_achievement.TotalDifferentPassengersDroppedOff25);
		int newVal10 = GetAchievementCurrentValue(AchievementTypes.e_achievement.TotalDifferentPassengersDroppedOff50);

		// Perform an achievement check for each achievement type that applies to this method
        checkAchievementProgress(AchievementTypes.e_achievement.TotalDifferentPassengersDroppedOff25, oldVal9, newVal9);
        checkAchievementProgress(AchievementTypes.e_achievement.TotalDifferentPassengersDroppedOff50, oldVal10, newVal10);
    }
	
	/// <summary>
	/// RecordAdShown
	/// </summary>
	public void RecordAdShown()
    {
		lastAdShownTime = CLutil.GetCurrentTimestamp();
		numAdSkipsSinceLastAdShown = 0;
    }
    
    /// <summary>
    /// RecordAdSkipped
    /// </summary>
    public void RecordAdSkipped()
    {
        numAdSkipsSinceLastAdShown++;
    }

    /// <summary>
    /// SetDidGPGSSignOut
    /// </summary>
    /// <param name="val"></param>
    public void SetDidGPGSSignOut(bool val)
    {
        didGPGSSignOut = val;
    }

	/// <summary>
	/// Debug_ForceSetFuelLevel
	/// </summary>
	/// <param name="val"></param>
    public void Debug_ForceSetFuelLevel(int val)
    {
        Debug.Log("Debug_ForceSetFuelLevel: " + val);
        
        // Have to have it reflect as though the player has just driven there
        currentTrain.lastJourneyEndTimestamp = CLutil.GetCurrentTimestamp();
        // This sets the distance so that the fuel percentage reads val. Example: with 1000 before
        // refuel, val 30 gives 700 travelled.
        currentTrain.totalDistanceTravelledSinceRefuel = Mathf.RoundToInt(currentTrain.trainType.distanceBeforeRefuel * (100 - val) / 100f);
    }
    	
	/// <summary>
	/// Debug_ForceSetRepairLevel
	/// </summary>
	/// <param name="val"></param>
	public void Debug_ForceSetRepairLevel(int val)
	{
		Debug.Log("Debug_ForceSetRepairLevel: " + val);
		
		// Have to have it reflect as though the player has just driven there
		currentTrain.lastJourneyEndTimestamp = CLutil.GetCurrentTimestamp();
		// This works like the fuel setter. The timestamp is reset as well so that the free-repair
		// timer does not instantly restore the train.
		currentTrain.totalDistanceTravelledSinceRepair = Mathf.RoundToInt(currentTrain.trainType.distanceBeforeRepair * (100 - val) / 100f);
	}
	
	/// <summary>
	/// RecordGroundUnlocked
	/// </summary>
	/// <param name="unlockID"></param>
	public void RecordGroundUnlocked(int unlockID)
	{
		lastGroundUnlockID = unlockID;
		totalGamesWhenLastGroundUnlocked = totalGamesPlayed;
	}
    
    /// <summary>
    /// GetTimeToNextSale
    /// </summary>
    /// <returns></returns>
    public int GetTimeToNextSale()
    {
    	int minTimeUntilSaleStarts = 9999999;
    	int currentTimestamp = CLutil.GetCurrentTimestamp();
    	foreach (SaleDetails sale in scheduledSales)
    	{
    	    int timeUntilSaleStarts = sale.startTime - currentTimestamp;
    	    // Only sales starting in the future count. When none do, the 9999999 sentinel is
    	    // returned.
    	    if (timeUntilSaleStarts > 0 && timeUntilSaleStarts < minTimeUntilSaleStarts)
    	    {
    	    	minTimeUntilSaleStarts = timeUntilSaleStarts;
    	    }
    	}
    	return minTimeUntilSaleStarts;
    }
    
    /// <summary>
	/// GetSaleTimeRemaining
	/// </summary>
	/// <returns></returns>
	/// If there is currently a sale, return the number of seconds remaining.
	/// 
	/// If there's more than one active sale, returns the time until the one that ends last.
    public int GetSaleTimeRemaining(out SaleDetails bestSaleDetails)
    {
        int currentTimestamp = CLutil.GetCurrentTimestamp();
        int maxTimeRemaining = 0;
        bestSaleDetails.startTime = 0;
        bestSaleDetails.endTime = 0;
        bestSaleDetails.flashSale = false;
        foreach (SaleDetails sale in scheduledSales)
		{
		    // Started sales whose end time has passed give a negative remaining time and never
		    // beat 0, so expired entries are skipped without being removed.
		    if (currentTimestamp >= sale.startTime)
		    {
		    	// It is currently active
		    	int timeRemaining = sale.endTime - currentTimestamp;
		    	if (timeRemaining > maxTimeRemaining)
		    	{
		    		maxTimeRemaining = timeRemaining;
                    bestSaleDetails = sale;
		    	}
		    }
		}
		return maxTimeRemaining;
    }
    
    /// <summary>
    /// GetNumSales
    /// </summary>
    public int GetNumSales()
    {
    	return scheduledSales.Count;
    }
    
    /// <summary>
    /// ClearAllSales
    /// </summary>
    public void ClearAllSales()
    {
    	scheduledSales.Clear();
    }
    
    /// <summary>
    /// AddSale
    /// </summary>
    /// <param name="startTime"></param>
    /// <param name="endTime"></param>
    public void AddSale(int startTime, int endTime, bool flashSale)
    {
    	SaleDetails newSale;
    	newSale = new SaleDetails();
		newSale.startTime = startTime;
		newSale.endTime = endTime;
		newSale.flashSale = flashSale;
		scheduledSales.Add(newSale);
    }
    
    /// <summary>
    /// RecordSaleSeen
    /// </summary>
    /// <param name="saleStartTime"></param>
    /// <param name="flashSale"></param>
    /// <returns></returns>
    /// This is called when the UI shows a sale start. If it is a new seen sale from an achievement point of view,
    /// we'll increment the counter and return true. Otherwise we'll keep the counter at the current value and return
    /// false.
    /// 
    /// We don't increment the counter and return false if the user is viewing a sale that started some number of
    /// seconds ago and is continuing to do so over a period of time, i.e. saleStartTime & lastSeenSaleStartTime are
    /// the same. In this case we just keep updating the time that this sale was last seen.
    public bool RecordSaleSeen(int saleStartTime, bool flashSale)
    {
    	int currentTimestamp = CLutil.GetCurrentTimestamp();
    	bool ret = false;
    	if (flashSale)
    	{
    		// Seeing the same sale again only refreshes the last-seen times. The counter rises
    		// once per distinct start time.
    		if (saleStartTime != lastSeenFlashSaleStartTime)
    		{
    			lastSeenFlashSaleStartTime = saleStartTime;
				numFlashSalesSeen++;
    			ret = true;
			}
			// The flash sale cooldown counters are refreshed on every sighting, so a sale watched
			// for longer delays the next one.
			totalGamesWhenLastSeenFlashSale = totalGamesPlayed;
   			lastSeenFlashSaleTime = currentTimestamp;
    		lastSeenFlashSaleGameTime = (int)totalGameTime;
    	}
    	else
    	{
    		if (saleStartTime != lastSeenSaleStartTime)
    		{
    			lastSeenSaleStartTime = saleStartTime;
				numSalesSeen++;
    			ret = true;
			}
   			lastSeenSaleTime = currentTimestamp;
    	}
    	return ret;
    }

	/// <summary>
	/// SetupSales
	/// </summary>
	/// Set up sales for the player at the start of the game. 
	public void SetupSales()
	{
		// Only continue if we don't have one going at the moment
		SaleDetails bestSaleDetails;
		// An active sale is never replaced. Future scheduled sales are also kept because of this
		// early return.
		if (GetSaleTimeRemaining(out bestSaleDetails) > 0)
		{
			// A sale is currently active. Leave it there.
			return;
		}
		
		// Clear any pending sales, and set some new ones. We may decide to have none if the player
		// doesn't meet the minimum criteria for being treated to sales specials.
		ClearAllSales();
		
		int currentTimestamp = CLutil.GetCurrentTimestamp();
		
		// Decide if there's enough stats here to schedule another flash sale.
		bool hasMadeAnyPurchase = numPurchases_FP + numPurchases_sale > 0;
		int timeSinceInstall = currentTimestamp - installTime;
		int gameTimeElapsed = (int)totalGameTime;
		// With no purchases, both times are 0, so this is the time since epoch. It is only used
		// when a purchase exists.
		int timeSinceLastPurchase = currentTimestamp - Mathf.Max(lastPurchaseTime_FP, lastPurchaseTime_sale);
		int numGamesSinceLastSeenFlashSale = totalGamesPlayed - totalGamesWhenLastSeenFlashSale;
		int timeSinceLastSeenFlashSale = currentTimestamp - lastSeenFlashSaleTime;
		int gameTimeSinceLastSeenFlashSale = gameTimeElapsed - lastSeenFlashSaleGameTime;
		int gameTimeSinceLastPurchase = gameTimeElapsed - lastPurchaseGameTime;
		// Flash sales need a best score of at least 80, at least 10 games, and 10 games since the
		// last flash sale seen.
		if (bestScore >= kMinBestScoreForFlashSale && totalGamesPlayed >= kMinGamesPlayedForFlashSale &&
			numGamesSinceLastSeenFlashSale >= kMinGamesPlayedSinceLastSeenFlashSale)
		{
			// The first flash sale waits 4 real days since install and 2 hours of play. Later ones
			// wait 7 real days and 2 hours of play since the last one seen.
			if ((numFlashSalesSeen == 0 && timeSinceInstall >= kMinRealTimeBeforeFirstFlashSale &&
				gameTimeElapsed >= kMinGameTimeBeforeFirstFlashSale) ||
				(numFlashSalesSeen > 0 && timeSinceLastSeenFlashSale >= kMinRealTimeSinceLastSeenFlashSale &&
				gameTimeSinceLastSeenFlashSale >= kMinGameTimeSinceLastSeenFlashSale))
			{
				// After a sale purchase, a flash sale waits 4 days and 3 hours of play. After a
				// full-price purchase it waits 1 day and 2 hours of play. Players with no purchase
				// skip this check.
				if ((hasMadeAnyPurchase && ((lastPurchaseWasSale &&
					timeSinceLastPurchase >= kMinRealTimeSinceLastSalePurchase_FlashSale &&
					gameTimeSinceLastPurchase >= kMinGameTimeSinceLastSalePurchase_FlashSale) || (!lastPurchaseWasSale &&
					timeSinceLastPurchase >= kMinRealTimeSinceLastFullPricePurchase_FlashSale &&
					gameTimeSinceLastPurchase >= kMinGameTimeSinceLastFullPricePurchase_FlashSale))) ||
					!hasMadeAnyPurchase)
				{
					// Pick a sale expiry time in 5 (2/6), 15 (1/6), 30 (1/6) or 60 (2/6) minutes
					int lifeTime;
					// Random.Range with ints excludes the upper bound, so 0 to 5 are returned with
					// equal chance. That gives 5 minutes at 2/6, 15 at 1/6, 30 at 1/6 and 60 at
					// 2/6.
					switch (Random.Range(0, 6)) // [0, 6)
					{
						case 0:
						case 1:
							lifeTime = kFlashSaleLength1;
							break;
						case 2:
							lifeTime = kFlashSaleLength2;
							break;
						case 3:
							lifeTime = kFlashSaleLength3;
							break;
						case 4:
						case 5:
						default: // Shouldn't hit this
							lifeTime = kFlashSaleLength4;
							break;
					}
					
					// Schedule a sale at the current time that will end in the aforementioned amount of time.
					AddSale(currentTimestamp, currentTimestamp + lifeTime, true);
				}
			}
		}

		// Decide if there's enough stats here to schedule another non-flash sale.
		int timeSinceLastSeenSale = currentTimestamp - lastSeenSaleTime;
		if (bestScore >= kMinBestScoreForSale && totalGamesPlayed >= kMinGamesPlayedForSale)
		{
			// The first regular sale needs 1 hour of play. Later ones skip this and rely only on
			// the real-time waits below.
			if ((numSalesSeen == 0 && gameTimeElapsed >= kMinGameTimeBeforeFirstSale) || numSalesSeen > 0)
			{
				// Clamp to the minimum required time for the given fields.
				int minTime = 0;
				if (numSalesSeen == 0)
				{
					minTime = Mathf.Max(minTime, kMinRealTimeBeforeFirstSale - timeSinceInstall);
				}
				if (numSalesSeen > 0)
				{
					minTime = Mathf.Max(minTime, kMinRealTimeSinceLastSeenSale - timeSinceLastSeenSale);
				}
				if (hasMadeAnyPurchase)
				{
					if (lastPurchaseWasSale)
					{
						minTime = Mathf.Max(minTime, kMinRealTimeSinceLastSalePurchase - timeSinceLastPurchase);
					}
					else
					{
						minTime = Mathf.Max(minTime, kMinRealTimeSinceLastFullPricePurchase - timeSinceLastPurchase);
					}
				}
				
				// Schedule a few sales for the next however many days
				int numDaysNeeded = minTime / kSaleDayLength + 1;
				
				// Schedule five sales, each some number of days after the minimum required wait.
				for (int i = 0; i < 5; i++)
				{
					int numDaysInFuture;
					switch (i) // [0, 5)
					{
						case 0:
							// Example for the first sale with numDaysNeeded 1: 1 + 3 + 0..2 gives
							// a start 4 to 6 days ahead.
							numDaysInFuture = numDaysNeeded + kSaleDays1 + Random.Range(0, 3);
							break;
						case 1:
							numDaysInFuture = numDaysNeeded + kSaleDays2 + Random.Range(0, 3);
							break;
						case 2:
							numDaysInFuture = numDaysNeeded + kSaleDays3 + Random.Range(0, 8);
							break;
						case 3:
							numDaysInFuture = numDaysNeeded + kSaleDays4 + Random.Range(0, 10);
							break;
						case 4:
						default: // Shouldn't hit this
							numDaysInFuture = numDaysNeeded + kSaleDays5 + Random.Range(0, 20);
							break;
					}
					
					// Up to an hour is subtracted from the day offset, so sale starts drift within
					// the hour before each whole day.
					int startTime = numDaysInFuture * kSaleDayLength -
						Random.Range(0, kSaleDayVariance);
					int absoluteStartTime = currentTimestamp + startTime;
					int saleTime;
					// The duration is chosen uniformly from 2, 4, 12 or 24 hours, which stays
					// within the 24-hour cap applied on load.
					switch (Random.Range(0, 4)) // [0, 4)
					{
						case 0:
							saleTime = kSaleHours1;
							break;
						case 1:
							saleTime = kSaleHours2;
							break;
						case 2:
							saleTime = kSaleHours3;
							break;
						case 3:
						default: // Shouldn't hit this
							saleTime = kSaleHours4;
							break;
					}
					int saleSeconds = saleTime * kSaleHourLength;
					AddSale(absoluteStartTime, absoluteStartTime + saleSeconds, false);
				}
			}
		}
	}

    /// <summary>
    /// getBool
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
	private bool getBool(string key, bool defaultValue)
	{
		// Only bit 128 carries the flag; the other bits are random noise from setBool. The default
		// is passed as 128 or 0 so that the same bit test works when the key is absent.
		return (getShort(key, defaultValue ? 128 : 0) & 128) == 0 ? false : true;
	}

    /// <summary>
    /// getInt
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
	private int getInt(string key, int defaultValue)
	{
		// Plain keys bypass the chain, so using them does not change the checksum order.
		return PlayerPrefs.GetInt(key, defaultValue);
	}
	
    /// <summary>
    /// getShort
    /// </summary>
    /// <param name="key"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
    private int _cs;
	private int getShort(string key, int defaultValue)
	{
		if (PlayerPrefs.HasKey(key))
		{
			int val = PlayerPrefs.GetInt(key);
			val -= _cs;
			// The chain value must advance in exactly the same order on read as on write, so Load
			// has to read keys in the same sequence that Save writes them. Reading one key out of
			// order, adding a key on one side only, or skipping a key that Save wrote leaves every
			// later value offset by the wrong amount. The end check then fails and the save is
			// reset.
			_cs = (_cs * 149 + (val % 255) + 3834) % 65535;
			return val;
		}
		else
		{
			return defaultValue;
		}
	}
	
    /// <summary>
    /// getLong
    /// </summary>
    /// <param name="key"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
	private int getLong(string key, int defaultValue)
	{
		// The int suffix is appended as text, so the two halves live under the key name followed
		// by "1" and "2".
		string keyTop = key + 1;
		string keyBottom = key + 2;
		
		// Both halves must be present; otherwise the default is returned without advancing the
		// chain.
		if (PlayerPrefs.HasKey(keyTop) && PlayerPrefs.HasKey(keyBottom))
		{
			// The top half is read before the bottom half, matching the write order in setLong.
			int valTop = getShort(keyTop, 0);
			int valBottom = getShort(keyBottom, 0);
			return valTop * 65536 + valBottom;
		}
		else
		{
			return defaultValue;
		}
	}
	
    /// <summary>
    /// getString
    /// </summary>
    /// <param name="key"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
	private string getString(string key, string defaultValue)
	{
		if (PlayerPrefs.HasKey(key))
		{
			string str = PlayerPrefs.GetString(key);
			int len = str.Length;
			StringBuilder sb = new StringBuilder(len);
			int cs = stringStartCS;
			// Walking the stored string backwards restores the original order. Here, (len - i - 1)
			// is the original index that setString mixed in.
			for (int i = len - 1; i >= 0; i--)
			{
				int charVal = System.Convert.ToInt32(str[i]);
				// The XOR is taken over the stored (encoded) characters before decoding, which
				// matches setString's cs over its encoded output. Both sides therefore advance _cs
				// the same way.
				cs ^= charVal;
				charVal ^= (_cs + (len - i - 1)) & 15;
				sb.Append(System.Convert.ToChar(charVal));
			}
			string ret = sb.ToString();
			// The chain advances once per string, not once per character, just like setString.
			_cs = (_cs * 149 + (cs % 255) + 3834) % 65535;
			return ret;
		}
		else
		{
			return defaultValue;
		}
	}

    /// <summary>
    /// setBool
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
	private void setBool(string key, bool value)
	{
		// Random low and high bits are kept, and bit 128 is cleared and then set from the value.
		// Example: a random 0x12B4 masked by 0xFF7F gives 0x1234, and true adds 128 to give 0x12B4
		// again. The stored number therefore varies between saves for the same flag.
		int allVal = (Random.Range(0, 65535) & 0xFF7F) + (value ? 128 : 0);
		setShort(key, allVal);
	}

    /// <summary>
    /// setInt
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
	private void setInt(string key, int value)
	{
		// The value is stored unencoded and does not advance the chain.
		PlayerPrefs.SetInt(key, value);
	}
	
    /// <summary>
    /// setShort
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
	private void setShort(string key, int value)
	{
		// Values outside plus or minus 65535 are only logged here, not rejected. Callers with
		// larger numbers use setLong so that each stored half stays in range.
		if (value < -65535 || value > 65535)
		{
			Debug.LogError("value out of range");
		}

		// Each value is stored as the running chain value plus the real value, then the chain
		// advances from the real value. Example: with _cs 51773 and a value of 7, the stored
		// number is 51780. The next _cs is (51773 * 149 + 7 + 3834) % 65535.
		PlayerPrefs.SetInt(key, _cs + value);
		_cs = (_cs * 149 + (value % 255) + 3834) % 65535;
	}
	
    /// <summary>
    /// setLong
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
	private void setLong(string key, int value)
	{
		if (value < -2147483647 || value > 2147483647)
		{
			Debug.LogError("value out of range");
		}

		string keyTop = key + 1;
		string keyBottom = key + 2;

		// The value is split into a high half (value / 65536) and a low 16 bits, each stored as a
		// chained short. Example: 200000 gives a top of 3 and a bottom of 3392, and getLong
		// rebuilds 3 * 65536 + 3392 = 200000.
		int valueTop = value / 65536;
		int valueBottom = value & 0x00ffff;
		setShort(keyTop, valueTop); 
		setShort(keyBottom, valueBottom);
	}

    /// <summary>
    /// setString
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
	private void setString(string key, string value)
	{
		int len = value.Length;
		StringBuilder sb = new StringBuilder(len);
		int cs = stringStartCS;
		// Characters are written in reverse order. The low four bits of each one are XORed with
		// the chain value plus its original index, and cs accumulates an XOR of the encoded
		// characters so that getString can advance the chain identically.
		for (int i = len - 1; i >= 0; i--)
		{
			int charVal = System.Convert.ToInt32(value[i]);
			charVal ^= (_cs + i) & 15;
			cs ^= charVal;
			sb.Append(System.Convert.ToChar(charVal));
		}
		string str = sb.ToString();
		PlayerPrefs.SetString(key, str);
		_cs = (_cs * 149 + (cs % 255) + 3834) % 65535;
	}

    /// <summary>
    /// Save
    /// </summary>
    /// <returns></returns>
	private const int stringStartCS = 51773;
	private const int startCS = 51773;
	private const int endCS = 457;

	public bool Save()
	{
		// Save always writes version 5. Load accepts versions 1 to 5 and skips keys that older
		// versions never wrote, so the chain order still matches for those saves.
		PlayerPrefs.SetInt(KEY_Version, 5);
		
		int randStartVal = Random.Range(10001, 59999);
		// The start marker is written against the fixed startCS. The random value it carries then
		// becomes the seed for the rest of the chain, so identical saves produce different stored
		// numbers.
		_cs = startCS;
		setShort(KEY_CheckStart, randStartVal);
		// This matches Load, which reads the start marker back (stored value minus startCS) and
		// uses it directly as the chain seed.
		_cs = randStartVal;
		
		setLong(KEY_TotalGamesPlayed, totalGamesPlayed);
		setShort(KEY_TotalTutorialCompletions, totalTutorialCompletions);
		setShort(KEY_CurrentTutorialFails, currentTutorialFails);
		setBool(KEY_TutorialSkipped, tutorialSkipped);
		setLong(KEY_TotalDistanceTravelled, totalDistanceTravelledForward);
		setLong(KEY_TotalDistanceTravelledReverse, totalDistanceTravelledReverse);
		setLong(KEY_TotalPassengersDroppedOff, totalPassengersDroppedOff);
		setLong(KEY_TotalPassengersDisappointed, totalPassengersDisappointed);
		setLong(KEY_BestScore, bestScore);
		setLong(KEY_TotalGamesWhenBestScoreSet, totalGamesWhenBestScoreSet);
		setLong(KEY_Money, money);
		setLong(KEY_TotalMoneyAddedFree, totalMoneyAddedFree);
		setLong(KEY_TotalMoneyAddedFP, totalMoneyAddedFP);
		setLong(KEY_TotalMoneyAddedSale, totalMoneyAddedSale);
		setLong(KEY_TotalMoneyRemoved, totalMoneyRemoved);
		setLong(KEY_Spins, spinsRemaining);
		setLong(KEY_SpinsUsed, spinsUsed);
        setLong(KEY_PrizesWon, prizesWon);
		
		// Serialize the characters list
		setString(KEY_Characters, serializePassengers());
		
		// Serialize the trains list
		setString(KEY_Trains, serializeTrains());
		// Only the train type ID is saved, and Load finds the current train by matching it against
		// the owned trains.
		setShort(KEY_CurrentTrain, currentTrain.trainType.trainID);
		
		// Serialize the unlocks list
		setString(KEY_Unlocks, serializeUnlocks());
		setShort(KEY_CurrentUnlockID, currentLongTermUnlockID);
		setLong(KEY_CurrentUnlockProgress, currentLongTermUnlockProgress);
		setShort(KEY_LastGroundUnlockID, lastGroundUnlockID);
		setLong(KEY_TotalGamesWhenLastGroundUnlocked, totalGamesWhenLastGroundUnlocked);
		
		setShort(KEY_FreeGiftsCollected, numFreeGiftsCollected);
		setLong(KEY_FreeGiftStartTime, freeGiftStartTime);
		
		setShort(KEY_ControlMethod, (int)controlMethod);
		setBool(KEY_BatterySaverEnabled, batterySaverEnabled);
		setBool(KEY_SoundEnabled, soundEnabled);
		setBool(KEY_AdsEnabled, adsEnabled);
		setBool(KEY_NotificationsEnabled, notificationsEnabled);
		setBool(KEY_CoinDoublerOwned, coinDoublerOwned);
		setBool(KEY_CoinTriplerOwned, coinTriplerOwned);
		setBool(KEY_DisableAdsOwned, disableAdsOwned);
		setBool(KEY_TemporaryCoinMultiplierActive, temporaryCoinMultiplierActive);
		setShort(KEY_TemporaryCoinMultiplierMultiple, temporaryCoinMultiplierMultiple);
		setLong(KEY_TemporaryCoinMultiplierEndTime, temporaryCoinMultiplierEndTime);
		setShort(KEY_RatingStatus, (int)ratingStatus);
		setLong(KEY_NumGamesSinceRatingStatusSet, numGamesSinceRatingStatusSet);
		
		setBool(KEY_RegisteredForNotifications, haveRegisteredForNotifications);
		
		setLong(KEY_LastAdShownTime, lastAdShownTime);
		setShort(KEY_NumAdSkipsSinceLastAdShown, numAdSkipsSinceLastAdShown);
		
		setBool(KEY_DidGPGSSignOut, didGPGSSignOut);

		setLong(KEY_InstallTime, installTime);
		// Truncating to int here matches getLong on load; fractional seconds are not persisted.
		setLong(KEY_TotalGameTime, (int)totalGameTime);

		setString(KEY_ScheduledSales, serializeSales());
		setLong(KEY_LastPurchaseTime_FP, lastPurchaseTime_FP);
		setLong(KEY_LastPurchaseTime_sale, lastPurchaseTime_sale);
		setShort(KEY_NumPurchases_FP, numPurchases_FP);
		setShort(KEY_NumPurchases_sale, numPurchases_sale);
		setBool(KEY_LastPurchaseWasSale, lastPurchaseWasSale);
		setLong(KEY_LastPurchaseGameTime, lastPurchaseGameTime);
		setLong(KEY_TotalGamesWhenLastSeenFlashSale, totalGamesWhenLastSeenFlashSale);
		setLong(KEY_LastSeenFlashSaleStartTime, lastSeenFlashSaleStartTime);
		setLong(KEY_LastSeenFlashSaleTime, lastSeenFlashSaleTime);
		setLong(KEY_LastSeenFlashSaleGameTime, lastSeenFlashSaleGameTime);
		setShort(KEY_NumFlashSalesSeen, numFlashSalesSeen);
		setLong(KEY_LastSeenSaleStartTime, lastSeenSaleStartTime);
		setLong(KEY_LastSeenSaleTime, lastSeenSaleTime);
		setShort(KEY_NumSalesSeen, numSalesSeen);

		setString(KEY_LastSeenTipTimes, serializeLastSeenTipTimes());
		
		setShort(KEY_PerfSettingsFrameRate, perfSettingsFrameRate);
		setBool(KEY_PerfSettingsHalfRes, perfSettingsHalfRes);
		setShort(KEY_PerfSettingsQualityLevel, perfSettingsQualityLevel);
		setBool(KEY_PerfSettingsAntialiasing, perfSettingsAntialiasing);
		
		// The end marker is always written last, after every other chained key. Load only sees
		// endCS again if every earlier key was read with an identical chain.
		setShort(KEY_CheckEnd, endCS);
		PlayerPrefs.Save();

		return true;
	}
	
    /// <summary>
    /// Load
    /// </summary>
    /// <returns></returns>
	public bool Load()
	{
		int version = PlayerPrefs.GetInt(KEY_Version, 0);
		// Version 0 is the default when the key is absent, which is how a fresh install reaches
		// the reset path in Start.
		if (version < 1 || version > 5)
		{
			return false;
		}
		
		// The seed must be startCS while the start marker is read. The marker's decoded value then
		// replaces it, so the chain here matches the one Save began with.
		_cs = startCS;
		_cs = getShort(KEY_CheckStart, 0);
		
		totalGamesPlayed = getLong(KEY_TotalGamesPlayed, 0);
		
		totalTutorialCompletions = getShort(KEY_TotalTutorialCompletions, 0);
		
		// Keys added in later versions are read only when the stored version says Save wrote them.
		// Reading an absent key does not advance the chain, but reading one that is present would.
		if (version >= 2)
		{
			currentTutorialFails = getShort(KEY_CurrentTutorialFails, 0);
		}
        else
        {
            currentTutorialFails = 0;
        }
        
        if (version >= 4)
        {
            tutorialSkipped = getBool(KEY_TutorialSkipped, false);
        }
        else
        {
            tutorialSkipped = false;
        }
		
		totalDistanceTravelledForward = getLong(KEY_TotalDistanceTravelled, 0);
		totalDistanceTravelledReverse = getLong(KEY_TotalDistanceTravelledReverse, 0);
		totalPassengersDroppedOff = getLong(KEY_TotalPassengersDroppedOff, 0);
		totalPassengersDisappointed = getLong(KEY_TotalPassengersDisappointed, 0);
		bestScore = getLong(KEY_BestScore, 0);
		totalGamesWhenBestScoreSet = getLong(KEY_TotalGamesWhenBestScoreSet, 0);
		money = getLong(KEY_Money, 0);
		totalMoneyAddedFree = getLong(KEY_TotalMoneyAddedFree, 0);
		totalMoneyAddedFP = getLong(KEY_TotalMoneyAddedFP, 0);
		totalMoneyAddedSale = getLong(KEY_TotalMoneyAddedSale, 0);
		totalMoneyRemoved = getLong(KEY_TotalMoneyRemoved, 0);
		spinsRemaining = getLong(KEY_Spins, 0);
		spinsUsed = getLong(KEY_SpinsUsed, 0);
        prizesWon = getLong(KEY_PrizesWon, 0);

		string passengers = getString(KEY_Characters, string.Empty);
		if (!deserializePassengers(passengers))
		{
			return false;
		}
		
		string trains = getString(KEY_Trains, string.Empty);
		if (!deserializeTrains(trains))
		{
			return false;
		}
		int curTrainID = getShort(KEY_CurrentTrain, 0);
		currentTrain = null;
		foreach (OwnedTrain train in ownedTrains)
		{
			if (train.trainType.trainID == curTrainID)
			{
				currentTrain = train;
			}
		}
		// The saved current train must be one of the loaded owned trains; otherwise the load
		// fails. Every other method assumes currentTrain is non-null.
		if (currentTrain == null)
		{
			return false;
		}
		
		string unlocks = getString(KEY_Unlocks, string.Empty);
		if (!deserializeUnlocks(unlocks))
		{
			return false;
		}
		
		currentLongTermUnlockID = getShort(KEY_CurrentUnlockID, 0);
		int tempProgress = getLong(KEY_CurrentUnlockProgress, 0);
		currentLongTermUnlockProgress = 0;
		// If the saved current unlock is already unlocked, the ID is zeroed. This skips the lookup
		// and leaves progress at 0, and ProcessUnlocks' else branch selects the next incomplete
		// unlock when no objective is found.
		if (longTermUnlocks.ContainsKey(currentLongTermUnlockID) && longTermUnlocks[currentLongTermUnlockID])
		{
			currentLongTermUnlockID = 0;
		}
		if (currentLongTermUnlockID > 0)
		{
        CLlongTermObjectives lTO = GameManager.GetInstance().longTermObjectives;
        CLlongTermObjectives.LongTermObjective currentObj = lTO.GetObjectiveFromUnlockID(currentLongTermUnlockID);
        if (currentObj == null)
        {
			return false;
		}
    		currentLongTermUnlockProgress = tempProgress;
    		// Negative progress cannot come from ProcessUnlocks, which clamps at 0, so it fails
    		// the load.
    		if (currentLongTermUnlockProgress < 0)
    		{
    			return false;
    		}
            // Progress is clamped below the requirement. Example: with 125 required, a stored 400
            // becomes 124, so a loaded save never sits on a finished but unrewarded objective.
            currentLongTermUnlockProgress = Mathf.Clamp(currentLongTermUnlockProgress, 0, currentObj.passengersRequired - 1);
		}
		
		lastGroundUnlockID = getShort(KEY_LastGroundUnlockID, 0);
		totalGamesWhenLastGroundUnlocked = getLong(KEY_TotalGamesWhenLastGroundUnlocked, 0);
		
		numFreeGiftsCollected = getShort(KEY_FreeGiftsCollected, 0);
		freeGiftStartTime = getLong(KEY_FreeGiftStartTime, 0);

		if (version >= 5)
		{
			// This setting did not exist in earlier versions
			controlMethod = (e_controlMethod)getShort(KEY_ControlMethod, 0);
		}
		else
		{
			controlMethod = e_controlMethod.Swipe;
		}
		batterySaverEnabled = getBool(KEY_BatterySaverEnabled, false);
		soundEnabled = getBool(KEY_SoundEnabled, true);
		adsEnabled = getBool(KEY_AdsEnabled, true);
		if (version >= 3)
		{
			notificationsEnabled = getBool(KEY_NotificationsEnabled, true);
		}
        else
        {
            notificationsEnabled = true;
        }
		coinDoublerOwned = getBool(KEY_CoinDoublerOwned, false);
		coinTriplerOwned = getBool(KEY_CoinTriplerOwned, false);
		disableAdsOwned = getBool(KEY_DisableAdsOwned, false);
		temporaryCoinMultiplierActive = getBool(KEY_TemporaryCoinMultiplierActive, false);
		temporaryCoinMultiplierMultiple = getShort(KEY_TemporaryCoinMultiplierMultiple, 0);
		temporaryCoinMultiplierEndTime = getLong(KEY_TemporaryCoinMultiplierEndTime, 0);
		ratingStatus = (e_ratingStatus)getShort(KEY_RatingStatus, 0);
		numGamesSinceRatingStatusSet = getLong(KEY_NumGamesSinceRatingStatusSet, 0);
		
		haveRegisteredForNotifications = getBool(KEY_RegisteredForNotifications, false);
		
		lastAdShownTime = getLong(KEY_LastAdShownTime, 0);
		numAdSkipsSinceLastAdShown = getShort(KEY_NumAdSkipsSinceLastAdShown, 0);

		didGPGSSignOut = getBool(KEY_DidGPGSSignOut, false);

		// A missing install time defaults to the current time. The first-sale timers then count
		// from this load.
		installTime = getLong(KEY_InstallTime, CLutil.GetCurrentTimestamp());
		// Game time is stored in whole seconds, so any fraction accumulated before the last Save
		// is dropped.
		totalGameTime = getLong(KEY_TotalGameTime, 0);

		string scheduledSalesStr = getString(KEY_ScheduledSales, string.Empty);
		if (!deserializeSales(scheduledSalesStr))
		{
			return false;
		}
		lastPurchaseTime_FP = getLong(KEY_LastPurchaseTime_FP, 0);
		lastPurchaseTime_sale = getLong(KEY_LastPurchaseTime_sale, 0);
		numPurchases_FP = getShort(KEY_NumPurchases_FP, 0);
		numPurchases_sale = getShort(KEY_NumPurchases_sale, 0);
		lastPurchaseWasSale = getBool(KEY_LastPurchaseWasSale, false);
		lastPurchaseGameTime = getLong(KEY_LastPurchaseGameTime, 0);
		totalGamesWhenLastSeenFlashSale = getLong(KEY_TotalGamesWhenLastSeenFlashSale, 0);
		lastSeenFlashSaleStartTime = getLong(KEY_LastSeenFlashSaleStartTime, 0);
		lastSeenFlashSaleTime = getLong(KEY_LastSeenFlashSaleTime, 0);
		lastSeenFlashSaleGameTime = getLong(KEY_LastSeenFlashSaleGameTime, 0);
		numFlashSalesSeen = getShort(KEY_NumFlashSalesSeen, 0);
		lastSeenSaleStartTime = getLong(KEY_LastSeenSaleStartTime, 0);
		lastSeenSaleTime = getLong(KEY_LastSeenSaleTime, 0);
		numSalesSeen = getShort(KEY_NumSalesSeen, 0);

		string tipTimesStr = getString(KEY_LastSeenTipTimes, string.Empty);
		if (!deserializeLastSeenTipTimes(tipTimesStr))
		{
			return false;
		}
		
		perfSettingsFrameRate = getShort(KEY_PerfSettingsFrameRate, 0);
		perfSettingsHalfRes = getBool(KEY_PerfSettingsHalfRes, false);
		perfSettingsQualityLevel = getShort(KEY_PerfSettingsQualityLevel, 0);
		perfSettingsAntialiasing = getBool(KEY_PerfSettingsAntialiasing, false);
		
		// A mismatch here means some value was changed, added or removed since the last Save. Load
		// returns false and Start wipes and resets all progress.
		int endVal = getShort(KEY_CheckEnd, 0);
		if (endVal != endCS)
		{
			return false;
		}

    return true;
	}
	
	/// <summary>
	/// serializePassengers
	/// </summary>
	/// <returns></returns>
	private string serializePassengers()
	{
		// Format is version|p,passengerID,times_picked_up|d,passengerID,times_dropped_off|s,passengerID|x
		string ret = "v3";
		// Entry order follows the collection's enumeration order. Load only needs each entry's
		// tag, not its position.
		foreach (KeyValuePair<int, int> kvp in pickedUpPassengers)
		{
			ret += "|p," + kvp.Key + "," + kvp.Value;
		}
		foreach (KeyValuePair<int, int> kvp in droppedOffPassengers)
		{
			ret += "|d," + kvp.Key + "," + kvp.Value;
		}
		foreach (int id in seenInAlbumPassengers)
		{
			ret += "|s," + id;
		}
		ret += "|x";
		return ret;
	}
	
	/// <summary>
	/// serializeTrains
	/// </summary>
	/// <returns></returns>
	private string serializeTrains()
	{
		string ret = "v0";
		foreach (OwnedTrain train in ownedTrains)
		{
			// The second field is always written as 0 to keep the six-field layout that
			// deserializeTrains requires.
			ret += "|" + train.trainType.trainID + ",0," + train.extraCarriages + "," + train.totalDistanceTravelledSinceRefuel +
				"," + train.totalDistanceTravelledSinceRepair + "," + train.lastJourneyEndTimestamp;
		}
		ret += "|x";
		return ret;
	}
	
	/// <summary>
	/// serializeUnlocks
	/// </summary>
	/// <returns></returns>
	private string serializeUnlocks()
	{
		string ret = "v0";
		foreach (KeyValuePair<int, bool> kvp in longTermUnlocks)
		{
			ret += "|" + kvp.Key + "," + (kvp.Value ? "1" : "0");
		}
		ret += "|x";
		return ret;
	}
	
	/// <summary>
	/// serializeSales
	/// </summary>
	/// <returns></returns>
	private string serializeSales()
	{
		string ret = "v0";
		foreach (SaleDetails sale in scheduledSales)
		{
			// Flash sales are written as 1, and deserializeSales treats only 1 as true.
			ret += "|" + sale.startTime + "," + sale.endTime + "," + (sale.flashSale ? 1 : 0);
		}
		ret += "|x";
		return ret;
	}
	
	/// <summary>
	/// serializeLastSeenTipTimes
	/// </summary>
	/// <returns></returns>
	private string serializeLastSeenTipTimes()
	{
		string ret = "v0";
		foreach (KeyValuePair<int, int> kvp in lastSeenTipTimes)
		{
			ret += "|" + kvp.Key + "," + kvp.Value;
		}
		ret += "|x";
		return ret;
	}
	
	/// <summary>
	/// deserializePassengers
	/// </summary>
	/// <param name="s"></param>
	/// <returns></returns>
	private bool deserializePassengers(string s)
	{
		pickedUpPassengers = new Dictionary<int, int>(10);
		droppedOffPassengers = new Dictionary<int, int>(10);
		seenInAlbumPassengers = new List<int>(10);
		
		// Save always writes at least a version tag and a terminator, so an empty string only
		// occurs when the key is missing. That is treated as a failed load.
		if (s == string.Empty)
		{
			return false;
		}
		
		string[] parts = s.Split('|');
		if (parts.Length < 2)
		{
			// Need at least a version and terminating x
			return false;
		}
		
		// Each version must end with "x". A truncated string fails instead of loading partial
		// data.
		if (parts[0] == "v1" && parts[parts.Length - 1] == "x")
		{
			for (int i = 1; i < parts.Length - 1; i++)
			{
				string[] subParts = parts[i].Split(',');
				if (subParts.Length != 2)
				{
					return false;
				}
				int passengerID;
				if (!int.TryParse(subParts[0], out passengerID))
				{
					return false;
				}
				int val;
				if (!int.TryParse(subParts[1], out val))
				{
					return false;
				}
				if (passengerID < 0 || val < 0)
				{
					return false;
				}
				// Version 1 kept a single count per passenger, so it fills both the pickup and
				// drop-off tables with the same number.
				pickedUpPassengers[passengerID] = val;
				droppedOffPassengers[passengerID] = val;
			}
			return true;
		}
		else if (parts[0] == "v2" && parts[parts.Length - 1] == "x")
		{
			for (int i = 1; i < parts.Length - 1 ; i++)
			{
				string[] subParts = parts[i].Split(',');
				if (subParts.Length != 3)
				{
					return false;
				}
				int passengerID;
				if (!int.TryParse(subParts[1], out passengerID))
				{
					return false;
				}
				int val;
				if (!int.TryParse(subParts[2], out val))
				{
					return false;
				}
				if (passengerID < 0 || val < 0)
				{
					return false;
				}
				// Version 2 entries are "p" or "d" followed by an ID and a count. Any other tag
				// fails the whole load.
				if (subParts[0] == "p")
				{
					pickedUpPassengers[passengerID] = val;
				}
				else if (subParts[0] == "d")
				{
					droppedOffPassengers[passengerID] = val;
				}
				else
				{
					return false;
				}
			}
			return true;
		}
		else if (parts[0] == "v3" && parts[parts.Length - 1] == "x")
		{
			for (int i = 1; i < parts.Length - 1 ; i++)
			{
				string[] subParts = parts[i].Split(',');
				// In version 3 the field count depends on the tag: "p" and "d" need three fields
				// and "s" needs two. The ID is always the second field.
				if (subParts.Length < 2)
				{
					return false;
				}
				int passengerID;
				if (!int.TryParse(subParts[1], out passengerID))
				{
					return false;
				}
				if (subParts[0] == "p")
				{
					if (subParts.Length != 3)
					{
						return false;
					}
					int val;
					if (!int.TryParse(subParts[2], out val))
					{
						return false;
					}
					if (passengerID < 0 || val < 0)
					{
						return false;
					}
					pickedUpPassengers[passengerID] = val;
				}
				else if (subParts[0] == "d")
				{
					if (subParts.Length != 3)
					{
						return false;
					}
					int val;
					if (!int.TryParse(subParts[2], out val))
					{
						return false;
					}
					if (passengerID < 0 || val < 0)
					{
						return false;
					}
					droppedOffPassengers[passengerID] = val;
				}
				else if (subParts[0] == "s")
				{
					if (subParts.Length != 2)
					{
						return false;
					}
					if (passengerID < 0)
					{
						return false;
					}
					// Duplicate album entries are collapsed, matching SetSeenCharacterInAlbum.
					if (!seenInAlbumPassengers.Contains(passengerID))
					{
						seenInAlbumPassengers.Add(passengerID);
					}
				}
				else
				{
					return false;
				}
			}
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// deserializeTrains
	/// </summary>
	/// <param name="s"></param>
	/// <returns></returns>
	private bool deserializeTrains(string s)
	{
		ownedTrains = new List<OwnedTrain>(10);
		
		if (s == string.Empty)
		{
			return false;
		}
		
		string[] parts = s.Split('|');
		if (parts.Length < 2)
		{
			// Need at least a version and terminating x
			return false;
		}
		
		if (parts[0] != "v0" || parts[parts.Length - 1] != "x")
		{
			return false;
		}
		
		for (int i = 1; i < parts.Length - 1; i++)
		{
			string[] subParts = parts[i].Split(',');
			// Each train record must keep exactly six fields in the order serializeTrains writes
			// them. The second field must parse as an integer but is not stored on the train.
			if (subParts.Length != 6)
			{
				return false;
			}
			OwnedTrain train = new OwnedTrain();
			train.trainType = null;
			int trainID;
			if (!int.TryParse(subParts[0], out trainID))
			{
				return false;
			}
			// An ID with no matching train type fails the load rather than keeping a train with a
			// null type.
			train.trainType = GameManager.GetInstance().trainTypes.GetTrainType(trainID);
			if (train.trainType == null)
			{
				return false;
			}
			int unusedField;
			if (!int.TryParse(subParts[1], out unusedField))
			{
				return false;
			}
			if (!int.TryParse(subParts[2], out train.extraCarriages))
			{
				return false;
			}
			if (!int.TryParse(subParts[3], out train.totalDistanceTravelledSinceRefuel))
			{
				return false;
			}
			if (!int.TryParse(subParts[4], out train.totalDistanceTravelledSinceRepair))
			{
				return false;
			}
			if (!int.TryParse(subParts[5], out train.lastJourneyEndTimestamp))
			{
				return false;
			}
			ownedTrains.Add(train);
		}
		return true;
	}
	
	/// <summary>
	/// deserializeUnlocks
	/// </summary>
	/// <param name="s"></param>
	/// <returns></returns>
	private bool deserializeUnlocks(string s)
	{
		longTermUnlocks = new Dictionary<int, bool>(20);
		
		if (s == string.Empty)
		{
			return false;
		}
		
		string[] parts = s.Split('|');
		if (parts.Length < 2)
		{
			// Need at least a version and terminating x
			return false;
		}
		
		if (parts[0] != "v0" || parts[parts.Length - 1] != "x")
		{
			return false;
		}
		
		for (int i = 1; i < parts.Length - 1; i++)
		{
			string[] subParts = parts[i].Split(',');
			if (subParts.Length != 2)
			{
				return false;
			}
			int unlockID;
			if (!int.TryParse(subParts[0], out unlockID))
			{
				return false;
			}
			int val;
			if (!int.TryParse(subParts[1], out val))
			{
				return false;
			}
			
			// Unlock IDs must be positive and flags must be 0 or 1; anything else fails the load.
			if (unlockID <= 0 || val < 0 || val > 1)
			{
				return false;
			}
			
			Debug.Log("Unlock " + unlockID + " val is " + val);
			
			longTermUnlocks[unlockID] = val == 1;
		}
		return true;
	}
	
	/// <summary>
	/// deserializeSales
	/// </summary>
	/// <param name="s"></param>
	/// <returns></returns>
	private bool deserializeSales(string s)
	{
		scheduledSales = new List<SaleDetails>(10);
		
		if (s == string.Empty)
		{
			return false;
		}
		
		string[] parts = s.Split('|');
		if (parts.Length < 2)
		{
			// Need at least a version and terminating x
			return false;
		}
		
		if (parts[0] != "v0" || parts[parts.Length - 1] != "x")
		{
			return false;
		}
		
		for (int i = 1; i < parts.Length - 1; i++)
		{
			Debug.Log("Sale " + i + " is " + parts[i]);
			string[] subParts = parts[i].Split(',');
			if (subParts.Length != 3)
			{
				return false;
			}
			SaleDetails sale;
			sale = new SaleDetails();
			if (!int.TryParse(subParts[0], out sale.startTime))
			{
				return false;
			}
			if (!int.TryParse(subParts[1], out sale.endTime))
			{
				return false;
			}
			int val;
			if (!int.TryParse(subParts[2], out val))
			{
				return false;
			}
			// Any flag other than 1 loads as a regular sale.
			sale.flashSale = val == 1;
			// Sales are capped at 24 hours on load. Example: a sale from 1000 to 200000 becomes
			// 1000 to 87400.
			if (sale.endTime > sale.startTime + 24 * 3600)
			{
				// This can happen from versions where we had sales scheduled for longer. Remove that.
				sale.endTime = sale.startTime + 24 * 3600;
			}
			scheduledSales.Add(sale);
		}
		return true;
	}
	
	/// <summary>
	/// deserializeLastSeenTipTimes
	/// </summary>
	/// <param name="s"></param>
	/// <returns></returns>
	private bool deserializeLastSeenTipTimes(string s)
	{
		lastSeenTipTimes = new Dictionary<int, int>(10);
		
		if (s == string.Empty)
		{
			return false;
		}
		
		string[] parts = s.Split('|');
		if (parts.Length < 2)
		{
			// Need at least a version and terminating x
			return false;
		}
		
		if (parts[0] != "v0" || parts[parts.Length - 1] != "x")
		{
			return false;
		}
		
		for (int i = 1; i < parts.Length - 1; i++)
		{
			string[] subParts = parts[i].Split(',');
			if (subParts.Length != 2)
			{
				return false;
			}
			int tipID;
			if (!int.TryParse(subParts[0], out tipID))
			{
				return false;
			}
			int lastSeenTime;
			if (!int.TryParse(subParts[1], out lastSeenTime))
			{
				return false;
			}
			lastSeenTipTimes[tipID] = lastSeenTime;
		}
		return true;
	}
}
